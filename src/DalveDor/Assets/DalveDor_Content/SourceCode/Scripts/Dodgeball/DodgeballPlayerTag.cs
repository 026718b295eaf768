/*
 * Tags a dodgeball with the player who last used a force zone it enters. It replaces the base
 * class's trigger handling and turns off its player collision check.
 */
using UnityEngine;
 
public class DodgeballPlayerTag : PlayerTag
{
    private Dodgeball m_Dodgeball;

    protected override bool CheckPlayerCollision
    {
        get { return false; }
    }

    private void Awake()
    {
        m_Dodgeball = GetComponent<Dodgeball>();
    }

    protected override void OnTriggerEnter(Collider i_Collider)
    {
        if (i_Collider.gameObject.layer == ProjectUtils.FORCE_ZONE_VALUE)
        {
            ForceZone hitForceZone = i_Collider.GetComponent<ForceZone>();
            if (hitForceZone != null)
            {
                int playerId = hitForceZone.m_Data.m_LastPlayerID;
                // A value of -1 means the zone has no last player. Otherwise the tag is recorded,
                // and m_OnPlayerTagged fires, only if the dodgeball reports itself available to
                // that player's team.
                if (hitForceZone != null && playerId != -1)
                {
                    JALVIBEX.Player player = PlayerManager.GetPlayerByID(playerId);
                    if (m_Dodgeball.IsAvailable(player.TeamID))
                    {
                        m_LastPlayerID = playerId;
                        m_OnPlayerTagged?.Invoke(m_LastPlayerID, hitForceZone.m_Data.m_IsPlayerZone, true);
                    }
                }
            }
        }
    }
}
