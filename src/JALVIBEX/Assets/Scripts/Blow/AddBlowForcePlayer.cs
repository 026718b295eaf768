/*
 * Handles how a player's body reacts to blow forces. In Awake it subscribes to the player's events
 * so it can track the player ID, invulnerability and whether the player is on ice. Force zones,
 * collisions and water use that state to change how the rigidbody moves. When online, pushes from
 * other players' zones and from thrown objects go through the online dispatcher, keyed by the
 * responsible player's ID. When offline, they are applied locally. On ice, those pushes are cut to
 * 30%.
 */
using UnityEngine;

[Group("Gameplay")]
public class AddBlowForcePlayer : AddBlowForce
{
    private const float ICE_FORCE_MODIFIER = 0.3f;
    public System.Action<int, bool> m_OnForceZoneStay;
    /// <summary>
    /// In Collector mode this holds the owner ID of the specific force zone the body is inside. It
    /// is reset to -1 on exit.
    /// </summary>
    private int m_ZoneID;
    private bool m_IsOnIce = false;

    private bool m_IsInvulnerable;
    private int m_PlayerID;
    private Stun m_PlayerStun;

    public int ZoneID { get => m_ZoneID; set => m_ZoneID = value; }
    protected override float MaxVelSpeed => 75f;
    protected override byte SplashType => 2;
    protected override SoundID SplashSound => SoundID.splash;

    #region UNITY
    protected override void Awake()
    {
        base.Awake();

        JALVIBEX.Player player = GetComponent<JALVIBEX.Player>();
        m_PlayerStun = GetComponent<Stun>();

        // m_PlayerID stays 0 until the setup event fires, so zone-ownership checks before then
        // compare against 0.
        player.m_OnSetup    += OnPlayerSetup;
        player.m_OnInvulnerable += OnInvulnerable;
        player.m_OnWalkingOnIce += OnWalkingOnIce;
    }
    #endregion

    protected override float GetForceMultiplier(ForceZone i_ForceZone)
    {
        // On ice the multiplier replaces the base value rather than scaling it.
        if (m_IsOnIce)
        {
            return ICE_FORCE_MODIFIER;
        }

        return base.GetForceMultiplier(i_ForceZone);
    }

    protected override void OnCollisionEnter(Collision i_Collision)
    {
        base.OnCollisionEnter(i_Collision);

        // Balls and bombs get only the base handling, never the push below.
        if(i_Collision.gameObject.tag.Equals(ProjectUtils.BALL_TAG) || i_Collision.gameObject.tag.Equals(ProjectUtils.BOMB_TAG))
        {
            return;
        }

        if (i_Collision.gameObject.layer == ProjectUtils.INTERACTABLE_VALUE || i_Collision.gameObject.layer == ProjectUtils.ENVIRONMENT_VALUE)
        {
            AddBlowForce addBlowForce = i_Collision.gameObject.GetComponent<AddBlowForce>();

            if (addBlowForce != null && addBlowForce.IsMine && addBlowForce.LastPlayerID != -1)
            {
                // Relative speed 10 gives 8, inside the clamp. Speed 40 gives 32, clamped to 25.
                // Any speed under 2.5 falls below 2 and does nothing, while speed 2.5 gives
                // exactly 2, which is raised to 6.5.
                float forceX = i_Collision.relativeVelocity.magnitude * 0.8f;

                if(forceX >= 2f)
                {
                    forceX = Mathf.Clamp(forceX, 6.5f, 25f);
                    Vector3 newForce = i_Collision.relativeVelocity;
                    // The vertical part is removed before normalizing, so the push is horizontal
                    // with length forceX.
                    newForce.y = 0f;
                    newForce.Normalize();
                    newForce *= forceX;

                    if (m_IsOnIce)
                    {
                        newForce *= ICE_FORCE_MODIFIER;
                    }

                    if (OnlineManager.IsConnected)
                    {
                        // The push is credited to the object's last player instead of being
                        // applied here.
                        m_OnlineDispatcher.NetUpdateObject(addBlowForce.LastPlayerID, m_Rigidbody.position, newForce, false, 2);
                    }
                    else
                    {
                        m_Rigidbody.AddForce(newForce, ForceMode.VelocityChange);
                    }
                }
            }
        }
        if (GameModeManager.CurrentGameMode == GameMode.Hockey && i_Collision.gameObject.layer == ProjectUtils.OBSTACLE_VALUE && i_Collision.gameObject.tag.Equals(ProjectUtils.BOARD_TAG))
        {
            float minForce = 30f;
            float maxForce = 200f;
            // The squared relative speed, bounded by 30 and 200, drives the bodycheck RTPC. It is
            // set before Play so the sound uses it.
            float rtpcValue = JALVIBEXUtils.ClampedScale(i_Collision.relativeVelocity.sqrMagnitude, minForce, maxForce);

            WwiseManager.SetRTPC(RTPCID.AirHockey_Character_Bodycheck_Force, rtpcValue, gameObject: gameObject);
            WwiseManager.Play(SoundID.airhockey_character_bodycheck, gameObject);

            MenuPlayerInfo info = PlayerManager.GetMenuInfoByID(m_PlayerID);

            if(info != null)
            {
                WwiseManager.Play(info.m_SpawnData.m_CharacterData.m_BodyCheckSound, gameObject);
            }
        }
    }

    protected override void OnTriggerEnter(Collider i_Other)
    {
        base.OnTriggerEnter(i_Other);

        if(GameModeManager.CurrentGameMode == GameMode.Collector && i_Other.tag == ProjectUtils.SPECIFIC_FORCE_ZONE_TAG)
        {
            ForceZoneTags zone =
                i_Other.GetComponent<ForceZoneTags>();
            m_ZoneID = zone.m_Data.m_LastPlayerID;
        }
    }

    void OnTriggerExit(Collider i_Other)
    {
        if (GameModeManager.CurrentGameMode == GameMode.Collector && i_Other.tag == ProjectUtils.SPECIFIC_FORCE_ZONE_TAG)
        {
            m_ZoneID = -1;
        }
    }

    protected override void OnForceZoneStay(ForceZone i_ForceZone)
    {
        // Invulnerable players ignore every zone, both online and offline.
        if (m_IsInvulnerable)
        {
            return;
        }

        if (OnlineManager.IsConnected)
        {
            bool isPlayerZone = i_ForceZone.m_Data.m_IsPlayerZone;
            //since the ID of the zones is the ID of the player that created them, it would be enough just to
            //check for 'isPlayerZone' boolean to ensure players aren't the ones who created the zone.
            //However, we never know when this condition will be false (my guess: servers)
            bool isDifferentPlayer = i_ForceZone.m_Data.m_LastPlayerID != m_PlayerID;
            // Online, only other players' non-aspire zones push this body. Any other zone does
            // nothing here.
            if (isPlayerZone && !i_ForceZone.IsAspireZone && isDifferentPlayer)
            {
                Vector3 force = GetForce(i_ForceZone);
                // The mode is chosen from the current velocity and the force, then sent with the
                // zone owner's ID.
                byte subtype = ForceZone.GetVelocityMode(m_PlayerID, i_ForceZone, m_Rigidbody.velocity, force);
                m_OnlineDispatcher.NetUpdateObject(i_ForceZone.m_Data.m_LastPlayerID, transform.position, force, byUpdate: false, subtype);
            }
        }
        else
        {
            // Offline, the base force is applied first, then an optional stun, then the
            // m_OnForceZoneStay callback with the owner ID and the player-zone flag.
            base.OnForceZoneStay(i_ForceZone);

            if (i_ForceZone.m_Data.m_CanStun)
            {
                m_PlayerStun.OnStunStart(-1, Vector3.zero, false);
            }

            if (m_OnForceZoneStay != null)
              m_OnForceZoneStay(i_ForceZone.m_Data.m_LastPlayerID, i_ForceZone.m_Data.m_IsPlayerZone);
        }
    }

    protected override void OnWaterLevelReached()
    {
        base.OnWaterLevelReached();
        // The hole sound plays only while inside a player's zone, so m_ZoneID must not be -1.
        if(GameModeManager.CurrentGameMode == GameMode.Collector && m_ZoneID != -1)
        {
            WwiseManager.Play(SoundID.characters_in_hole, gameObject);
        }
    }

    #region EVENTS
    void OnPlayerSetup(JALVIBEX.Player i_Player)
    {
        m_PlayerID      = i_Player.PlayerID;
    }
    private void OnInvulnerable(bool i_IsInvulnerable)
    {
        m_IsInvulnerable = i_IsInvulnerable;
    }

    private void OnWalkingOnIce(bool i_IsOnIce, float i_Drag)
    {
        // The slowdown happens only when stepping onto ice. A squared speed of 5 or more (about
        // 2.24 units/s) is cut to 60%, so 10 becomes 6.
        if(i_IsOnIce == true && m_IsOnIce == false)
        {
            if(m_Rigidbody.velocity.sqrMagnitude >= 5f)
            {
                m_Rigidbody.velocity *= 0.6f;
            }
        }
        m_IsOnIce = i_IsOnIce;
    }
    #endregion
}
