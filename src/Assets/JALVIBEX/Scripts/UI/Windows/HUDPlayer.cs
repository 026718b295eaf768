/*
 * Keeps one player's or one team's HUD panel: the frame, score, ranking, per-teammate icons and
 * controller labels, and a join or leave progress bar. Setup takes colors from the team when one
 * is given and otherwise from the player's color scheme. Setup shows just the slots SetIconAt has
 * marked, and SetIconAt shows its own slot, so the used slots end up visible in either call order.
 * Update polls the score every frame and rewrites the label only when it changes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HUDPlayer : MonoBehaviour
{
    [Header("Panel")]
    [SerializeField] private Image m_FrameImage = null;
    [SerializeField] private TextMeshProUGUI m_ScoreLabel = null;
    [SerializeField] private GameObject m_RankingGO = null;
    [SerializeField] private TextMeshProUGUI m_RankingLabel = null;

    [Header("Players (one for a player, one per teammate for a team)")]
    [SerializeField] private GameObject[] m_SlotGOs = new GameObject[0];
    [SerializeField] private Image[] m_IconImages = new Image[0];
    [SerializeField] private Image[] m_RingImages = new Image[0];
    [SerializeField] private Image[] m_ControllerImages = new Image[0];
    [SerializeField] private TextMeshProUGUI[] m_ControllerLabels = new TextMeshProUGUI[0];

    [Header("Join In/Drop Out")]
    [SerializeField] private GameObject m_JoinPanelGO = null;
    [SerializeField] private TextMeshProUGUI m_JoinLabel = null;
    [SerializeField] private Transform m_JoinFillTR = null;

    private int m_PlayerID = -1;
    private TeamID m_TeamID = TeamID.NONE;
    /// <summary>
    /// Starting at int.MinValue makes the first Update write the label even when the score is 0.
    /// </summary>
    private int m_Score = int.MinValue;
    /// <summary>
    /// Sized in Awake to the number of slots, so Setup and SetIconAt need Awake to have run first.
    /// </summary>
    private bool[] m_UsedSlots;

    public int PlayerID { get { return m_PlayerID; } }

    private void Awake()
    {
        m_UsedSlots = new bool[m_SlotGOs.Length];
        m_JoinPanelGO.SetActive(false);
        m_RankingGO.SetActive(false);
    }

    private void Update()
    {
        int score = GetScore();
        if (score != m_Score)
        {
            m_Score = score;
            m_ScoreLabel.text = score.ToString();
        }
    }

    public void Setup(int i_PlayerID, int i_ColorScheme, bool i_IsHuman, TeamID i_TeamID, UIData i_ControllerData, UIData i_CPUControllerData)
    {
        m_PlayerID = i_PlayerID;
        m_TeamID = i_TeamID;

        bool isTeam = i_TeamID != TeamID.NONE;
        // The frame index is the team id cast to int on a team, and the color scheme otherwise: no
        // team with scheme 3 gives frame 3.
        m_FrameImage.sprite = HUDWindow.GetFrameSpriteAt(isTeam ? (int)i_TeamID : i_ColorScheme);
        m_ScoreLabel.color = isTeam ? AT.ColorScheme.GetTeamColor(i_TeamID) : AT.ColorScheme.GetColor(i_ColorScheme);

        for (int i = 0; i < m_SlotGOs.Length; i++)
        {
            m_SlotGOs[i].SetActive(m_UsedSlots[i]);
        }

        // Setup always hides the ranking; it shows again only after SetPanelRanking gets 0 or
        // more.
        SetPanelRanking(-1);
    }

    public void SetIconAt(int i_Index, Sprite i_Icon, int i_PlayerID, int i_ColorScheme)
    {
        // Slot and ring arrays are bounds-checked separately below, since they may be shorter than
        // the icon array.
        if (i_Index >= m_IconImages.Length)
            return;

        if (i_Index < m_SlotGOs.Length)
        {
            m_UsedSlots[i_Index] = true;
            m_SlotGOs[i_Index].SetActive(true);
        }

        m_IconImages[i_Index].sprite = i_Icon;
        if (i_Index < m_RingImages.Length)
            m_RingImages[i_Index].sprite = HUDWindow.GetRingSpriteAt(i_ColorScheme);
    }

    public void SetControllerAt(bool i_IsHuman, int i_Index, Sprite i_ControllerSprite, int i_PlayerID, int i_ColorScheme)
    {
        if (i_Index < m_ControllerImages.Length)
            m_ControllerImages[i_Index].sprite = i_ControllerSprite;

        if (i_Index < m_ControllerLabels.Length)
        {
            // Humans get a one-based player letter, so PlayerID 0 is formatted as "1"; CPUs get
            // the CPU label.
            if (i_IsHuman)
                LocalizationManager.Localize(m_ControllerLabels[i_Index], LocID.UI_PlayerLetter, (i_PlayerID + 1).ToString());
            else
                LocalizationManager.Localize(m_ControllerLabels[i_Index], LocID.UI_CPU);

            m_ControllerLabels[i_Index].color = AT.ColorScheme.GetColor(i_ColorScheme);
        }
    }

    public void SetPanelRanking(int i_Ranking)
    {
        // Any negative ranking hides the badge, and 0 or more shows the rank text for that value.
        m_RankingGO.SetActive(i_Ranking >= 0);
        if (i_Ranking >= 0)
            LocalizationManager.Localize(m_RankingLabel, ProjectUtils.GetRankLocID(i_Ranking));
    }

    public void AddJoinPanel(bool i_IsPressing, float i_NormTime, int i_PlayerID, int i_ColorScheme)
    {
        // The text switches from joining to joined once the normalized time reaches 1.
        UpdateJoinPanel(i_IsPressing, i_NormTime, i_ColorScheme, i_NormTime >= 1f ? LocID.UI_Joined : LocID.UI_Joining);
    }

    public void AddLeavePanel(bool i_IsPressing, float i_NormTime, int i_PlayerID, int i_ColorScheme)
    {
        UpdateJoinPanel(i_IsPressing, i_NormTime, i_ColorScheme, i_NormTime >= 1f ? LocID.UI_Left : LocID.UI_Leaving);
    }

    private void UpdateJoinPanel(bool i_IsPressing, float i_NormTime, int i_ColorScheme, LocID i_LocID)
    {
        // When the button is not pressed, the panel is hidden and the label and fill keep their
        // last values.
        m_JoinPanelGO.SetActive(i_IsPressing);
        if (!i_IsPressing)
            return;

        LocalizationManager.Localize(m_JoinLabel, i_LocID);
        m_JoinLabel.color = AT.ColorScheme.GetColor(i_ColorScheme);
        // The fill width is clamped, so 1.4 draws as full and -0.2 as empty.
        m_JoinFillTR.localScale = new Vector3(Mathf.Clamp01(i_NormTime), 1f, 1f);
    }

    private int GetScore()
    {
        // Team panels show the team total. Solo panels search ScoreManager's entries for this
        // player id and show 0 when the manager is absent or has no entry.
        if (m_TeamID != TeamID.NONE)
            return TeamScoreManager.Instance.GetTeamScore(m_TeamID);

        if (!ScoreManager.Exists())
            return 0;

        foreach (var info in ScoreManager.Instance.AllScoreInfos)
        {
            if (info.m_PlayerID == m_PlayerID)
                return info.m_Score;
        }

        return 0;
    }
}
