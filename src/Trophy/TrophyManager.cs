/*
 * Tracks which player holds the single trophy, with -1 meaning nobody. A pickup hides the trophy,
 * attaches it to the new holder's back, clears the previous holder's score item, rolls a new
 * thunder timer and notifies subscribers. A reset clears the holder and reports the trophy as
 * available again, as game start does.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrophyManager : SceneSingleton<TrophyManager>
{
    [SerializeField]
    float m_MinThunderSpawn = 5;
    [SerializeField]
    float m_MaxThunderSpawn = 15;
    [SerializeField]
    List<Transform> m_SpawnPoints;
    [SerializeField]
    Vector2 m_SpawnRandomOffset = Vector2.zero;
    [SerializeField] 
    int m_InitialSpawnPointsCount = 3;
    /// <summary>
    /// Holder's player ID, or -1 when the trophy is free; PlayerWithTrophy and IsTrophyAvailable
    /// both read this sentinel.
    /// </summary>
    int m_PlayerTrophy = -1;
    float m_ThunderSpawnTimer;
    System.Action<bool> m_OnTrophyAvailable;

    Trophy m_Trophy;

    public Trophy GetTrophy => m_Trophy;

    public JALVIBEX.Player PlayerWithTrophy => m_PlayerTrophy == -1 ? null : PlayerManager.GetPlayerByID(m_PlayerTrophy);
    public bool IsTrophyAvailable => m_PlayerTrophy == -1;
    public int TrophyTakenByIndex => m_PlayerTrophy;
    public List<Transform> SpawnPoints => m_SpawnPoints;

    public int InitialSpawnPointsCount => m_InitialSpawnPointsCount;

    void Start()
    {
        if (GameManager.Exists())
        {
            GameManager.Instance.RegisterOnGameStart(OnGameStart);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        // The Exists check keeps teardown from touching a GameManager that is already gone.
        if (GameManager.Exists())
        {
            GameManager.Instance.UnregisterOnGameStart(OnGameStart);
        }
    }

    public void OnTrophyPickedUp(Trophy i_Trophy, JALVIBEX.Player i_Player)
    {
        // A repeat pickup by the current holder returns early, leaving their item and the timer
        // untouched.
        if (m_PlayerTrophy == i_Player.PlayerID)
        {
            return;
        }
        
        i_Trophy.Enable(false);
        i_Player.GetComponent<PlayerTrophyScore>().SetItem(i_Trophy);
        i_Player.AttachToBack(i_Trophy);

        // Saved before overwriting so the old holder's item can be reset; when it was -1 nothing
        // is reset.
        int previousTrophyPlayer = m_PlayerTrophy;
        m_PlayerTrophy = i_Player.PlayerID;
        
        if (previousTrophyPlayer != -1)
        {
            PlayerManager.GetPlayerGameScoreByID(previousTrophyPlayer).ResetItem();
        }
        // Rolls a value between the minimum and maximum, 5 to 15 with the defaults.
        m_ThunderSpawnTimer = Random.Range(m_MinThunderSpawn, m_MaxThunderSpawn);


        m_OnTrophyAvailable?.Invoke(m_PlayerTrophy == -1);
    }

    public void OnTrophyReset(Trophy i_Trophy)
    {
        m_PlayerTrophy = -1;
        
        // With a null trophy only the holder is cleared, and subscribers are not notified.
        if (i_Trophy != null)
        {
            i_Trophy.ResetAll();
            m_OnTrophyAvailable?.Invoke(true);
        }
    }
    
    public void RegisterTrophy(Trophy i_Trophy)
    {
        m_Trophy = i_Trophy;
    }

    public void RegisterOnTrophyAvailable(System.Action<bool> i_OnTrophyAvailable)
    {
        // Handlers are combined with +=, so registering one twice makes it run twice.
        m_OnTrophyAvailable += i_OnTrophyAvailable;
    }

    void OnGameStart()
    {
        m_OnTrophyAvailable?.Invoke(true);
    }
    
}
