/*
 * Carries one lobby slot's setup (human or CPU, IDs, team, spawn data and online owner) as public
 * fields that team assignment and spawning code read and write directly.
 */
using UnityEngine;

public class MenuPlayerInfo
{
    public bool m_IsHuman = false;
    public int m_PlayerID = 0;
    public int m_ControllerID = 0;
    public TeamID m_TeamID = TeamID.NONE;
    public SpawnData m_SpawnData;
    public int m_OnlineID = -1;
    /// <summary>
    /// Offline, every slot counts as local. Online, only a slot whose owner ID equals the local
    /// online ID does, so the default -1 never matches a real ID.
    /// </summary>
    public bool IsMine => !OnlineManager.IsConnected || m_OnlineID == OnlineManager.OnlineID;

    public MenuPlayerInfo() { }

    public MenuPlayerInfo(int i_PlayerID, int i_ControllerID, SpawnData i_SpawnData, bool i_IsHuman = true, TeamID i_TeamID = TeamID.NONE, int i_OnlineID = -1)
    {
        m_IsHuman = i_IsHuman;
        m_PlayerID = i_PlayerID;
        m_ControllerID = i_ControllerID;
        m_TeamID = i_TeamID;
        m_SpawnData = i_SpawnData;
        m_OnlineID = i_OnlineID;
    }

    public int PlayerID => m_PlayerID;
    public int ControllerID => m_ControllerID;
    public int ColorScheme => m_SpawnData.m_ColorScheme;
    public TeamID TeamID => m_TeamID;
}
