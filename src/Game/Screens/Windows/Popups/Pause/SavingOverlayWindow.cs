/*
 * Shows a brief saving notice that closes itself after 1.5 seconds of unscaled time. Show creates
 * the window if it is absent, or restarts its timer if it is already open, so repeated saves keep
 * it on screen longer.
 */
using UnityEngine;
using TMPro;

public class SavingOverlayWindow : BaseWindow
{
    private const float TIME_ON_SCREEN = 1.5f;
    
    [SerializeField]
    private TextMeshProUGUI m_SavingLabel = null;
    private bool m_IsClosing = false;
    private float m_Timer = default;


    public static void Show()
    {
        var window = WindowManager.Instance.GetWindow(WindowID.SavingOverlayWindow);
        if(null == window)
        {
            WindowManager.Instance.AddWindow(WindowID.SavingOverlayWindow, int.MaxValue);
            window = WindowManager.Instance.GetWindow(WindowID.SavingOverlayWindow);
            // Only a newly added window gets a local z of -850; an existing one keeps its
            // position.
            window.transform.localPosition = Vector3.forward * -850f;
        }
        else
        {
            var window2 = window as SavingOverlayWindow;
            window2.ResetTimer();
        }
    }
    private void Start()
    {
        m_Timer = TIME_ON_SCREEN;
        if(LocalizationManager.IsInitialized)
        {
            LocalizationManager.Localize(m_SavingLabel, LocID.UI_Saving);
        }
        else
        {
            // Before localization is initialized, the label is blanked.
            m_SavingLabel.text = "";
        }
    }
    protected override void Update()
    {
        base.Update();
        // The flag makes the close request happen once, not on every frame after the timer
        // expires.
        if(false == m_IsClosing)
        {
            m_Timer -= Time.unscaledDeltaTime;
            if(0f >= m_Timer)
            {
                m_IsClosing = true;
                WindowManager.Instance.CloseWindow(WindowID.SavingOverlayWindow, false);
            }
        }
    }
    private void ResetTimer()
    {
        m_Timer = TIME_ON_SCREEN;
    }
}
