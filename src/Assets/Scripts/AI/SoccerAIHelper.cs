using System.Collections.Generic;
using UnityEngine;

//Where each bot of a Soccer or Hockey team should stand when it is not the one on the ball
public class SoccerAIHelper : MonoBehaviour
{
    public const int GOALIE_ZONE = 0;

    private const int MIN_PLAYERS_FOR_GOALIE = 3;

    [SerializeField] private float m_SupportDistance = 3f;
    [SerializeField] private float m_SupportStep = 2f;
    [SerializeField] private float m_SupportSpread = 3f;

    private GenericBall m_Ball;

    public void SetBall(GenericBall i_Ball)
    {
        m_Ball = i_Ball;
    }

    //Zone GOALIE_ZONE guards the net (teams of three or more), the others follow the ball from behind, spread apart
    public Vector3 GetZonePosition(int i_PlayerID, out int i_ZoneID)
    {
        SoccerLevelManager level = SoccerLevelManager.Instance;
        TeamID teamID = level.GetTeamID(i_PlayerID);
        List<JALVIBEX.Player> team = level.GetPlayersByTeam(teamID);

        int index = Mathf.Max(0, level.GetPlayerIDInTeam(i_PlayerID, teamID));
        bool hasGoalie = team.Count >= MIN_PLAYERS_FOR_GOALIE;

        if (hasGoalie && index == 0)
        {
            i_ZoneID = GOALIE_ZONE;
            return level.GetGoaliePosition(teamID, out bool isBallInZone);
        }

        int supportIndex = hasGoalie ? index - 1 : index;
        i_ZoneID = supportIndex + 1;

        Vector3 ballPosition = m_Ball != null ? m_Ball.transform.position : level.FieldCenterPosition;
        Vector3 toOwnNet = level.GetGuardingNetLinePosition(teamID) - ballPosition;
        toOwnNet.y = 0f;
        toOwnNet.Normalize();

        Vector3 side = Vector3.Cross(Vector3.up, toOwnNet);
        float sideSign = supportIndex % 2 == 0 ? 1f : -1f;

        Vector3 position = ballPosition
                         + toOwnNet * (m_SupportDistance + m_SupportStep * supportIndex)
                         + side * (sideSign * m_SupportSpread * ((supportIndex / 2) + 1) * 0.5f);
        position.y = 0f;

        return position;
    }
}
