/*
 * Instance searches with FindObjectOfType only while no instance is registered, and returns null
 * when none is active; Awake registers the first instance and destroys the game object of any
 * later one, and OnDestroy clears the slot only for the registered one.
 */
using UnityEngine;

// One instance per scene: it lives and dies with the scene that holds it.
public abstract class SceneSingleton<T> : MonoBehaviour where T : SceneSingleton<T>
{
    protected static T m_Instance;

    public static T Instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = FindObjectOfType<T>();

            return m_Instance;
        }
    }

    public static bool Exists()
    {
        return Instance != null;
    }

    public static bool IsDestroyed()
    {
        return Instance == null;
    }

    protected virtual void Awake()
    {
        if (m_Instance != null && m_Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        m_Instance = (T)this;
    }

    protected virtual void OnDestroy()
    {
        if (m_Instance == this)
            m_Instance = null;
    }
}
