using System.Collections.Generic;
using UnityEngine;

// Opens the windows from their prefab (Resources/Windows/<WindowID>), keeps them ordered from bottom to top
// and tells each one whether it is the active one: a window is active while no window above it was added deactivating the others.
public class WindowManager : Singleton<WindowManager>
{
    private const string WINDOWS_PATH = "Windows/";
    // Windows added on top (order -1) go above every window under this order; higher orders are fixed layers.
    private const int LAYER_ORDER = 100;

    private class WindowInfo
    {
        public WindowID     m_ID;
        public int          m_Order;
        public bool         m_DeactivateOthers;
        public float        m_FadeInTimer;
        public BaseWindow   m_Window;
    }

    // Bottom to top
    private List<WindowInfo> m_Windows = new List<WindowInfo>();

    public bool OneWindowInFadeIn
    {
        get
        {
            for (int i = 0; i < m_Windows.Count; i++)
            {
                if (m_Windows[i].m_FadeInTimer > 0)
                    return true;
            }
            return false;
        }
    }

    private void Update()
    {
        for (int i = 0; i < m_Windows.Count; i++)
        {
            if (m_Windows[i].m_FadeInTimer > 0)
                m_Windows[i].m_FadeInTimer -= Time.unscaledDeltaTime;
        }
    }

    public void AddWindow(WindowID i_ID, int i_Order = -1, bool i_DeactivateOthers = true, bool i_PlayForwardSound = true)
    {
        GameObject prefab = Resources.Load<GameObject>(WINDOWS_PATH + i_ID);
        if (prefab == null)
        {
            Debug.LogError("WindowManager: no prefab for window " + i_ID);
            return;
        }

        if (i_Order < 0)
        {
            i_Order = 0;
            for (int i = 0; i < m_Windows.Count; i++)
            {
                if (m_Windows[i].m_Order < LAYER_ORDER && m_Windows[i].m_Order >= i_Order)
                    i_Order = m_Windows[i].m_Order + 1;
            }
        }

        GameObject windowGO = Instantiate(prefab, transform);
        windowGO.name = i_ID.ToString();

        WindowInfo info = new WindowInfo();
        info.m_ID = i_ID;
        info.m_Order = i_Order;
        // The topmost layer holds overlays (saving...) that leave the windows under them as they are
        info.m_DeactivateOthers = i_DeactivateOthers && i_Order != int.MaxValue;
        info.m_Window = windowGO.GetComponent<BaseWindow>();
        info.m_Window.SetupText(i_ID);
        if (windowGO.GetComponent<Animator>() != null)
            info.m_FadeInTimer = info.m_Window.FadeInTime;

        // After the windows of the same order or lower
        int index = m_Windows.Count;
        while (index > 0 && m_Windows[index - 1].m_Order > i_Order)
            index--;
        m_Windows.Insert(index, info);

        if (i_DeactivateOthers)
            UpdateActiveWindows();

        // A window is told of its first activation as of any later one
        if (info.m_Window.IsActive)
            info.m_Window.SetActive(true);

        if (i_PlayForwardSound)
            WwiseManager.Play(SoundID.ui_menu_navigation_forward);
    }

    public BaseWindow GetWindow(WindowID i_ID)
    {
        for (int i = m_Windows.Count - 1; i >= 0; i--)
        {
            if (m_Windows[i].m_ID == i_ID && m_Windows[i].m_Window != null)
                return m_Windows[i].m_Window;
        }
        return null;
    }

    public T GetWindow<T>(WindowID i_ID) where T : BaseWindow
    {
        return GetWindow(i_ID) as T;
    }

    // Closes the window with its fade out; it is removed once the fade is done.
    public void CloseWindow(WindowID i_ID, bool i_ActivateOthers = true)
    {
        BaseWindow window = GetWindow(i_ID);
        if (window == null)
            return;

        window.ActivateOthers(i_ActivateOthers);
        window.Close();
    }

    // The oldest of that ID: the one closing when a popup of the same ID was just added over it
    public void RemoveWindow(WindowID i_ID, bool i_ActivateOthers = true, bool i_DestroyWindow = true)
    {
        for (int i = 0; i < m_Windows.Count; i++)
        {
            if (m_Windows[i].m_ID == i_ID)
            {
                BaseWindow window = m_Windows[i].m_Window;
                m_Windows.RemoveAt(i);

                if (i_DestroyWindow && window != null)
                    Destroy(window.gameObject);

                if (i_ActivateOthers)
                    UpdateActiveWindows();
                return;
            }
        }
    }

    public void RemoveAllExcept(params WindowID[] i_Exceptions)
    {
        List<WindowID> exceptions = new List<WindowID>(i_Exceptions);
        for (int i = m_Windows.Count - 1; i >= 0; i--)
        {
            if (!exceptions.Contains(m_Windows[i].m_ID))
            {
                if (m_Windows[i].m_Window != null)
                    Destroy(m_Windows[i].m_Window.gameObject);
                m_Windows.RemoveAt(i);
            }
        }
        UpdateActiveWindows();
    }

    // Puts a UI object (feedback message...) in the UI; i_Order is its sorting order among the windows, nothing is drawn.
    public void AddToUI(Transform i_Transform, int i_Order = -1)
    {
        i_Transform.SetParent(transform, false);
    }

    private void UpdateActiveWindows()
    {
        bool blocked = false;
        for (int i = m_Windows.Count - 1; i >= 0; i--)
        {
            BaseWindow window = m_Windows[i].m_Window;
            if (window != null && window.IsActive == blocked)
                window.SetActive(!blocked);

            if (m_Windows[i].m_DeactivateOthers)
                blocked = true;
        }
    }
}
