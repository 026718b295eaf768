/*
 * On each physics step, and only offline or on the master, turns the body's horizontal velocity
 * towards the nearest living player in range and inside a cone around its heading. The last player
 * who blew the body is ignored. The turn is limited to m_TurnSpeed degrees per second. Planar
 * speed and vertical velocity stay unchanged. Pause and Resume switch the steering off and on from
 * outside.
 */
using System.Collections.Generic;
using UnityEngine;

//Bends a rolling or flying object's course towards the closest player ahead of it (not the one who sent it)
public class HomingGuidance : MonoBehaviour
{
    [SerializeField] private float m_Range = 8f;
    [SerializeField] private float m_MaxAngle = 45f;
    [SerializeField] private float m_TurnSpeed = 90f;
    [SerializeField] private float m_MinSpeed = 2f;

    private bool m_IsPaused;
    private Rigidbody m_Rigidbody;
    private AddBlowForce m_BlowForce;

    private void Awake()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        m_BlowForce = GetComponent<AddBlowForce>();
    }

    public void Pause()
    {
        m_IsPaused = true;
    }

    public void Resume()
    {
        m_IsPaused = false;
    }

    private void FixedUpdate()
    {
        // A kinematic body is not moved by its velocity, so it is skipped.
        if (m_IsPaused || m_Rigidbody.isKinematic)
        {
            return;
        }

        if (OnlineManager.IsConnected && !OnlineManager.IsMaster)
        {
            return;
        }

        Vector3 velocity = m_Rigidbody.velocity;
        Vector3 planar = new Vector3(velocity.x, 0f, velocity.z);
        float speed = planar.magnitude;
        // Slow bodies are left alone, which also keeps LookRotation from receiving a zero vector.
        if (speed < m_MinSpeed)
        {
            return;
        }

        Transform target = GetTarget(planar);
        if (target == null)
        {
            return;
        }

        Vector3 toTarget = target.position - m_Rigidbody.position;
        toTarget.y = 0f;

        Quaternion current = Quaternion.LookRotation(planar);
        Quaternion wanted = Quaternion.LookRotation(toTarget);
        // RotateTowards caps the turn. At 90°/s and a 0.02 s fixed step the heading bends at most
        // 1.8° per step, however far off the target is.
        Vector3 newPlanar = Quaternion.RotateTowards(current, wanted, m_TurnSpeed * Time.fixedDeltaTime) * Vector3.forward * speed;

        m_Rigidbody.velocity = new Vector3(newPlanar.x, velocity.y, newPlanar.z);
    }

    private Transform GetTarget(Vector3 i_Heading)
    {
        // Without an AddBlowForce the ignored ID is -1, the same no-player value AimAssist checks
        // for.
        int ignoredID = m_BlowForce != null ? m_BlowForce.LastPlayerID : -1;

        Transform best = null;
        // Starting at m_Range makes the range the first limit. Each match then narrows it, so the
        // result is the nearest player.
        float bestDistance = m_Range;

        List<InGamePlayerInfo> players = PlayerManager.InGamePlayers;
        for (int i = 0; i < players.Count; i++)
        {
            JALVIBEX.Player player = players[i].m_Player;
            if (player == null || !player.IsAlive || player.PlayerID == ignoredID)
            {
                continue;
            }

            Vector3 toPlayer = player.transform.position - m_Rigidbody.position;
            toPlayer.y = 0f;

            float distance = toPlayer.magnitude;
            // A distance of zero is skipped, since its direction would be a zero vector for
            // LookRotation.
            if (distance > bestDistance || distance <= 0f || Vector3.Angle(i_Heading, toPlayer) > m_MaxAngle)
            {
                continue;
            }

            bestDistance = distance;
            best = player.transform;
        }

        return best;
    }
}
