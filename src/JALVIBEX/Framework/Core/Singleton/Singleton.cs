/*
 * Same registration as SceneSingleton, but built on MonoBehaviourPunCallbacks so subclasses can
 * receive Photon callbacks; each type T has its own static slot.
 */
using UnityEngine;
using Photon.Pun;

// One instance for the whole application: the first one created is kept across scenes, later ones destroy themselves.
public abstract class Singleton<T> : MonoBehaviourPunCallbacks where T : Singleton<T>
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
        // Applied to the root, so the singleton's whole hierarchy, and anything else under that
        // root, survives scene changes.
        DontDestroyOnLoad(transform.root.gameObject);
    }

    protected virtual void OnDestroy()
    {
        if (m_Instance == this)
            m_Instance = null;
    }
}
