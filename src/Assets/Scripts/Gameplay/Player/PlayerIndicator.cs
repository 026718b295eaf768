/*
 * Places a label above a player that copies the camera's rotation each LateUpdate. The label shows
 * the localized player number for a human or the CPU text otherwise, in the colour of the player's
 * scheme. The ranking is a pooled object for the player's current place from ScoreManager,
 * parented under m_RankingRoot. ActivateRanking first despawns any previous one, so at most one is
 * held. m_ShowRanking remembers whether the ranking should show, so one spawned while hidden
 * starts inactive.
 */
using TMPro;
using UnityEngine;

//The label over a player's head: its number (or CPU) in its colour, and its place in the ranking
public class PlayerIndicator : MonoBehaviour
{
    private readonly int TAUNT_HASH = Animator.StringToHash("Taunt");

    [SerializeField] private TextMeshPro m_Label = null;
    [SerializeField] private Animator m_Animator = null;
    [SerializeField] private Transform m_RankingRoot = null;

    /// <summary>
    /// Stays -1 until Setup gives the real ID.
    /// </summary>
    private int m_PlayerID = -1;
    private int m_ColorScheme;
    private bool m_IsHuman;
    private bool m_ShowRanking = true;
    private Transform m_Camera;
    private GameObject m_RankingGO;

    public void Setup(Transform i_Camera, int i_PlayerID, int i_ColorScheme, bool i_IsHuman)
    {
        m_Camera = i_Camera;
        m_PlayerID = i_PlayerID;
        m_ColorScheme = i_ColorScheme;

        // Setup never plays the taunt.
        SetAsHuman(i_IsHuman, false);
    }

    public void SetAsHuman(bool i_IsHuman, bool i_PlayTaunt)
    {
        m_IsHuman = i_IsHuman;

        if (m_Label != null)
        {
            if (m_IsHuman)
            {
                // IDs count from zero but the label counts from one, so ID 0 shows 1.
                LocalizationManager.Localize(m_Label, LocID.UI_PlayerLetter, (m_PlayerID + 1).ToString());
            }
            else
            {
                LocalizationManager.Localize(m_Label, LocID.UI_CPU);
            }

            // The colour is set for both humans and CPU players.
            m_Label.color = AT.ColorScheme.GetColor(m_ColorScheme);
        }

        if (i_PlayTaunt)
        {
            PlayTaunt();
        }
    }

    public void PlayTaunt()
    {
        if (m_Animator != null)
        {
            m_Animator.SetTrigger(TAUNT_HASH);
        }
    }

    //Shows (or takes away) the player's current place from the score ranking
    public void ActivateRanking(bool i_Activate)
    {
        // Despawning first means repeated calls never hold two ranking objects.
        DespawnRanking();

        // Without a score manager or pool, the call only takes the ranking away.
        if (!i_Activate || !SceneSingleton<ScoreManager>.Exists() || !JALVIBEX.PoolManager.Exists())
        {
            return;
        }

        int ranking = SceneSingleton<ScoreManager>.Instance.GetRankingByPlayerID(m_PlayerID);
        // A negative ranking means the player has no place, so nothing is spawned.
        if (ranking < 0)
        {
            return;
        }

        Transform rankingTR = Singleton<JALVIBEX.PoolManager>.Instance.Spawn(ProjectUtils.GetRankPoolName(ranking));
        if (rankingTR == null)
        {
            return;
        }

        m_RankingGO = rankingTR.gameObject;
        // Falls back to this transform. The false flag keeps the spawned object's local values
        // instead of its world position.
        rankingTR.SetParent(m_RankingRoot != null ? m_RankingRoot : transform, false);
        rankingTR.localPosition = Vector3.zero;
        // Spawned inactive after SetRankingGO(false).
        m_RankingGO.SetActive(m_ShowRanking);
    }

    public void SetRankingGO(bool i_Show)
    {
        m_ShowRanking = i_Show;

        if (i_Show)
        {
            // Showing spawns the ranking again, so it reflects the current place.
            ActivateRanking(true);
        }
        else if (m_RankingGO != null)
        {
            // Hiding keeps the object and only deactivates it.
            m_RankingGO.SetActive(false);
        }
    }

    public void DespawnRanking()
    {
        if (m_RankingGO != null)
        {
            if (JALVIBEX.PoolManager.Exists())
            {
                Singleton<JALVIBEX.PoolManager>.Instance.Despawn(m_RankingGO);
            }

            // Cleared even when the pool is gone.
            m_RankingGO = null;
        }
    }

    private void LateUpdate()
    {
        if (m_Camera != null)
        {
            transform.rotation = m_Camera.rotation;
        }
    }
}
