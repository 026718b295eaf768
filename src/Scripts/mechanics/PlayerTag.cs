/*
 * Reports who last touched this rigidbody. Direct contact with a player body, contact with an
 * interactable or environment object whose AddBlowForce has a known last player, or entering a
 * player force zone each set m_LastPlayerID and raise one of two callbacks for listeners.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[Group("Misc")]
public class PlayerTag : MonoBehaviour
{
    public System.Action<int, bool, bool> m_OnPlayerTagged;
    public System.Action<int> m_OnInteractableTagged;

    protected int m_LastPlayerID;

    /// <summary>
    /// Subclasses return false to ignore player bodies; such collisions then fall through to the
    /// interactable check and match nothing.
    /// </summary>
    protected virtual bool CheckPlayerCollision
    {
        get
        {
            return true;
        }
    }

    protected virtual void OnCollisionEnter(Collision i_Collision)
    {
        if (CheckPlayerCollision &&
            (i_Collision.collider.gameObject.layer == ProjectUtils.PLAYER_VALUE ||
             i_Collision.collider.gameObject.layer == ProjectUtils.PLAYER_BLUE_VALUE ||
             i_Collision.collider.gameObject.layer == ProjectUtils.PLAYER_RED_VALUE))
        {
            //Check the last player if we got hit
            JALVIBEX.Player player = i_Collision.collider.GetComponentInParent<JALVIBEX.Player>();
            if (player != null)
            {
                m_LastPlayerID = player.PlayerID;
                // The third argument is false here and true for force-zone triggers, so listeners
                // can tell the two apart.
                m_OnPlayerTagged?.Invoke(m_LastPlayerID, true, false);
            }
        }
        //No need to check for col else, OnTriggerEnter should take care of that
        else if (i_Collision.collider.gameObject.layer == ProjectUtils.INTERACTABLE_VALUE ||
                 i_Collision.collider.gameObject.layer == ProjectUtils.ENVIRONMENT_VALUE)
        {
            AddBlowForce forceZone = i_Collision.collider.GetComponentInParent<AddBlowForce>();
            // Objects whose last player is -1 are ignored, and the previous m_LastPlayerID is
            // kept.
            if (forceZone != null && forceZone.LastPlayerID != -1)
            {
                m_LastPlayerID = forceZone.LastPlayerID;
                m_OnInteractableTagged?.Invoke(m_LastPlayerID);
            }
        }
    }

    protected virtual void OnTriggerEnter(Collider i_Collider)
    {
        if (i_Collider.gameObject.layer == ProjectUtils.FORCE_ZONE_VALUE)
        {
            // The ForceZone must be on the trigger collider itself, not on a parent.
            ForceZone forceZone = i_Collider.GetComponent<ForceZone>();
            if (forceZone != null && forceZone.m_Data.m_IsPlayerZone && forceZone.m_Data.m_LastPlayerID != -1)
            {
                m_LastPlayerID = forceZone.m_Data.m_LastPlayerID;
                m_OnPlayerTagged?.Invoke(m_LastPlayerID, forceZone.m_Data.m_IsPlayerZone, true);
            }
        }
    }
}
