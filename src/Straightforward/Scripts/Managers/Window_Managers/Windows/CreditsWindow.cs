/*
 * Credits screen with four tabbed pages that an Animator switches between; one page is a
 * scrollable list of backer groups. Setup localizes the labels, shows the backers page and starts
 * a coroutine. The coroutine builds the four backer panels one per frame, stacking each below the
 * previous, then sets the scroll limit, places the knob and switches to the first page. While the
 * backers page is shown and nothing is in transition, Update reads the vertical axis and
 * CustomAxisCheck scrolls the container with hold-to-repeat. The scroll stays clamped between the
 * top and bottom limits, and the knob follows it. Closing the window opens the main menu.
 */
using System.Collections;
using JALVIBEX;
using JALVIBEX.Input;
using TMPro;
using UI.Animations;
using UnityEngine;
using UnityEngine.UI;

public class CreditsWindow : BaseNavigationWindow
{
    [Header("Credits Window")]
    [SerializeField]
    private Animator m_SelectionAnimator;
    [SerializeField]
    private GameObject m_BackerGroupPrefab;
    [SerializeField]
    private RectTransform m_BackerGroupContainer;
    [SerializeField]
    private RectTransform m_ScrollKnob;
    [SerializeField]
    private RectTransform m_ScrollBackground;
    [SerializeField]
    private BackerData m_AthletesData;
    [SerializeField]
    private BackerData m_CheerleadersData;
    [SerializeField]
    private BackerData m_SupportersData;
    [SerializeField]
    private BackerData m_BackersData;
	[Header("Localization")]
	[SerializeField]
	private TextMeshProUGUI m_TitleLabel;
    [SerializeField]
    private TextMeshProUGUI m_SamTitleLabel;
    [SerializeField]
    private TextMeshProUGUI m_SebTitleLabel;
    [SerializeField]
    private TextMeshProUGUI m_JoTitleLabel;
    [SerializeField]
    private TextMeshProUGUI m_KarynTitleLabel;
    [SerializeField]
    private MultiText m_PartnersLabel;
    [SerializeField]
    private TextMeshProUGUI m_PartnersMessageLabel;
    [SerializeField]
    private TextMeshProUGUI m_PartnersTabLabel;
    [SerializeField]
    private TextMeshProUGUI m_PublishedInAsiaLabel;
    [SerializeField]
    private TextMeshProUGUI m_VoiceActorsLabel;
    [SerializeField]
    private MultiText m_BackersLabel;
    [SerializeField]
    private TextMeshProUGUI m_BackersTabLabel;

    /// <summary>
    /// One Animator bool per page; DisplaySelection sets exactly one of them to true.
    /// </summary>
    private readonly int JALVIBEX_HASH = Animator.StringToHash("CreditsJALVIBEX");
    private readonly int PARTNERS_HASH = Animator.StringToHash("CreditsPartners");
    private readonly int BACKERS_HASH = Animator.StringToHash("CreditsKSBackers");
    private readonly int NAP_HASH = Animator.StringToHash("CreditsNAP");

    /// <summary>
    /// Holding the stick waits 0.1 s before repeating starts, then repeats every 0.05 s.
    /// </summary>
    private const float UPDATE_INPUT_DELAY = 0.1f;
    private const float SCROLL_UPDATE_INPUT = 0.05f;
    /// <summary>
    /// Distance in anchored units that the container moves per step.
    /// </summary>
    private const float SCROLL_SPEED = 40;
    private float m_InputDelay = UPDATE_INPUT_DELAY;
    private bool m_AxisIsHeld;
    private bool m_UpdateScrollInput;
    private bool m_IsInKSPage;
    /// <summary>
    /// The top limit is 0. The bottom limit is set by each CreateBackers call and then replaced
    /// after the build finishes.
    /// </summary>
    private float m_HighestPosition = 0;
    private float m_LowestPosition;

    protected override void Update()
    {
        base.Update();

        // Resetting here means the next push after a transition or a page change starts a fresh
        // hold.
        if (m_IsInTransition || IsInPageTransition || !m_IsInKSPage)
        {
            m_InputDelay = UPDATE_INPUT_DELAY;
            m_UpdateScrollInput = false;
            return; 
        }
        
        // Vertical
        float axisY = InputHelper.GetAxisY(m_MainControllerID);
        // Up is tested first. The returns skip the reset at the bottom while the stick is pushed.
        if (axisY > InputHelper.DEAD_ZONE_VALUE)
        {
            CustomAxisCheck(InputDirection.Up);
            return;
        }
        if (axisY < -InputHelper.DEAD_ZONE_VALUE)
        {
            CustomAxisCheck(InputDirection.Down);
            return;
        }

        // With the stick inside the dead zone, the hold state is cleared so the next push moves
        // the list at once.
        m_InputDelay = UPDATE_INPUT_DELAY;
        m_UpdateScrollInput = false;
        m_AxisIsHeld = false;
    }

    public override void Setup(int i_ControllerID)
	{
		base.Setup(i_ControllerID);

        GetComponentInChildren<UILegend>().Setup(i_ControllerID);

		LocalizationManager.Localize(m_TitleLabel, LocID.Button_Credits);
        LocalizationManager.Localize(m_SamTitleLabel, LocID.Credits_Programmer);
        LocalizationManager.Localize(m_SebTitleLabel, LocID.Credits_Artist);
        LocalizationManager.Localize(m_JoTitleLabel, LocID.Credits_Artist);
        LocalizationManager.Localize(m_KarynTitleLabel, LocID.Credits_AdditionalArtist);
        m_PartnersLabel.Localize(LocID.Credits_Partners);
        LocalizationManager.Localize(m_PartnersTabLabel, LocID.Credits_Partners);
        LocalizationManager.Localize(m_PublishedInAsiaLabel, LocID.Credits_PublishedInAsia);
        LocalizationManager.Localize(m_VoiceActorsLabel, LocID.Credits_VoiceActors);
        LocalizationManager.Localize(m_PartnersMessageLabel, LocID.Credits_ThanksMessage);
        m_BackersLabel.Localize(LocID.Credits_Backers);
        LocalizationManager.Localize(m_BackersTabLabel, LocID.Credits_Backers);

        // The backers page is shown while its panels are built; the coroutine switches to the
        // first page when done.
        DisplaySelection(SelectionType.KS_Backers);
        StartCoroutine(CreateAllBackerGroups());
    }

    protected override void Select(int i_ControllerID, InputDirection i_Direction)
    {
        base.Select(i_ControllerID, i_Direction);

        // The selected tab's sibling index is cast to SelectionType, so the tab order in the
        // hierarchy must match the enum order.
        int siblingIndex = CurrentSelectable.transform.GetSiblingIndex();
        DisplaySelection((SelectionType)siblingIndex);
    }

	protected override void OnFadeOutDone()
    {
        base.OnFadeOutDone();

		WindowID windowID = WindowID.MainMenuWindow;
		Singleton<WindowManager>.Instance.AddWindow(windowID);
    }
    
    private void DisplaySelection(SelectionType i_Type)
    {
        m_SelectionAnimator.SetBool(JALVIBEX_HASH,       i_Type == SelectionType.JALVIBEX);
        m_SelectionAnimator.SetBool(PARTNERS_HASH,  i_Type == SelectionType.Partners);
        m_SelectionAnimator.SetBool(BACKERS_HASH,   i_Type == SelectionType.KS_Backers);
        m_SelectionAnimator.SetBool(NAP_HASH,       i_Type == SelectionType.NAP);
        
        m_IsInKSPage = i_Type == SelectionType.KS_Backers;
    }

    private void CustomAxisCheck(InputDirection i_Direction)
    {
        if (m_IsInTransition || IsInPageTransition) return; 
        
        if (!m_AxisIsHeld)
        {
            m_AxisIsHeld = true;
            Vector2 anchor = m_BackerGroupContainer.anchoredPosition;
            // Up lowers the anchored y toward m_HighestPosition and Down raises it toward
            // m_LowestPosition.
            float deltaY = i_Direction == InputDirection.Up ? - SCROLL_SPEED : SCROLL_SPEED;
            anchor.y += deltaY;
            // Example: at 4060, a Down step gives 4100, which the clamp brings back to 4080.
            anchor.y = Mathf.Clamp(anchor.y, m_HighestPosition, m_LowestPosition);

            m_BackerGroupContainer.anchoredPosition = anchor;
        }
        
        // Trace: the first frame of a hold moves 40 units. After 0.1 s of holding, repeat mode
        // starts, and each further 0.05 s adds another 40-unit step until the axis is released.
        if (!m_UpdateScrollInput)
        {
            m_InputDelay -= Time.deltaTime;
            if (m_InputDelay <= 0)
            {
                m_UpdateScrollInput = true;
                m_InputDelay = SCROLL_UPDATE_INPUT;
            }
        }
        else
        {
            m_InputDelay -= Time.deltaTime;
            if (m_InputDelay <= 0)
            {
                m_InputDelay = SCROLL_UPDATE_INPUT;
                Vector2 anchor = m_BackerGroupContainer.anchoredPosition;
                float deltaY = i_Direction == InputDirection.Up ? - SCROLL_SPEED : SCROLL_SPEED;
                anchor.y += deltaY;
                anchor.y = Mathf.Clamp(anchor.y, m_HighestPosition, m_LowestPosition);

                m_BackerGroupContainer.anchoredPosition = anchor;
            }
        }
        
        UpdateKnob();
    }

    private IEnumerator CreateAllBackerGroups()
    {
        // Each panel is created one frame after the previous one.
        yield return ProjectUtils.WaitFrame;
        CreateBackers(LocID.Credits_Athlete, m_AthletesData);
        yield return ProjectUtils.WaitFrame;
        CreateBackers(LocID.Credits_Cheerleader, m_CheerleadersData);
        yield return ProjectUtils.WaitFrame;
        CreateBackers(LocID.Credits_Supporter, m_SupportersData);
        yield return ProjectUtils.WaitFrame;
        CreateBackers(LocID.Credits_Backers, m_BackersData);

        yield return ProjectUtils.WaitFrame;
        // Replaces the bottom limit computed by CreateBackers with a fixed value.
        m_LowestPosition = 4080;
        UpdateKnob();
        DisplaySelection(SelectionType.JALVIBEX);
    }

    private void CreateBackers(LocID i_GroupLocID, BackerData i_BackerData)
    {
        BackerGroupPanel backerPanel = Instantiate(m_BackerGroupPrefab, m_BackerGroupContainer).GetComponent<BackerGroupPanel>();
        backerPanel.Setup(i_GroupLocID, i_BackerData.BackerNames);

        Vector2 position = backerPanel.AnchoredPosition;
        // childCount already includes the new panel, so the previous panel is at childCount - 2.
        // Example: the previous panel at y 0 with height 500 puts this one at -500.
        if (m_BackerGroupContainer.childCount > 1)
        {
            var last = m_BackerGroupContainer.GetChild(m_BackerGroupContainer.childCount - 2).GetComponent<BackerGroupPanel>(); 
            position.y = last.AnchoredPosition.y - last.Height; // last transform minus the height
        }
        else
        {
            position.y = 0;
        }
        backerPanel.SetPosition(position);

        // Example: a panel at y -500 with height 300 gives a bottom limit of 800.
        m_LowestPosition = Mathf.Abs(position.y - backerPanel.Height);
        LayoutRebuilder.ForceRebuildLayoutImmediate(backerPanel.RT);
    }

    private void UpdateKnob()
    {
        // Update values for the knob
        float lenght = m_LowestPosition - m_HighestPosition;
        float position = m_BackerGroupContainer.anchoredPosition.y / lenght;

        // Half-heights keep the knob inside the background: its top position is the background's
        // half-height minus the knob's.
        float heightBG = m_ScrollBackground.sizeDelta.y * 0.5f;
        float heightKnob = m_ScrollKnob.sizeDelta.y * 0.5f;
        float topPos = heightBG - heightKnob;
        float bottomPos = -heightBG + heightKnob;

        Vector2 anchor = m_ScrollKnob.anchoredPosition;
        anchor.y = JALVIBEXUtils.Scale(position, 0, 1, topPos, bottomPos);
        m_ScrollKnob.anchoredPosition = anchor;
    }
    
    /// <summary>
    /// Values are taken from the tab sibling indices in Select, so their order must match the tabs.
    /// </summary>
    private enum SelectionType
    {
        JALVIBEX,
        Partners,
        KS_Backers,
        NAP
    }
}
