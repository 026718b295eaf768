/*
 * Turns controller input into UI selection, accept and back actions, and page switches for a
 * window. Update polls each controller every frame, while directional input arrives as
 * InputHelper.m_OnAxisDown events, subscribed in Start and removed in OnDestroy. Every selection
 * change goes through SetSelectedGameObject, which fires Unselected on the old Selectable, moves
 * the EventSystem selection, then runs a coroutine that fires Selected and OnSelectableChanged. A
 * page change saves the locks, locks everything, stores the page's selected object and enters a
 * Transition state that, after TransitionTime, restores the saved locks and calls
 * OnPageTransitionDone.
 */
using JALVIBEX;
using JALVIBEX.Input;
using NaughtyAttributes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

using Image = UnityEngine.UI.Image;

public abstract class BaseNavigationWindow : BaseWindow
{
    /// <summary>
    /// States of m_SM; while in Transition, Update handles no accept, back or start input.
    /// </summary>
    protected enum NavigationState
    {
        Idle,
        Transition,
    }

    /// <summary>
    /// Delay used both for the Selected trigger after a page switch and for re-firing Disabled on
    /// non-interactable buttons.
    /// </summary>
    protected const float DELAY_SWITCH_ANIM = 0.05f;
    private const float DEFAULT_TRANSITION_TIME = 0.3f;

    [Header("Navigation")]
    [SerializeField]
    protected GameObject    m_FirstSelected;
    
    protected static readonly int  SELECTED_HASH	    = Animator.StringToHash("Selected");
    protected static readonly int  UNSELECTED_HASH	    = Animator.StringToHash("Unselected");
    protected static readonly int  DISABLED_HASH	    = Animator.StringToHash("Disabled");
    protected static readonly int  PRESSED_HASH	    = Animator.StringToHash("Pressed");
    protected static readonly int  LEFT_HASH 	        = Animator.StringToHash("Left");
    protected static readonly int  RIGHT_HASH 	        = Animator.StringToHash("Right");

    protected bool          m_LockNavigation;
    protected bool          m_LockInput;
    protected bool          m_DisableButtonSelection;
    /// <summary>
    /// Controller IDs use -1 for none; IsBacking is true until SetLastBackControllerID resets the
    /// back ID to -1.
    /// </summary>
    protected int           m_LastBackControllerID = -1;
    protected int           m_LastAcceptControllerID = -1;
    /// <summary>
    /// Stays -1 until Setup; with NavigateWithMainOnly true, no controller index matches, so only
    /// ForceBackButton cancels get through.
    /// </summary>
    protected int           m_MainControllerID = -1;
    protected int           m_CurrentPage = 0;
    /// <summary>
    /// When true, Select still finds the neighbour but never moves the selection itself.
    /// </summary>
    private bool            m_ManualNavigation = false;

    /// <summary>
    /// Lock state captured when a page switch starts and restored when its transition ends.
    /// </summary>
    private bool            m_WasNavigationLocked;
    private bool            m_WasInputLocked;

    /// <summary>
    /// Holds the pending select-animation coroutine so a newer selection can stop a stale delayed
    /// Selected trigger.
    /// </summary>
    private Coroutine       m_PlayAnimationCoroutine;
    private float           m_TransitionTimer;
    private StateMachine    m_SM;

    protected GameObject    m_LastSelected;
    /// <summary>
    /// Sized to NbOfPages in Awake and indexed by m_CurrentPage, so the page index must stay within
    /// 0 to NbOfPages - 1.
    /// </summary>
    protected GameObject[]  m_LastSelectedGOPerPages;

    protected virtual bool NavigateWithMainOnly { get { return true; } }
    protected virtual bool NavigateWithMasterOnly { get { return true; } }

    protected virtual bool  ForceBackButton { get { return false; } }
    protected virtual int   NbOfPages { get { return 1; } }
    protected bool          IsBacking { get { return m_LastBackControllerID != -1; } }

    protected bool          IsInPageTransition { get { return m_SM.CurrentState == (int)NavigationState.Transition; } }

    protected float         TransitionTime { get { return DEFAULT_TRANSITION_TIME; } }
    /// <summary>
    /// Null when nothing is selected or the selected object has no Selectable.
    /// </summary>
    protected Selectable    CurrentSelectable { get 
        {
            var currObj = EventSystem.current.currentSelectedGameObject;
            if (currObj == null)
                return null;

            return currObj.GetComponent<Selectable>();
        } 
    }

    protected override void Awake()
    {
        base.Awake();

        InitSM();
		// A delay of -1 makes non-interactable buttons get their Disabled trigger without waiting.
		InitButtonsState(-1);
        m_LastSelectedGOPerPages = new GameObject[NbOfPages];
    }	

	protected virtual void Start()
	{
        SetFirstSelected();

        InputHelper.m_OnAxisDown += OnAxisDown;		
	}

	protected virtual void OnDestroy()
	{
        InputHelper.m_OnAxisDown -= OnAxisDown;
	}

	protected override void Update()
    {
        // Returning before UpdateSM also pauses the page transition timer while a message window
        // is shown.
        if(MessageWindow.IsDisplayed)
            return;

        m_SM.UpdateSM();

        base.Update();

        if(m_IsInTransition || !m_IsActiveWindow || m_SM.CurrentState == (int)NavigationState.Transition)
            return;

        for (int i = 0; i < InputHelper.MAX_CONTROLLERS; i++)
        {
            // Controllers other than the main one are skipped, e.g. controller 0 when
            // m_MainControllerID is 1; an online non-master skips every controller.
            if ((NavigateWithMainOnly && m_MainControllerID != i) || (NavigateWithMasterOnly && OnlineManager.IsConnected && !OnlineManager.IsMaster))
            {
                if (ForceBackButton && !m_LockInput && InputHelper.GetCancelDown(i))
                    OnBackButtonPressed(i);

                continue;
            }

            if (!m_LockInput)
            {
                // Action wins over Cancel, and Cancel over Start, so at most one of them is
                // handled per controller per frame.
                if (InputHelper.GetActionDown(i))
                {
                    OnAccept(i, "Action");
                }
                else if (InputHelper.GetCancelDown(i))
                {
                    OnBackButtonPressed(i);
                }
                else if (InputHelper.GetStartDown(i))
                {
                    OnAccept(i, "Start");
                }
            }
        }
    }

    public virtual void     Setup(int i_ControllerID)
    {
        m_MainControllerID = i_ControllerID;
    }

    protected void          InitButtonsState(float i_Delay = -1)
    {
        // Includes inactive children, so hidden non-interactable buttons are also set to Disabled.
        Button[] buttons = GetComponentsInChildren<Button>(true);
		for (int j = 0 ; j < buttons.Length ; j++)
			if (buttons[j].interactable == false)
				StartCoroutine(DelayDisabledAnimation(buttons[j].GetComponent<Animator>(), i_Delay));
    }

	private IEnumerator     DelayDisabledAnimation(Animator i_Animator, float i_Delay)
	{
		if (i_Delay > 0)
			yield return new WaitForSeconds(i_Delay);

		if (i_Animator != null)
			i_Animator.SetTrigger(DISABLED_HASH);
		yield return null;
	}

    private void            InitSM()
    {
        m_SM = new();
        m_SM.AddState((int)NavigationState.Idle);
        m_SM.AddState((int)NavigationState.Transition);

        m_SM.OnEnter((int)NavigationState.Transition, OnTransitionEnter);
        m_SM.OnUpdate((int)NavigationState.Transition, OnTransitionUpdate, false);
        
        m_SM.Init((int)NavigationState.Idle);
    }

    private void            ChangeState(NavigationState i_NavigationState)
    {
        m_SM.ChangeState((int)i_NavigationState);
    }

    private void            OnTransitionEnter()
    {
        // Timer restarts on each entry to Transition, e.g. 0.3 seconds, about 18 frames at 60 fps.
        m_TransitionTimer = TransitionTime;
    }

    private void            OnTransitionUpdate()
    {
        m_TransitionTimer -= Time.deltaTime;
        if (m_TransitionTimer <= 0)
        {
            // Restores the locks saved by IncrementPage or DecrementPage before returning to Idle.
            Lock(m_WasNavigationLocked, m_WasInputLocked);
            OnPageTransitionDone();
            ChangeState(NavigationState.Idle);
        }
    }

    protected virtual void  OnPageTransitionDone()
    {
        
    }

    protected void          SetGOAtPage(int i_PageIndex, GameObject i_SelectableGO)
    {
        m_LastSelectedGOPerPages[i_PageIndex] = i_SelectableGO;
    }

    protected virtual void  SetLastSelected(bool i_Delay = true)
    {
        // A null entry for the page clears the selection and plays no Selected animation.
        SetSelectedGameObject(m_LastSelectedGOPerPages[m_CurrentPage], DELAY_SWITCH_ANIM);
    }

    protected virtual void  DecrementPage()
    {
        // Locks must be saved before Lock(true, true), or the transition would restore a fully
        // locked window.
        m_WasNavigationLocked = m_LockNavigation;
        m_WasInputLocked = m_LockInput;

        Lock(true, true);
        WwiseManager.Play(SoundID.ui_menu_button_cancel);
        // The selection is stored before the page index changes, so it belongs to the page being
        // left.
        m_LastSelectedGOPerPages[m_CurrentPage] = CurrentSelectable == null ? null : CurrentSelectable.gameObject;
        m_CurrentPage--;
        SetLastSelected();
        ChangeState(NavigationState.Transition);
        
        InitButtonsState(DELAY_SWITCH_ANIM);
    }

    protected virtual void  IncrementPage()
    {
        m_WasNavigationLocked = m_LockNavigation;
        m_WasInputLocked = m_LockInput;

        Lock(true, true);
        
        m_LastSelectedGOPerPages[m_CurrentPage] = CurrentSelectable == null ? null : CurrentSelectable.gameObject;
        m_CurrentPage++;
        SetLastSelected();
        ChangeState(NavigationState.Transition);

        InitButtonsState(DELAY_SWITCH_ANIM);
    }

    protected virtual void  OnAxisDown(InputDirection i_Direction, int i_ControllerID)
    {        
        if ((NavigateWithMainOnly && m_MainControllerID != i_ControllerID) || (NavigateWithMasterOnly && OnlineManager.IsConnected && !OnlineManager.IsMaster))
            return;

        // Only has effect when a subclass turns NavigateWithMasterOnly off, since the check above
        // already returns for non-masters otherwise.
        if (OnlineManager.IsConnected && !OnlineManager.IsMaster && OnlineManager.Confirming)
            return;

        if (!m_LockNavigation)
            Select(i_ControllerID, i_Direction);
    }

    /// <summary>
    /// Records the controller even when nothing is selected; only an interactable Button is
    /// clicked, other Selectable types are ignored.
    /// </summary>
    protected virtual void  OnAccept(int i_ControllerID, string i_ActionName, bool i_PlaySound = true)
    {
        if (m_IsInTransition)
            return;

        m_LastAcceptControllerID = i_ControllerID;

        if (CurrentSelectable != null)
        {
            if(CurrentSelectable.interactable && CurrentSelectable is Button button)
            {
                button.onClick.Invoke();
                if(i_PlaySound)
                    PlayAcceptSound();
            }
        }
        
        // Start reaches OnStartButtonPressed whether or not a button was clicked.
        if (i_ActionName == "Start")
        {
            OnStartButtonPressed(i_ControllerID);
        }
    }

    public void                 SetSelectedGameObjectDelayed(GameObject i_Obj)
    {
        StartCoroutine(SetSelectedDelay(i_Obj));
    }

    public void                 SetSelectedGameObject(GameObject i_Obj, float i_SelectAnimDelay = -1)
    {
        if (m_DisableButtonSelection)
            return;

        // Unselected must fire before the EventSystem changes, because CurrentSelectable reads the
        // EventSystem's current selection.
        if (CurrentSelectable != null)
        {
            Animator currentSelectedAnim = CurrentSelectable.GetComponent<Animator>();
            if (currentSelectedAnim != null)
                currentSelectedAnim.SetTrigger(UNSELECTED_HASH);
        }

        EventSystem.current.SetSelectedGameObject(i_Obj);

        if (i_Obj != null)
        {
            if (m_PlayAnimationCoroutine != null)
                StopCoroutine(m_PlayAnimationCoroutine);

            // CurrentSelectable now reads the new object; if it has no Selectable, the coroutine
            // only calls OnSelectableChanged with null.
            m_PlayAnimationCoroutine = StartCoroutine(PlaySelectAnimation(CurrentSelectable, i_SelectAnimDelay));
        }
    }

    /// <summary>
    /// Waits for ProjectUtils.WaitFrame, then selects with no animation delay.
    /// </summary>
    private IEnumerator         SetSelectedDelay(GameObject i_GO)
    {
        yield return ProjectUtils.WaitFrame;

        SetSelectedGameObject(i_GO);
    }

    private IEnumerator         PlaySelectAnimation(Selectable i_Selectable, float i_Delay)
    {
        // Rechecked when the coroutine runs, so blocking selection after it starts still skips the
        // animation.
        if (m_DisableButtonSelection)
            yield break;

        if (i_Delay > 0)
            yield return new WaitForSeconds(i_Delay);

        if (i_Selectable != null)
        {
            Animator currentSelectedAnim = i_Selectable.GetComponent<Animator>();
            if (currentSelectedAnim != null)
                currentSelectedAnim.SetTrigger(SELECTED_HASH);
        }

        OnSelectableChanged(i_Selectable);

        // Cleared so a later selection does not stop a coroutine that has already finished.
        m_PlayAnimationCoroutine = null;
        yield return null;
    }

    protected virtual void      OnStartButtonPressed(int i_ControllerID)
    {
    }

    protected void              UnselectAllButtons(GameObject i_Exception = null)
    {
        // Unlike InitButtonsState, only active buttons are reached here.
        Button[] buttons = GetComponentsInChildren<Button>();
        for (int i = 0 ; i < buttons.Length ; i++)
        {
            Animator animator = buttons[i].GetComponent<Animator>();
            if (animator != null && !animator.gameObject.Equals(i_Exception))
            {
                animator.SetTrigger(UNSELECTED_HASH);
            }
        }
    }

    /// <summary>
    /// With i_ForcePreviousState during a page transition, the new navigation lock survives the
    /// restore, while the input lock still returns to its saved value.
    /// </summary>
    protected void              Lock(bool i_LockNavigation, bool i_LockInput = false, bool i_ForcePreviousState = false)
    {
        m_LockNavigation = i_LockNavigation;
        m_LockInput = i_LockInput;

        if (i_ForcePreviousState)
            m_WasNavigationLocked = i_LockNavigation;
    }

    protected void              SetManualNavigation(bool i_Enable)
    {
        m_ManualNavigation = i_Enable;
    }

    protected virtual void      Select(int i_ControllerID, InputDirection i_Direction)
    {
        if (CurrentSelectable == null)
            return;

        Selectable nextSelectable = null;

        switch (i_Direction)
        {
            case InputDirection.Down:
                nextSelectable = CurrentSelectable.FindSelectableOnDown(); break;
            case InputDirection.Left:
                nextSelectable = CurrentSelectable.FindSelectableOnLeft(); break;
            case InputDirection.Right:
                nextSelectable = CurrentSelectable.FindSelectableOnRight(); break;
            case InputDirection.Up:
                nextSelectable = CurrentSelectable.FindSelectableOnUp(); break;
        }

        if (!m_ManualNavigation)
        {
            if (nextSelectable != null && nextSelectable.interactable)
            {
				PlayNavigateSound();
				SetSelectedGameObject(nextSelectable.gameObject);
			}
        }
    }

    /// <summary>
    /// Runs before base.SetActive, so m_IsActiveWindow still holds the old state; reactivation
    /// restores the remembered selection only when the window was inactive.
    /// </summary>
    public override void    SetActive(bool i_Active)
	{
        if (i_Active)
        {
            if (!m_IsActiveWindow)
            {
                EnableSelectables(true);
                if (m_LastSelected != null)
                    SetSelectedGameObject(m_LastSelected);
            }
        }
        else
        {
            if (CurrentSelectable != null)
                m_LastSelected = CurrentSelectable.gameObject;

            EnableSelectables(false);
        }

        base.SetActive(i_Active);
    }

    public virtual void     SetFirstSelected()
	{
        if (m_FirstSelected != null)
        {
            // Clearing the EventSystem directly first means no Unselected trigger is sent to the
            // previous object.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
            SetSelectedGameObject(m_FirstSelected);
        }
    }

    private void            EnableSelectables(bool i_Enable)
    {
        // Clearing the selection first sends Unselected to the current object while its Selectable
        // is still enabled.
        if(!i_Enable)
            SetSelectedGameObject(null);

        Selectable[] selectables = GetComponentsInChildren<Selectable>(true);
        for (int i = 0; i < selectables.Length; i++)
        {
            selectables[i].enabled = i_Enable;
        }
    }

	protected virtual void  PlayNavigateSound()
	{
		WwiseManager.Play(SoundID.ui_menu_button_change_selection);
	}

	protected void          PlayAcceptSound()
	{
		WwiseManager.Play(SoundID.ui_menu_button_confirm);
	}
    protected void          PlayCancelSound()
	{
		WwiseManager.Play(SoundID.ui_menu_button_cancel);
	}

    public void             SetLastBackControllerID(int i_ControllerID = -1)
    {
        m_LastBackControllerID = i_ControllerID;
    }
   
    /// <summary>
    /// Closes after recording the controller, so IsBacking stays true until SetLastBackControllerID
    /// is called.
    /// </summary>
    protected virtual void  OnBackButtonPressed(int i_ControllerID, bool i_PlaySound = true)
    {
        if (i_PlaySound)
            PlayCancelSound();

        m_LastBackControllerID = i_ControllerID;
        Close();
    }

    protected virtual void  OnSelectableChanged(Selectable i_NextSelectable)
    {
    }
}
