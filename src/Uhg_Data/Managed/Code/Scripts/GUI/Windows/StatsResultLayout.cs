/*
 * Fills one player's card on the stats results screen: name, frame, ring and portrait by color
 * scheme, an MVP marker, a controller icon or CPU label, an optional place, and one row per stat
 * slot. Setup reads the player from PlayerManager and the stats from StatsManager by the same id,
 * and every branch dereferences the player, so it must exist. Rows are filled by index from the
 * player's stat list, and a row is hidden where that index has no value. GetStatText formats each
 * value by its stat's display type.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StatsResultLayout : MonoBehaviour
{
    [Header("Player")]
    [SerializeField] private TextMeshProUGUI m_NameLabel = null;
    [SerializeField] private Image m_FrameImage = null;
    [SerializeField] private Image m_PlayerImage = null;
    [SerializeField] private Image m_RingImage = null;
    [SerializeField] private GameObject m_MVPGO = null;

    [Header("Controller")]
    [SerializeField] private Image m_ControllerImage = null;
    [SerializeField] private TextMeshProUGUI m_ControllerLabel = null;

    [Header("Ranking")]
    [SerializeField] private GameObject m_RankingGO = null;
    [SerializeField] private TextMeshProUGUI m_RankingLabel = null;

    [Header("Stats (one per displayed stat)")]
    [SerializeField] private TextMeshProUGUI[] m_StatNameLabels = new TextMeshProUGUI[0];
    [SerializeField] private TextMeshProUGUI[] m_StatValueLabels = new TextMeshProUGUI[0];
    [SerializeField] private GameObject[] m_StatBestGOs = new GameObject[0];

    public void Setup(int i_PlayerID, int i_ColorScheme, int i_Ranking, List<List<int>> i_BestPlayersAtStat, UIData i_ControllerData, UIData i_FrameData, UIData i_RingData)
    {
        JALVIBEX.Player player = PlayerManager.GetPlayerByID(i_PlayerID);
        Color color = AT.ColorScheme.GetColor(i_ColorScheme);

        // Player
        if (OnlineManager.IsConnected && player.IsHuman)
            LocalizationManager.LocalizeCustom(m_NameLabel, OnlineManager.GetNameByID(i_PlayerID, -1, false));
        else
            LocalizationManager.Localize(m_NameLabel, player.CharacterData.DisplayedName);

        // Frame data is optional: StatsResultLayout_Team passes null, which leaves the card's own
        // frame sprite. Ring data, below, must not be null.
        if (i_FrameData != null)
            m_FrameImage.sprite = i_FrameData.GetSpriteAt(i_ColorScheme);
        m_RingImage.sprite = i_RingData.GetSpriteAt(i_ColorScheme);
        m_PlayerImage.sprite = player.GetComponent<CharacterVisuals>().UIIcon;
        m_MVPGO.SetActive(StatsManager.Instance.GetMVP(player.TeamID) == i_PlayerID);

        // Controller
        if (player.IsHuman)
        {
            m_ControllerImage.sprite = i_ControllerData.GetSpriteAt(i_ColorScheme);
            // Players are lettered from 1: id 0 passes "1" and id 3 passes "4".
            LocalizationManager.Localize(m_ControllerLabel, LocID.UI_PlayerLetter, (i_PlayerID + 1).ToString());
        }
        else
        {
            LocalizationManager.Localize(m_ControllerLabel, LocID.UI_CPU);
        }
        m_ControllerImage.enabled = player.IsHuman;
        m_ControllerLabel.color = color;

        // Ranking
        m_RankingGO.SetActive(i_Ranking >= 0);
        if (i_Ranking >= 0)
            LocalizationManager.Localize(m_RankingLabel, ProjectUtils.GetRankLocID(i_Ranking));

        // Stats
        StatsManager.StatsInfo info = StatsManager.Instance.GetStatsInfosByIndex(i_PlayerID);
        for (int i = 0; i < m_StatNameLabels.Length && i < m_StatValueLabels.Length; i++)
        {
            // A default KeyValuePair has a null Value, so a player without stats info gets every
            // row hidden.
            KeyValuePair<StatsManager.StatsType, object> stat = info != null ? info.GetStatAt(i) : new KeyValuePair<StatsManager.StatsType, object>();
            bool hasStat = stat.Value != null;

            m_StatNameLabels[i].gameObject.SetActive(hasStat);
            m_StatValueLabels[i].gameObject.SetActive(hasStat);
            if (i < m_StatBestGOs.Length)
                m_StatBestGOs[i].SetActive(hasStat && i < i_BestPlayersAtStat.Count && i_BestPlayersAtStat[i].Contains(i_PlayerID));

            if (!hasStat)
                continue;

            string displayName = StatsManager.Instance.GetDisplayName(stat.Key);
            // A display name equal to the enum name is shown as written; any other value is passed
            // as a localization id.
            if (displayName == stat.Key.ToString())
                LocalizationManager.LocalizeCustom(m_StatNameLabels[i], displayName);
            else
                LocalizationManager.Localize(m_StatNameLabels[i], displayName);

            LocalizationManager.LocalizeCustom(m_StatValueLabels[i], GetStatText(stat.Key, stat.Value));
        }
    }

    private static string GetStatText(StatsManager.StatsType i_Type, object i_Value)
    {
        switch (StatsManager.Instance.GetDisplayType(i_Type))
        {
            case StatsManager.DisplayType.Float:
                // The value must be a boxed float; any other boxed type throws
                // InvalidCastException on unboxing. Up to two decimals are kept and trailing zeros
                // dropped, so 3.5 gives "3.5" and 2.0 gives "2".
                return ((float)i_Value).ToString("0.##");
            case StatsManager.DisplayType.Time:
                float seconds = (float)i_Value;
                // Minutes and seconds, both truncated and never wrapped into hours: 125.7 gives
                // "2:05" and 3700 gives "61:40".
                return string.Format("{0}:{1:00}", (int)(seconds / 60f), (int)(seconds % 60f));
            default:
                return i_Value.ToString();
        }
    }
}
