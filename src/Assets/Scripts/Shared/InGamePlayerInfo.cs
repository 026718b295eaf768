/*
 * Wraps a spawned Player together with a joining ID. The accessors return -1 or TeamID.NONE while
 * no player is set.
 */
using JALVIBEX;
using UnityEngine;

public class InGamePlayerInfo
{
    public Player m_Player = null;
    public int m_JoiningID = -1;

    public int PlayerID => m_Player != null ? m_Player.PlayerID : -1;
    public int ColorScheme => m_Player != null ? m_Player.ColorScheme : -1;
    public TeamID TeamID => m_Player != null ? m_Player.TeamID : TeamID.NONE;

    public InGamePlayerInfo(Player i_Player)
    {
        m_Player = i_Player;
    }
}
