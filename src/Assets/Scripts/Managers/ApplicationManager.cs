/*
 * Hides the cursor at startup and, where the platform supports the check, stores whether the build
 * reports itself as genuine.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ApplicationManager : Singleton<ApplicationManager>
{
    static bool m_IsGenuine = true;

    protected override void Awake()
    {
        base.Awake();

        Cursor.visible = false;

        if (Application.genuineCheckAvailable)
        {
            m_IsGenuine = Application.genuine;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    void Start ()
    {
	}
}
