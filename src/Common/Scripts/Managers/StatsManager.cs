using System.Collections.Generic;
using System.Linq;
using JALVIBEX.Attributes;
using UnityEngine;

public class StatsManager : SceneSingleton<StatsManager>
{
    public enum DisplayType
    {
        Int,
        Float,
        Time
    }

    public enum StatsType
    {
        Kill,
        Death,
        TimeAlive,
        Goal,
        Assist,
        Save,
        MultiKill,
        Stat1,
        Stat2,
        Stat3,
        Big_Orb,
        Small_Orb
    }

    [System.Serializable]
    public class StatsExtraData
    {
        public StatsType m_Type;
        public DisplayType m_DisplayType;
        [JALVIBEX.Attributes.Enum(typeof(LocID), true)]
        public string m_DisplayName;
        public bool m_Inverse;
        public float m_MVPValue = 1f;
    }

    [System.Serializable]
    public class StatsInfo
    {
        public int m_PlayerID;
        public TeamID m_TeamID;
        public float m_MVPValue = 0;
        public bool m_OneStatUp = false;
        [System.Serializable]
        public class StatsDictionary : SerializableDictionary<StatsType, object> { }

        public StatsDictionary m_Stats = new StatsDictionary();

        public StatsInfo(int i_PlayerID, TeamID i_TeamID, List<StatsType> i_StatsType)
        {
            m_PlayerID = i_PlayerID;
            m_TeamID = i_TeamID;

            foreach(StatsType statsType in i_StatsType)
            {
                if(!m_Stats.ContainsKey(statsType))
                {
                    DisplayType displayType = SceneSingleton<StatsManager>.Instance.GetDisplayType(statsType);
                    switch(displayType)
                    {
                        case DisplayType.Float:
                        case DisplayType.Time:
                            m_Stats.Add(statsType, 0f);
                            break;
                        default:
                            m_Stats.Add(statsType, 0);
                            break;
                    }
                }
            }
        }

        public KeyValuePair<StatsType, object> GetStatAt(int i_Index)
        {
            int i = 0;
            foreach(KeyValuePair<StatsType, object> kvp in m_Stats)
            {
                if(i_Index == i)
                {
                    return kvp;
                }

                ++i;
            }

            return new KeyValuePair<StatsType, object>();
        }

        public void AddToStat(StatsType i_Type, object i_Value)
        {
            if(m_Stats.ContainsKey(i_Type))
            {
                if(i_Value.GetType() == typeof(int))
                {
                    int intValue = (int)m_Stats[i_Type];
                    intValue += (int)i_Value;
                    m_Stats[i_Type] = intValue;
                }
                else if(i_Value.GetType() == typeof(float))
                {
                    float floatValue = (float)m_Stats[i_Type];
                    floatValue += (float)i_Value;
                    m_Stats[i_Type] = floatValue;
                }
#if DEBUG
                else
                {
                    Debug.LogError("i_Value Type " + i_Value.GetType() + " not handled in AddToStat");
                }
#endif
            }
            else
            {
                m_Stats.Add(i_Type, i_Value); 
#if DEBUG
                Debug.LogError("On Add Stat not Existing:" + i_Type + " will be added");
#endif
            }
        }

        public void ProcessMVPValue()
        {
            m_MVPValue = 0f;
            foreach(KeyValuePair<StatsType, object> kvp in m_Stats)
            {
                DisplayType displayType = SceneSingleton<StatsManager>.Instance.GetDisplayType(kvp.Key);
                bool isInverse = SceneSingleton<StatsManager>.Instance.IsInverse(kvp.Key);
                float mvpValue = SceneSingleton<StatsManager>.Instance.GetMVPMultiplier(kvp.Key);

                switch(displayType)
                {
                    case DisplayType.Float:
                    case DisplayType.Time:
                        float floatValue = isInverse ? -((float)kvp.Value) : (float)kvp.Value;;
                        m_MVPValue +=  floatValue * mvpValue ;
                        if(!isInverse && floatValue > 0f)
                        {
                            m_OneStatUp = true;
                        }
                        break;
                    default:
                        int intValue = isInverse ? -((int)kvp.Value) : (int)kvp.Value; ;
                        m_MVPValue += intValue * mvpValue;
                        if (!isInverse && intValue > 0)
                        {
                            m_OneStatUp = true;
                        }
                        break;
                }

            }
        }
    }
    [SerializeField] private List<StatsType> m_NeededStats = new List<StatsType>();
    [SerializeField] private List<StatsExtraData> m_DisplayNames = new List<StatsExtraData>();

    private List<StatsInfo> m_Stats = new List<StatsInfo>();

    private int m_BlueTeamMVP = -1;
    private int m_RedTeamMVP = -1;


    public int GetMVP(TeamID i_TeamID, bool i_CheckIfWin = false)
    {
        if (PlayerManager.TotalPlayers <= 2 || !Singleton<GameModeManager>.Instance.IsTeamMode)
        {
            return -1;//No MVP in 2 players
        }

        int MVP = (i_TeamID == TeamID.Blue ? m_BlueTeamMVP : m_RedTeamMVP);

        if (MVP == -1)
        {
            for (int i = 0; i < m_Stats.Count; i++)
            {
                if(m_Stats[i].m_TeamID == i_TeamID)
                {
                    if(m_Stats[i].m_OneStatUp || Mathf.Abs(m_Stats[i].m_MVPValue) > 0)//Bug fix to ignore all 0  
                    {
                        MVP = m_Stats[i].m_PlayerID;
                        if(i_TeamID == TeamID.Blue)
                        {
                            if(!i_CheckIfWin || (i_CheckIfWin && (!TeamScoreManager.Instance.IsDraw() && TeamScoreManager.Instance.WinningTeam == TeamID.Blue)))
                            {
                                m_BlueTeamMVP = MVP;
                            }
                            else
                            {
                                MVP = -1;
                            }
                        }
                        else
                        {
                            if (!i_CheckIfWin || (i_CheckIfWin && (!TeamScoreManager.Instance.IsDraw() && TeamScoreManager.Instance.WinningTeam == TeamID.Red)))
                            {
                                m_RedTeamMVP = MVP;
                            }
                            else
                            {
                                MVP = -1;
                            }
                        }
                    }
                    break;
                }
            }
        }


        return MVP;
    }


    protected virtual void Start()
    {
        if (Singleton<PlayerManager>.Exists())
        {
            Singleton<PlayerManager>.Instance.RegisterOnPlayersCreated(OnPlayersCreated);
        }

        if (Singleton<GameManager>.Exists())
        {
            Singleton<GameManager>.Instance.RegisterOnGameOver(OnGameOver);
        }
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();

        if(Singleton<PlayerManager>.Exists())
        {
            Singleton<PlayerManager>.Instance.UnregisterOnPlayersCreated(OnPlayersCreated);
        }

        if(Singleton<GameManager>.Exists())
        {
            Singleton<GameManager>.Instance.UnregisterOnGameOver(OnGameOver);
        }
    }

    public void AddPlayer(int i_PlayerID, TeamID i_TeamID)
    {
        m_Stats.Add(new StatsInfo(i_PlayerID, i_TeamID, m_NeededStats));
    }

    private void OnPlayersCreated()
    {
        //Create Stats For each Players
        List<InGamePlayerInfo> inGamePlayers = PlayerManager.InGamePlayers;
        for (int i = 0; i < inGamePlayers.Count; i++)
        {
            AddPlayer(inGamePlayers[i].PlayerID, inGamePlayers[i].TeamID);
        }
    }

    public string GetDisplayName(StatsType i_Type)
    {
        foreach(StatsExtraData data in m_DisplayNames)
        {
            if(data.m_Type == i_Type)
            {
                return data.m_DisplayName;
            }
        }

        return i_Type.ToString();
    }

    public bool IsInverse(StatsType i_Type)
    {
        foreach (StatsExtraData data in m_DisplayNames)
        {
            if (data.m_Type == i_Type)
            {
                return data.m_Inverse;
            }
        }

        return false;
    }

    public float GetMVPMultiplier(StatsType i_Type)
    {
        foreach (StatsExtraData data in m_DisplayNames)
        {
            if (data.m_Type == i_Type)
            {
                return data.m_MVPValue;
            }
        }

        return 1f;
    }

    public DisplayType GetDisplayType(StatsType i_Type)
    {
        foreach (StatsExtraData data in m_DisplayNames)
        {
            if (data.m_Type == i_Type)
            {
                return data.m_DisplayType;
            }
        }

        return DisplayType.Int;
    }

    public StatsInfo GetStatsInfosByIndex(int i_PlayerID)
    {
        foreach(StatsInfo info in m_Stats)
        {
            if(info.m_PlayerID == i_PlayerID)
            {
                return info;
            }
        }

        return null;
    }

    public List<StatsInfo> GetStatsInfosByTeam(TeamID i_TeamID)
    {
        List<StatsInfo> statInfos = new List<StatsInfo>();

        for(int i = 0; i < m_Stats.Count; i++)
        {
            if(m_Stats[i].m_TeamID == i_TeamID)
            {
                statInfos.Add(m_Stats[i]);
            }
        }

        return statInfos;
    }

    public List<int> GetPlayersBestAtStat(int i_StatIndex, bool i_Inverse = false)
    {
        List<int> playerIDs = new List<int>();

        KeyValuePair<StatsType, object> statInfo = m_Stats[0].GetStatAt(i_StatIndex);
        DisplayType dispayType = GetDisplayType(statInfo.Key);
        bool isInverse = IsInverse(statInfo.Key);

        object bestScore = null;

        switch (dispayType)
        {
            case DisplayType.Float:
            case DisplayType.Time:
                bestScore = (isInverse) ? float.PositiveInfinity : float.NegativeInfinity;
                break;
            default:
                bestScore = (isInverse) ? 1000000 : -1000000;
                break;
        }

        for (int i = 0; i < m_Stats.Count; i++)
        {
            switch (dispayType)
            {
                case DisplayType.Float:
                case DisplayType.Time:
                 
                    float floatValue = (float)m_Stats[i].m_Stats[statInfo.Key];
                    floatValue = Mathf.Round(floatValue * 100f) / 100f;

                    if (isInverse)
                    {
                        if(floatValue < (float)bestScore)
                        {
                            bestScore = floatValue;
                        }
                    }
                    else if(floatValue >= 1f && floatValue > (float)bestScore)
                    {
                        bestScore = floatValue;
                    }
                    break;
                default:

                    int intValue = (int)m_Stats[i].m_Stats[statInfo.Key];

                    if (isInverse)
                    {
                        if (intValue < (int)bestScore)
                        {
                            bestScore = intValue;
                        }
                    }
                    else if(intValue >= 1 && intValue > (int)bestScore)
                    {
                        bestScore = intValue;
                    }
                    break;
            }
        }

        for (int i = 0; i < m_Stats.Count; i++)
        {
            switch (dispayType)
            {
                case DisplayType.Float:
                case DisplayType.Time:

                    float floatValue = (float)m_Stats[i].m_Stats[statInfo.Key];
                    floatValue = Mathf.Round(floatValue * 100f) / 100f;

                    if (((float)bestScore) == floatValue)
                    {
                        playerIDs.Add(m_Stats[i].m_PlayerID);
                    }
                    break;
                default:

                    int intValue = (int)m_Stats[i].m_Stats[statInfo.Key];

                    if (((int)bestScore) == intValue)
                    {
                        playerIDs.Add(m_Stats[i].m_PlayerID);
                    }
                    break;
            }
        }

        return playerIDs;
    }

    public void AddToStat(int i_PlayerID, StatsType i_Type, object i_Value, bool i_ForceValue = false, bool i_IsMine = false)
    {
        if (!m_NeededStats.Contains(i_Type))
        {
            return;
        }
        else if(!i_ForceValue && Singleton<GameManager>.Exists() && !GameManager.IsInGameState)
        {
            return;
        }
        else if (OnlineManager.IsConnected)
        {
            if (OnlineManager.IsMaster || i_IsMine)
            {
                OnlineManager.RemoteAddStat(i_PlayerID, (int)i_Type, i_Value);
            }
        }
        else
        {
            AddStat(i_PlayerID, i_Type, i_Value);
        }
    }


    public void AddStat(int i_PlayerID, StatsType i_Type, object i_Value)
    {
        StatsInfo statInfo = GetStatsInfosByIndex(i_PlayerID);

        if (statInfo != null)
        {
            statInfo.AddToStat(i_Type, i_Value);
        }
#if DEBUG
        else
        {
            Debug.LogError("Can't find stat info for player " + i_PlayerID.ToString());
        }
#endif
    }

    private void OnGameOver()
    {
        if(OnlineManager.IsConnected)
        {
            if(OnlineManager.IsMaster)
            {
                OnlineManager.RemoteProcessMVP();
            }
        }
        else
        {
            ProcessMVP();
        }
    }


    public void ProcessMVP()
    {
        List<InGamePlayerInfo> inGamePlayers = PlayerManager.InGamePlayers;
        for (int i = 0; i < inGamePlayers.Count; i++)
        {
            GetStatsInfosByIndex(inGamePlayers[i].PlayerID).ProcessMVPValue();
        }

        m_Stats = m_Stats.OrderByDescending(info => info.m_MVPValue).ToList();
    }
}
