/*
 * Runs a UI window's fade-in and fade-out with an Animator trigger plus a countdown timer, and can
 * auto-close the window after a period without input. Awake starts the fade-in, Update counts the
 * timer down and calls the fade-in or fade-out completion hook, and Close starts the fade-out.
 * When the fade-out finishes, OnFadeOutDone calls Close again, which then asks WindowManager to
 * remove the window under the ID given to SetupText.
 */
using UnityEngine;
using NaughtyAttributes;
using JALVIBEX.Input;
using Photon.Pun;

public class BaseWindow : MonoBehaviourPun
{
    [Header("Base Transition")]
    [SerializeField]
    protected float  m_FadeInTime = 1f;
    [SerializeField]
    protected string m_FadeInParameter = "IN";

    [SerializeField]
    protected float  m_FadeOutTime = 1f;
    [SerializeField]
    protected string m_FadeOutParameter = "OUT";

    protected bool  m_IsInTransition = true;
    protected bool	m_IsActiveWindow = true;
	
	private bool	m_ActivateOthers = true;

    private const float AUTO_CLOSE_TIME = 10f;
    protected bool  m_FadeOutDone = false;
    protected float m_FadeTimer;
    /// <summary>
    /// Set by SetupText and passed by Close to WindowManager.RemoveWindow, so SetupText must be
    /// called before the window closes.
    /// </summary>
    protected WindowID m_WindowID;

    private bool    m_CanFade;
    private bool    m_FadeInDone;
    private float   m_AutoCloseTimer;

    public bool     IsActive { get { return m_IsActiveWindow; } }
    public float    FadeInTime { get { return m_FadeInTime; } }

    protected virtual bool  UseUnscaledTime { get { return false; } }
    
    protected virtual bool  CanAutoClose { get { return false; } }
    protected virtual bool  PlayInOutSound { get { return false; } }
    protected virtual float AutoCloseTime { get { return AUTO_CLOSE_TIME; } }

    protected virtual void  Awake()
    {
        Animator animator = GetComponent<Animator>();
        m_CanFade = animator != null;
        // Without an Animator, or with a fade-in time of zero or less, the window shows at once
        // and OnFadeInDone is never called.
        if (!m_CanFade || m_FadeInTime <= 0)
        {
            m_IsInTransition = false;
            m_FadeInDone = true;
        }
        else
        {
            StartTransition(true);
        }

        // The IN trigger fires whenever an Animator exists, even when a zero fade-in time skipped
        // the timed transition.
        if (m_CanFade && !string.IsNullOrEmpty(m_FadeInParameter) && animator != null)
            animator.SetTrigger(m_FadeInParameter);

        if(PlayInOutSound)
            WwiseManager.Play(SoundID.ui_menu_popup_in);

        m_AutoCloseTimer = AutoCloseTime;
    }

    protected virtual void  Update()
    {      
        // Only StartTransition sets m_FadeTimer; with FadeInTime 1 and a 0.02 s frame delta, it
        // runs out after 50 frames.
        if (m_FadeTimer > 0)
        {
            m_FadeTimer -= UseUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            if (m_FadeTimer <= 0)
            {
                m_IsInTransition = false;
                // The first expiry always ends the fade-in; any later expiry is treated as the end
                // of a fade-out.
                if (!m_FadeInDone)
                {
                    m_FadeInDone = true;
                    OnFadeInDone();
                }
                else
                {
                    OnFadeOutDone();
                }
            }
        }

        if(!m_IsInTransition)
        {
            // Auto-close counts down on scaled Time.deltaTime even when UseUnscaledTime is true.
            // Any button or axis input restarts the full AutoCloseTime, and once the timer reaches
            // zero this block is skipped, so AutoClose fires only once.
            if (CanAutoClose && m_AutoCloseTimer > 0)
            {
                if (InputHelper.GetAnyButtonDown() || InputHelper.GetAnyAxis())
                    m_AutoCloseTimer = AutoCloseTime;

                m_AutoCloseTimer -= Time.deltaTime;
                if (m_AutoCloseTimer <= 0)
                    AutoClose();
            }
        }
    }

    public void SetupText(WindowID i_ID)
    {
        m_WindowID = i_ID;
    }

    protected virtual void  OnFadeInStart()
    {

    }

    protected virtual void  OnFadeInDone()
    {

    }

    protected virtual void  OnFadeOutStart()
    {

    }

    protected virtual void  OnFadeOutDone()
    {
        m_FadeOutDone = true;
        Close();
    }

    public virtual void     Close()
    {
        if (!m_FadeInDone)
        {
            Debug.LogError("Force Fade OUT but this shouldn't happen... must check if InTransition");
            m_FadeInDone = true;
        }

        // With no Animator or no fade-out time, the window is removed in this same call. Otherwise
        // removal waits for the second Close, which OnFadeOutDone makes after setting
        // m_FadeOutDone.
        if (!m_CanFade || m_FadeOutTime <= 0f)
        {
            m_FadeOutDone = true;
        }
        else if(!m_FadeOutDone)
        {
            if (!string.IsNullOrEmpty(m_FadeOutParameter))
            {
                Animator animator = GetComponent<Animator>();
                if (animator != null)
                    animator.SetTrigger(m_FadeOutParameter);
            }

            if (PlayInOutSound)
                WwiseManager.Play(SoundID.ui_menu_popup_out);

            StartTransition(false);        
        }
        
        if(m_FadeOutDone)
            Singleton<WindowManager>.Instance.RemoveWindow(m_WindowID, m_ActivateOthers);
    }

    public virtual void     SetActive(bool i_Active)
    {
        m_IsActiveWindow = i_Active;
    }

    public void             ActivateOthers(bool i_ActivateOthers)
    {
        m_ActivateOthers = i_ActivateOthers;
    }

    protected virtual void  AutoClose()
    {
        Close();
    }

    private void            StartTransition(bool i_IsFadeIn)
    {
        m_IsInTransition = true;
        m_FadeTimer = i_IsFadeIn ? m_FadeInTime : m_FadeOutTime;

        if(i_IsFadeIn)
            OnFadeInStart();
        else
            OnFadeOutStart();
    }
}
