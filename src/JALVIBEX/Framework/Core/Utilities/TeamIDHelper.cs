/// <summary>
/// Team helpers: GetOpposite swaps Blue and Red and returns any other team unchanged. GetTeamLayer
/// gives each of those two teams its own player layer and any other team the shared player layer.
/// </summary>
public static class TeamIDHelper
{
    public static TeamID GetOpposite(this TeamID i_TeamID)
    {
        switch (i_TeamID)
        {
            case TeamID.Blue:
                return TeamID.Red;
            case TeamID.Red:
                return TeamID.Blue;
            default:
                return i_TeamID;
        }
    }

    // The physics layer of a team's players.
    public static int GetTeamLayer(TeamID i_TeamID)
    {
        switch (i_TeamID)
        {
            case TeamID.Blue:
                return ProjectUtils.PLAYER_BLUE_VALUE;
            case TeamID.Red:
                return ProjectUtils.PLAYER_RED_VALUE;
            default:
                return ProjectUtils.PLAYER_VALUE;
        }
    }
}
