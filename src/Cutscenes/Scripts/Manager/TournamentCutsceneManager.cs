/*
 * Stages the end-of-tournament cutscene. Setup, called from Start, reads the participant list,
 * picks a camera animator state from the participant count, spawns one character per participant
 * under a placement root, and records the winners. Update then runs two independent countdowns
 * started by Setup. When the first countdown expires, the recorded winners play their win
 * animation; when the second expires, the overlay closes and the result window opens and is set
 * up. Setup needs at least two participants and enough roots for every index.
 */
using System.Collections.Generic;
using UnityEngine;

public class TournamentCutsceneManager : SceneSingleton<TournamentCutsceneManager>
{
    [Header("Timings")]
    [SerializeField] [Tooltip("Time before the winning character(s) play their anim")] private float m_WinAnimTime = 8.0f;
    [SerializeField] [Tooltip("Time before the TournamentResultWindow appears. Should be synced with the animation's time")] private float m_ResultWindowTime = 15f;

    [Header("References")]
    [SerializeField] private Animator m_CameraAnimator = null;
    [SerializeField] private Transform[] m_CharacterRoots = null;
    [SerializeField] private Transform[] m_CharacterRootsDraw = null;
    /// <summary>
    /// Filled by Instantiate3DCharacter with the first participant, plus the second on a draw.
    /// </summary>
    private List<UITournamentCSCharacter> m_WinningCharacters = new List<UITournamentCSCharacter>(); 

    /// <summary>
    /// A value of zero or below means the countdown is idle, so each timer fires once per Setup.
    /// </summary>
    private float m_WinTimer = 0.0f;
    private float m_ResultTimer = 0.0f;

    private const float PLAYER_ROTATION_Y = 0.0f;
    private const float PLAYER_SCALE = 1.0f;
    private const string STATE_TOURNAMENT_PREFIX = "TournamentWinCS_Camera_";

    void Start()
    {
        Setup();
    }

    void Update()
    {
        if (m_WinTimer > 0)
        {
            m_WinTimer -= Time.deltaTime;
            if (m_WinTimer <= 0)
            {
                for (int i = 0; i < m_WinningCharacters.Count; ++i)
                {
                    m_WinningCharacters[i].CallWinAnimation(); 
                }
            }
        }

        if (m_ResultTimer > 0)
        {
            m_ResultTimer -= Time.deltaTime;
            if (m_ResultTimer <= 0)
            {
                Singleton<WindowManager>.Instance.CloseWindow(WindowID.TournamentWinnerCSOverlay, true);
                Singleton<WindowManager>.Instance.AddWindow(WindowID.TournamentResultWindow, -1, true);
                (Singleton<WindowManager>.Instance.GetWindow(WindowID.TournamentResultWindow) as TournamentResultWindow).Setup(Singleton<GameManager>.Exists() ? GameManager.MainControllerID : 0);
            }
        }
    }

    public void Setup()
    {
        m_WinTimer = m_WinAnimTime;
        m_ResultTimer = m_ResultWindowTime;

        TournamentManager.ParticipantInfo[] participatnts = TournamentManager.SortedParticipantInfos;
        // Only the first two entries are compared, so a tie further down the list is not treated
        // as a draw.
        bool isDraw = participatnts[0].m_TotalPoints == participatnts[1].m_TotalPoints;

        // For example, four participants select the state "TournamentWinCS_Camera_4", and the zero
        // duration switches to it without blending.
        m_CameraAnimator.CrossFade(STATE_TOURNAMENT_PREFIX + participatnts.Length.ToString(), 0.0f, 0, 0.0f);

        for (int i = 0; i < participatnts.Length; ++i)
        {
            MenuPlayerInfo playerInfo = PlayerManager.GetMenuInfoByID(participatnts[i].m_PlayerID, true, true);
            bool forceLoad = false;
            // When connected online, a character whose player info is not the local player's gets
            // forceLoad set for its accessories.
            if (OnlineManager.IsConnected)
            {
                if (!playerInfo.IsMine)
                {
                    forceLoad = true;
                }
            }
            Instantiate3DCharacter(playerInfo.m_SpawnData, i, isDraw, forceLoad);
        }
        AchievementProcess.ProcessTournamentEnd(participatnts);
    }

    private void Instantiate3DCharacter(SpawnData i_SpawnData, int i_Index, bool i_IsDraw, bool i_ForceLoad = false)
    {
        GameObject cachedGameObject = Instantiate(i_SpawnData.m_CharacterData.Prefab);
        UITournamentCSCharacter data = cachedGameObject.AddComponent<UITournamentCSCharacter>();
        data.SetupAccessories(i_SpawnData, i_ForceLoad);
        data.SetSounds(i_SpawnData.m_CharacterData.m_WinResult);

        //Set in right root
        Transform root = i_IsDraw && i_Index <= 1 ? m_CharacterRootsDraw[i_Index] : m_CharacterRoots[i_Index];

        //Make sure character stay at right pos and rotation and scale
        cachedGameObject.transform.SetParent(root, false);
        cachedGameObject.transform.localPosition = Vector3.zero;
        cachedGameObject.transform.localRotation = Quaternion.Euler(Vector3.up * PLAYER_ROTATION_Y);
        cachedGameObject.transform.localScale = Vector3.one * PLAYER_SCALE;

        // Index 0 always counts as a winner, and index 1 only on a draw, so at most two characters
        // play the win animation.
        if (i_Index == 0 || (i_IsDraw && i_Index == 1))
        {
            m_WinningCharacters.Add(data);
        }
    }
}
