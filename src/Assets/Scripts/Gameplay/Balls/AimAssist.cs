/*
 * Listens to its object's AddBlowForce blow updates. When a player blows it from the player zone,
 * it picks the opponent nearest to the aimed direction and reports a new force through
 * m_OnDirectionChanged. The new force keeps the original magnitude but points flat from this
 * object to that opponent, and the listener applies it. OverrideMaxDistance widens the search
 * range from then on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//When a player blows this object, bends its direction onto the opponent that stands closest to where it was aimed
public class AimAssist : MonoBehaviour
{
    [SerializeField] private float m_MaxAngle = 25f;
    [SerializeField] private float m_MaxDistance = 12f;
    [SerializeField] private float m_OverriddenMaxDistance = 40f;

    public Action<Vector3> m_OnDirectionChanged;

    private void Awake()
    {
        GetComponent<AddBlowForce>().RegisterOnBlowUpdate(OnBlowUpdate);
    }

    public void OverrideMaxDistance()
    {
        m_MaxDistance = m_OverriddenMaxDistance;
    }

    private void OnBlowUpdate(int i_PlayerID, Vector3 i_Force, bool i_IsAspireZone, bool i_IsPlayerZone)
    {
        // Aspiring, blows not from the player zone, and blows with player ID -1 are left
        // untouched.
        if (i_IsAspireZone || !i_IsPlayerZone || i_PlayerID == -1)
        {
            return;
        }

        Vector3 aim = i_Force;
        aim.y = 0f;
        // A purely vertical force has no horizontal aim to bend.
        if (aim.sqrMagnitude <= 0f)
        {
            return;
        }

        JALVIBEX.Player target = GetTarget(i_PlayerID, aim.normalized);
        if (target != null && m_OnDirectionChanged != null)
        {
            Vector3 direction = target.transform.position - transform.position;
            direction.y = 0f;
            // Only the direction changes. For example, a force of magnitude 10 aimed 20° off
            // becomes magnitude 10 straight at the target, with no vertical part.
            m_OnDirectionChanged(direction.normalized * i_Force.magnitude);
        }
    }

    private JALVIBEX.Player GetTarget(int i_PlayerID, Vector3 i_Aim)
    {
        TeamID team = TeamLevelManager.Exists() ? TeamLevelManager.Instance.GetTeamID(i_PlayerID) : TeamID.NONE;

        JALVIBEX.Player best = null;
        // Starting at m_MaxAngle makes the limit and the running best a single value. Because the
        // test is <=, a later player at an equal angle replaces an earlier one.
        float bestAngle = m_MaxAngle;

        List<InGamePlayerInfo> players = PlayerManager.InGamePlayers;
        for (int i = 0; i < players.Count; i++)
        {
            JALVIBEX.Player player = players[i].m_Player;
            if (player == null || player.PlayerID == i_PlayerID || !player.IsAlive)
            {
                continue;
            }

            // Teammates are skipped only when the team manager exists and the blower has a team.
            if (team != TeamID.NONE && TeamLevelManager.Instance.GetTeamID(player.PlayerID) == team)
            {
                continue;
            }

            Vector3 toPlayer = player.transform.position - transform.position;
            toPlayer.y = 0f;
            if (toPlayer.magnitude > m_MaxDistance)
            {
                continue;
            }

            float angle = Vector3.Angle(i_Aim, toPlayer);
            if (angle <= bestAngle)
            {
                bestAngle = angle;
                best = player;
            }
        }

        return best;
    }
}
