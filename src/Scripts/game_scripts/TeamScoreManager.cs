using System.Collections.Generic;

//The points of the blue and red teams
public class TeamScoreManager : ScoreManager
{
    private readonly int[] m_TeamScores = new int[2];

    public static new TeamScoreManager Instance => SceneSingleton<ScoreManager>.Instance as TeamScoreManager;

    //Blue stands as the winner of a draw, so that both sides still have a team to show
    public TeamID WinningTeam => m_TeamScores[(int)TeamID.Red] > m_TeamScores[(int)TeamID.Blue] ? TeamID.Red : TeamID.Blue;

    public List<JALVIBEX.Player> WinningPlayers => GetTeamPlayers(WinningTeam);

    public List<JALVIBEX.Player> LosingPlayers => GetTeamPlayers(WinningTeam == TeamID.Blue ? TeamID.Red : TeamID.Blue);

    public bool IsDraw()
    {
        return m_TeamScores[(int)TeamID.Blue] == m_TeamScores[(int)TeamID.Red];
    }

    public List<TeamID> GetTeamIDs()
    {
        return new List<TeamID> { TeamID.Blue, TeamID.Red };
    }

    public int GetTeamScore(TeamID i_TeamID)
    {
        return m_TeamScores[(int)i_TeamID];
    }

    //Gives the points where the match is simulated: here offline, through the room online
    public void AddTeamScore(TeamID i_TeamID, int i_Score)
    {
        if (Singleton<GameManager>.Exists() && !GameManager.IsInGameState)
        {
            return;
        }

        if (OnlineManager.IsConnected)
        {
            if (OnlineManager.IsMaster)
            {
                OnlineManager.RemoteAddScore((int)i_TeamID, i_Score, false);
            }
        }
        else
        {
            AddScore(i_TeamID, i_Score);
        }
    }

    public void AddScore(TeamID i_TeamID, int i_Score)
    {
        m_TeamScores[(int)i_TeamID] += i_Score;

        CheckTargetReached(m_TeamScores[(int)i_TeamID]);
    }

    private static List<JALVIBEX.Player> GetTeamPlayers(TeamID i_TeamID)
    {
        if (!TeamLevelManager.Exists())
        {
            return new List<JALVIBEX.Player>();
        }

        return new List<JALVIBEX.Player>(TeamLevelManager.Instance.GetPlayersByTeam(i_TeamID));
    }
}
