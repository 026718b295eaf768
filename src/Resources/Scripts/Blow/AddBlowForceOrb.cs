/*
 * Orb variant used for scoring. It never stuns, and a height crossing replaces the water splash:
 * it calls m_OnScorePositionReached when the orb drops below a scoring height. On orb-to-orb hits
 * it asks the other orb to play a force-scaled sound. The force multiplier cancels pushes from the
 * zone of the player set by SetPlayerIDZone and aspire pulls while in a tube, and it can boost
 * player blows; pushes from other players report input time and force through
 * m_OnForceZoneTrigger.
 */
using UnityEngine;
using JALVIBEX;


public class AddBlowForceOrb : AddBlowForceInteractable
{
    /// <summary>
    /// Scoring height for normal orbs; small orbs use -0.7 in CheckSplash.
    /// </summary>
    private const float SCORE_POSITION_Y = -1.4f;
    /// <summary>
    /// Player blow multiplier while IncreaseForceMultiplier(true) is active.
    /// </summary>
    private const float FORCE_MULTIPLIER_MOD = 1.25f;

    public System.Func<float, Vector3, bool> m_OnForceZoneTrigger = null;

    public System.Action m_OnScorePositionReached = null;


    private bool m_DisableCollisionSound = false;

    private float m_PlayerBlowMultiplier = 1f;

    private bool m_IsInTube = false;

    private bool m_IsSmall = false;

    private int m_PlayerIDZone = -1;


    protected override bool CanStun
    {
        get { return false; }
    }

    /// <summary>
    /// Sets this orb's flag and asks the other orb to play. The other orb sounds only if its own
    /// flag is already set, so in one pair the first call stays silent and the second plays on the
    /// orb handled first.
    /// </summary>
    protected override void OnCollisionEnter(Collision i_Collision)
    {
        base.OnCollisionEnter(i_Collision);

        if (i_Collision.collider.tag.Equals(ProjectUtils.ORB_TAG))
        {
            m_DisableCollisionSound = true;

            i_Collision.collider.GetComponentInParent<AddBlowForceOrb>().PlayCollisionSound(
                i_Collision.relativeVelocity.sqrMagnitude);
        }
    }

    /// <summary>
    /// After the base push, a non-aspire player zone whose player differs from m_PlayerIDZone
    /// reports the input time and force; the callback's result is not used.
    /// </summary>
    protected override void OnForceZoneStay(ForceZone i_ForceZone)
    {
        base.OnForceZoneStay(i_ForceZone);

        if (i_ForceZone.m_Data.m_IsPlayerZone)
        {
            if (!i_ForceZone.IsAspireZone)
            {
                Vector3 force = GetForce(i_ForceZone);
                
                if (m_OnForceZoneTrigger != null)
                {
                    if (i_ForceZone.m_Data.m_LastPlayerID != m_PlayerIDZone)
                    {
                        m_OnForceZoneTrigger(i_ForceZone.InputTime,
                            force);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The matching player's zone yields 0. Other player pushes use m_ForceMultiplier times the
    /// blow multiplier, skipping resistance, so 0.825 × 1.25 gives 1.03125. Aspire zones while in a
    /// tube yield 0, and the rest fall back to the base.
    /// </summary>
    protected override float GetForceMultiplier(ForceZone i_ForceZone)
    {
        if (m_PlayerIDZone != -1)
        {
            if (i_ForceZone.m_Data.m_IsPlayerZone)
            {
                if (i_ForceZone.m_Data.m_LastPlayerID == m_PlayerIDZone)
                {
                    return 0f;
                }
            }
        }

        if (i_ForceZone.m_Data.m_IsPlayerZone && !i_ForceZone.IsAspireZone)
        {
            return m_ForceMultiplier * m_PlayerBlowMultiplier;
        }
        else if (i_ForceZone.IsAspireZone && m_IsInTube)
        {
            return 0f;
        }

        return base.GetForceMultiplier(i_ForceZone);
    }

    /// <summary>
    /// Online non-owners return early and never update m_LastY. For a normal orb, going from -1.3
    /// to -1.5 crosses -1.4 and calls the scoring callback once.
    /// </summary>
    protected override void CheckSplash()
    {
        if (OnlineManager.IsConnected && !photonView.IsMine)
        {
            return;
        }

        float posY = m_IsSmall ? -0.7f : SCORE_POSITION_Y;

        if (transform.position.y <= posY && m_LastY > posY)
        {
            if (m_OnScorePositionReached != null)
            {
                m_OnScorePositionReached();
            }
        }

        m_LastY = transform.position.y;
    }


    /// <summary>
    /// Plays only when this orb's flag is set, mapping the squared speed from the 10 to 250 range
    /// onto an RTPC value. Values up to 0.01 are silent, and the flag is cleared on every call.
    /// </summary>
    public void PlayCollisionSound(float i_ForceSqrMag)
    {
        if (m_DisableCollisionSound)
        {
            float minMagnitudeForce = 10f;
            float maxMagnitudeForce = 250f;

            float relativeForce = JALVIBEXUtils.ClampedScale(i_ForceSqrMag, minMagnitudeForce, maxMagnitudeForce,
                0f, 1f);

            if (relativeForce > 0.01f)
            {
                WwiseManager.SetRTPC(RTPCID.MarbleThief_Marble_Collision_Force, relativeForce, uint.MaxValue,
                    gameObject);

                WwiseManager.Play(m_IsSmall ? SoundID.Marble_Thief_Chariot : SoundID.MarbleThief_Marble_Collision,
                    gameObject);
            }
        }

        m_DisableCollisionSound = false;
    }

    public void SetAsSmall()
    {
        m_IsSmall = true;
    }

    public void IncreaseForceMultiplier(bool i_Increase)
    {
        m_PlayerBlowMultiplier = i_Increase ? FORCE_MULTIPLIER_MOD : 1f;
    }

    public void SetPlayerIDZone(int i_PlayerID)
    {
        m_PlayerIDZone = i_PlayerID;
    }

    public void SetIsInTube(bool i_IsInTube)
    {
        m_IsInTube = i_IsInTube;
    }
}
