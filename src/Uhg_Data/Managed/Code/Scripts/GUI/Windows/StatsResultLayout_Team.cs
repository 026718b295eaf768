/*
 * Fills one team's column on the results screen. It sets the team's name and color, takes its
 * score and win state from TeamScoreManager, and fills one StatsResultLayout per team entry found
 * in StatsManager. Player slots beyond the team's entries are hidden, and entries beyond the slots
 * are not shown.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StatsResultLayout_Team : MonoBehaviour
{
    [Header("Team")]
    [SerializeField] private TextMeshProUGUI m_TeamLabel = null;
    [SerializeField] private TextMeshProUGUI m_ScoreLabel = null;
    [SerializeField] private Image m_FrameImage = null;
    [SerializeField] private GameObject m_WinGO = null;

    [Header("Players")]
    [SerializeField] private StatsResultLayout[] m_PlayerLayouts = new StatsResultLayout[0];

    public void Setup(TeamID i_TeamID, List<List<int>> i_BestPlayersAtStat, UIData i_FrameData, UIData i_ControllerData, UIData i_RingData)
    {
        LocalizationManager.Localize(m_TeamLabel, i_TeamID == TeamID.Blue ? LocID.UI_BlueTeam : LocID.UI_RedTeam);
        m_TeamLabel.color = AT.ColorScheme.GetTeamColor(i_TeamID);
        m_ScoreLabel.text = TeamScoreManager.Instance.GetTeamScore(i_TeamID).ToString();
        // The frame sprite is picked by team index, not by color scheme.
        m_FrameImage.sprite = i_FrameData.GetSpriteAt((int)i_TeamID);
        // A draw shows no win marker on either side, although WinningTeam then reports Blue.
        m_WinGO.SetActive(!TeamScoreManager.Instance.IsDraw() && TeamScoreManager.Instance.WinningTeam == i_TeamID);

        List<StatsManager.StatsInfo> infos = StatsManager.Instance.GetStatsInfosByTeam(i_TeamID);
        for (int i = 0; i < m_PlayerLayouts.Length; i++)
        {
            bool isActive = i < infos.Count;
            m_PlayerLayouts[i].gameObject.SetActive(isActive);
            if (!isActive)
                continue;

            int playerID = infos[i].m_PlayerID;
            int colorScheme = PlayerManager.GetPlayerByID(playerID).ColorScheme;
            // A ranking of -1 hides each card's place, and a null frame keeps each card's own
            // frame sprite.
            m_PlayerLayouts[i].Setup(playerID, colorScheme, -1, i_BestPlayersAtStat, i_ControllerData, null, i_RingData);
        }
    }
}
