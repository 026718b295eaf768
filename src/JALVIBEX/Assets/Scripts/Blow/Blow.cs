/*
 * Runs a player's charge-and-release air blast over the network. A two-state machine (Idle, Blow)
 * ticks in Update: entering Blow starts the charge effects and sound, staying in it adds to the
 * charge time, and leaving it releases the blast. Online, only the owning view sends the StartBlow
 * and ReleaseBlow RPCs to all clients; offline they are called directly. Every client plays the
 * release effects, but only the owner, or an offline player, spawns the physical force zone. Stun,
 * death and the object-stuck events from sibling components cancel the charge or suppress its
 * effects, and the updates rely on the control and blow data given to Setup.
 */
using System.Collections;
using Photon.Pun;
using UnityEngine;

[Group("Gameplay")]
public class Blow : MonoBehaviourPun
{
    private enum    State               { Idle, Blow }

    /// <summary>
    /// Animator layer index whose weight is switched on during a blow, and off 0.75 s after it,
    /// only when the alternative legs layer is enabled.
    /// </summary>
    private readonly int LEGS_LAYER     = 1;

    private readonly int m_HoldState    = Animator.StringToHash("Hold");
    private readonly int m_ReleaseState = Animator.StringToHash("Release");

    /// <summary>
    /// Upper bound passed when scaling the depth of the release effect, before the range
    /// multipliers are applied.
    /// </summary>
    private const float BLOW_FX_MAX_SCALE           = 0.8f;
    private const float MAX_RANGE_SCALE_MULTIPLIER  = 1.5f;
    /// <summary>
    /// Floor for the zone force after all multipliers, so a weak or short charge still pushes.
    /// </summary>
    private const float MIN_BLOW_FORCE              = 0.5f;
    private const float BLOW_FORCE_MULTIPLIER       = 0.1f;
    /// <summary>
    /// Grow time of the zone at full charge in seconds; CreateZone also multiplies it by the
    /// charge, so a 0.5 charge grows for about 0.1375 s.
    /// </summary>
    private const float BLOW_ZONE_TIME              = 0.275f;
    /// <summary>
    /// Serves both as the full zone depth and as the length of the wall-check linecast in
    /// ReleaseBlow.
    /// </summary>
    private const float BLOW_ZONE_TARGET_SCALE      = 6.55f;
    /// <summary>
    /// Fraction of remaining zone time below which the zone's child starts shrinking.
    /// </summary>
    private const float SHRINK_BEGIN_TIME           = 0.25f;
    /// <summary>
    /// Lowest lerp fraction for zone depth, so the first step already shows 25% of the target
    /// depth.
    /// </summary>
    private const float MIN_ZONE_SCALE              = 0.25f;
    private const float INITIAL_BLOW_MODIFIER       = 5f;

    // NETWORK
    private const string REMOTE_START_BLOW   = "StartBlow";
    /// <summary>
    /// These strings are resolved by name to the [PunRPC] methods below, so each string must match
    /// its method name.
    /// </summary>
    private const string REMOTE_RELEASE_BLOW = "ReleaseBlow";

    [Tooltip("The offset from the player of the first zone created")]
    [SerializeField]
    private Vector2 m_ZonePositionOffset = Vector2.zero;
    [SerializeField]
    private float m_ZoneDistanceOffset;

    private bool        m_UseAlternativeLegsLayer;

    private bool  m_IsDead;
    /// <summary>
    /// Cooldown set to the blow delay on release; it counts down in Idle only while CanBlow is
    /// false, so it can end slightly below zero.
    /// </summary>
    private float m_BlowDelayTimer;
    /// <summary>
    /// Seconds the button has been held, kept within [0, m_BlowMaxChargeTime] and zeroed in
    /// ReleaseBlow.
    /// </summary>
    private float m_BlowChargeTimer;
    private int   m_PlayerID;
    private int   m_ColorScheme;
    private string    m_ChargeSound;
    /// <summary>
    /// Zero means no charge sound is playing, and OnBlowUpdate skips its RTPC update then.
    /// </summary>
    private uint      m_ChargeSoundID;

    /// <summary>
    /// Values above 1 count as power-ups through HasForceUp and HasRangeUp, which add the extra
    /// effects and sounds.
    /// </summary>
    private float m_WidthMultiplier = 1f;
    private float m_RangeMultiplier = 1f;
    private float m_ForceMultiplier = 1f;

    private BaseControl     m_Control;
    private bool            m_HasIceGun;
    private bool            m_HasWhirlwindGun;
    private bool            m_IsStunned;
    private bool            m_ObjectStuck;
    private Animator        m_Animator;
    private JALVIBEX.StateMachine    m_SM;
    private Coroutine       m_LegsLayerCoroutine;
    private CharacterData.Stats.BlowData m_BlowData;

    private GameObject      m_FXChargingUpRef;
    private GameObject      m_FXMaxChargeRef;

    private BaseBoneReferences m_BoneReferences;
    private Collider[]      m_CollidersToIgnore;

    // Callbacks
    public System.Action   m_OnBlowStart;
    public System.Action<float, float> m_OnBlowEnd; // normalizedInput, charge / input

    /// <summary> Whether charging + releasing. Call 1 time </summary>
    public System.Action<float> m_OnBlowStay; // normalizedInput

    // PROPERTIES
    public float WidthMultiplier { get=>m_WidthMultiplier; set=>m_WidthMultiplier = value; }
    public float RangeMultiplier { get=>m_RangeMultiplier; set=>m_RangeMultiplier = value; }
    public float ForceMultiplier { get=>m_ForceMultiplier; set=>m_ForceMultiplier = value; }
    public bool HasIceGun { get=>m_HasIceGun; set=>m_HasIceGun = value; }
    public bool HasWhirlwindGun { get=>m_HasWhirlwindGun; set=>m_HasWhirlwindGun = value; }

    private bool HasForceUp     { get=>m_ForceMultiplier > 1f; }
    private bool HasRangeUp     { get=> m_RangeMultiplier > 1f; }
    private bool CanBlow      { get { return m_BlowDelayTimer <= 0f && !m_IsStunned && !PlayerManager.PlayersLocked && !m_IsDead; } }
    /// <summary>
    /// A tap still gives half charge: with a 2 s max charge, holding 0.6 s gives 0.3, clamped to
    /// 0.5, and holding 1.5 s gives 0.75.
    /// </summary>
    private float NormalizedChargeTime { get => Mathf.Clamp(m_BlowChargeTimer / m_BlowData.m_BlowMaxChargeTime, 0.5f, 1f); }

    #region UNITY
    private void Awake()
    {
        // The Player, Stun and Aspire components fetched below must be on the same object, or
        // Awake throws.
        m_Animator  = GetComponent<Animator>();

        JALVIBEX.Player p    = GetComponent<JALVIBEX.Player>();
        p.m_OnSpawn += OnSpawn;
        p.m_OnDeath += OnDeath;

        GetComponent<Stun>().RegisterOnStun(OnStun);

        GetComponent<Aspire>().RegisterOnObjectStuck(OnObjectStuck);
        GetComponent<Aspire>().RegisterOnObjectUnStuck(OnObjectUnStuck);

        m_BoneReferences = GetComponent<BaseBoneReferences>();
        // Colliders of this character's own hierarchy, passed to ForceZone.Create so its own blast
        // skips them.
        m_CollidersToIgnore = GetComponentsInChildren<Collider>();

        InitSM();
    }

    private void Update()
    {
        m_SM.UpdateSM();
    }
    #endregion

    #region INIT
    /// <summary>
    /// Idle has only an update, while Blow has enter, update and exit, so any change out of Blow,
    /// including one from ResetBlow, triggers a release.
    /// </summary>
    private void InitSM()
    {
        m_SM = new JALVIBEX.StateMachine();

        m_SM.AddState((byte)State.Idle);
        m_SM.OnUpdate((byte)State.Idle, OnIdleUpdate);

        m_SM.AddState((byte)State.Blow);
        m_SM.OnEnter((byte)State.Blow, OnBlowEnter);
        m_SM.OnUpdate((byte)State.Blow, OnBlowUpdate);
        m_SM.OnExit((byte)State.Blow, OnBlowExit);

        m_SM.Init((byte)State.Idle);
    }

    public void Setup(int i_PlayerID, int i_ColorScheme, BaseControl i_Control, CharacterData.Stats.BlowData i_BlowData, bool i_UseAlternativeLegsLayer = false)
    {
        m_PlayerID      = i_PlayerID;
        m_ColorScheme   = i_ColorScheme;
        m_Control       = i_Control;
        m_BlowData      = i_BlowData;

        m_UseAlternativeLegsLayer   = i_UseAlternativeLegsLayer;

        // The layer starts at zero weight so the legs pose is only visible during a blow.
        if(m_UseAlternativeLegsLayer)
        {
            m_Animator.SetLayerWeight(LEGS_LAYER, 0f);
        }
    }

    public void SetSounds(string i_Charge)
    {
        m_ChargeSound = i_Charge;
    }

    public void SetControl(BaseControl i_Control)
    {
        m_Control = i_Control;
    }
    #endregion

    #region BLOW
    /// <summary>
    /// Once the delay has run out and no other block holds, the timer stops counting down until the
    /// next release resets it.
    /// </summary>
    private void OnIdleUpdate()
    {
        if (CanBlow)
        {
            if (m_Control.GetBlowButton)
            {
                m_SM.ChangeState((byte)State.Blow);
            }
        }
        else
        {
            m_BlowDelayTimer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// On a connected non-owner nothing is sent; that client gets StartBlow through the owner's
    /// RPC.
    /// </summary>
    private void OnBlowEnter()
    {
        if (OnlineManager.IsConnected)
        {
            if (photonView.IsMine)
            {
                photonView.RPC(REMOTE_START_BLOW, target:RpcTarget.All);
            }
        }
        else
        {
            StartBlow();
        }
    }

    [PunRPC]
    private void StartBlow()
    {
        // A pending ResetLegsLayer is stopped so it cannot zero the weight mid-charge.
        if (m_UseAlternativeLegsLayer)
        {
            if (m_LegsLayerCoroutine != null)
            {
                StopCoroutine(m_LegsLayerCoroutine);
            }
            m_Animator.SetLayerWeight(LEGS_LAYER, 1f);
        }

        // Effect names use a 1-based suffix, so colour scheme 0 spawns "fxBlower_P1_ChargeUp".
        string playerColor = (m_ColorScheme + 1).ToString();

        //ChargingUp Fx
        string chargingUpFXName = "fxBlower_P" + playerColor + "_ChargeUp";

        m_FXChargingUpRef = Singleton<FXManager>.Instance.Spawn(chargingUpFXName, m_BoneReferences, new FXHandler.PositionInfo());

        // A leftover release trigger is cleared first, so the new hold is not cut off by an old
        // release.
        m_Animator.ResetTrigger(m_ReleaseState);

        if (m_OnBlowStart != null)
        {
            m_OnBlowStart();
        }

        m_Animator.SetTrigger(m_HoldState);

        m_ChargeSoundID = WwiseManager.Play(m_ChargeSound, gameObject);
    }

    private void OnBlowUpdate()
    {
        bool isButtonHeld = m_Control.GetBlowButton;
        // A remote copy has no input of its own, so it counts as held while its charge-up effect
        // reference is non-null.
        if (OnlineManager.IsConnected && !photonView.IsMine)
        {
            isButtonHeld = m_FXChargingUpRef != null;
        }

        if (isButtonHeld)
        {
            if(m_ChargeSoundID != 0)
            {
                WwiseManager.SetRTPC(RTPCID.Aspiration, NormalizedChargeTime, m_ChargeSoundID);
            }

            // Charge time is kept, not reset, across frames; ReleaseBlow resets it after the
            // release has used it.
            m_BlowChargeTimer += Time.deltaTime;

            m_BlowChargeTimer = Mathf.Clamp(m_BlowChargeTimer, 0f, m_BlowData.m_BlowMaxChargeTime);
            
            float inputChargeTime = m_BlowChargeTimer;

            // The null check on m_FXMaxChargeRef stops repeat calls once OnChargeMaxReached has
            // spawned the max effect.
            if (m_FXMaxChargeRef == null && inputChargeTime < 1f && NormalizedChargeTime >= 1f)
            {
                OnChargeMaxReached();
            }
            if (m_OnBlowStay != null)
            {
                m_OnBlowStay(NormalizedChargeTime);
            }
        }
        else
        {
            // Leaving Blow runs OnBlowExit, which sends the release.
            m_SM.ChangeState((byte)State.Idle);
        }
    }

    private void OnBlowExit()
    {
        // A stunned exit releases with a token 0.05 charge instead of the real one.
        float normalizedInputTime = m_IsStunned ? 0.05f : NormalizedChargeTime;

        if (OnlineManager.IsConnected)
        {
            if (photonView.IsMine)
            {
                // The owner's pose is sent with the RPC so every client builds the blast from the
                // same position and facing.
                photonView.RPC(REMOTE_RELEASE_BLOW, target: RpcTarget.All, 
                    m_PlayerID, m_BlowChargeTimer, normalizedInputTime, 
                    transform.position, transform.right, transform.up, transform.forward, transform.rotation);
            }
        }
        else
        {
            ReleaseBlow(m_PlayerID, m_BlowChargeTimer, normalizedInputTime, 
                transform.position, transform.right, transform.up, transform.forward, transform.rotation);
        }
    }

    [PunRPC]
    private void ReleaseBlow(int i_PlayerID, float i_InputTime, float i_NormalizedChargeTime,
        Vector3 i_Position, Vector3 i_Right, Vector3 i_Up, Vector3 i_Forward, Quaternion i_Rotation)
    {
        // Ignores releases for any other player ID.
        if (m_PlayerID != i_PlayerID)
            return;

        if(m_FXMaxChargeRef != null)
        {
            Singleton<FXManager>.Instance.Despawn(m_FXMaxChargeRef);
            m_FXMaxChargeRef = null;
        }

        if(m_FXChargingUpRef != null)
        {
            Singleton<FXManager>.Instance.Despawn(m_FXChargingUpRef);
            m_FXChargingUpRef = null;
        }

        float normalizedHit = i_NormalizedChargeTime;
        float normalizedInputTime = normalizedHit;
        float zoneDistanceOffset = BLOW_ZONE_TARGET_SCALE;

        Vector3 zoneTargetPos = i_Position + (i_Forward * zoneDistanceOffset);
        RaycastHit hit;
        float lineDist = -1f;
        bool isHit = false;
        // Only a non-trigger hit without a rigidbody shortens the blast, so movable objects do not
        // block it.
        if (Physics.Linecast(i_Position, zoneTargetPos, out hit, ProjectUtils.BLOCKING_ELEMENTS))
        {
            if (hit.rigidbody == null)
            {
                if (hit.collider == null || !hit.collider.isTrigger)
                {
                    // Hit distance as a fraction of 6.55 units: a wall 3.275 units away gives 0.5,
                    // so a 0.8 charge becomes 0.4.
                    lineDist = (i_Position - hit.point).magnitude / zoneDistanceOffset;
                    if (lineDist < 0.05f)
                    {
                        // Under 5% the fraction becomes 0, which leaves the charge unscaled by the
                        // test below, while isHit still lowers the minimum effect scale.
                        lineDist = 0f;
                    }
                    isHit = true;
                }
            }
        }

        normalizedHit = lineDist > 0f ? normalizedHit * lineDist : normalizedHit;
        FXHandler.PositionInfo blowFXOffset = new FXHandler.PositionInfo(i_Up, i_Right, i_Forward, i_Rotation);

        //attack zone
        string playerColor = (m_ColorScheme + 1).ToString();

        // A scaled charge of 0.6 or more picks the Max effect, and less picks Normal.
        string blowFXName = normalizedHit >= 0.6f ? "fxBlower_P" + playerColor + "_BlowAoE_Max" : "fxBlower_P" + playerColor + "_BlowAoE_Normal";

        blowFXName = blowFXName.Replace("P1", "P" + (m_ColorScheme + 1).ToString());

        GameObject o = Singleton<FXManager>.Instance.Spawn(blowFXName, m_BoneReferences, blowFXOffset);

        // The lower bound passed to Scale is 0 after a wall hit and 0.5 otherwise;
        // BLOW_FX_MAX_SCALE is the upper bound, and then the range multipliers apply.
        float scaleZ = JALVIBEXUtils.Scale(normalizedHit, 0f, 1f, isHit ? 0f : 0.5f, BLOW_FX_MAX_SCALE) * m_RangeMultiplier * m_BlowData.m_BlowRangeModifier;

        Vector3 scale = Vector3.one;
        scale.z = scaleZ;
        o.transform.localScale = scale;

        // The power-up layers reuse the blast's scale, and play the full-charge sound only when
        // the scaled charge reaches 1.
        if (HasForceUp)
        {
            o = Singleton<FXManager>.Instance.Spawn("fxBlower_PowerUp_ForceUp", m_BoneReferences, blowFXOffset);
            o.transform.localScale = scale;

            if (normalizedHit >= 1f)
            {
                WwiseManager.Play(SoundID.airblaster_blast_layer_fullcharge_powerup_strenght, gameObject);
            }
            else
            {
                WwiseManager.Play(SoundID.airblaster_blast_layer_partialcharge_powerup_strenght, gameObject);
            }
        }
        if (HasRangeUp)
        {
            o = Singleton<FXManager>.Instance.Spawn("fxBlower_PowerUp_RangeUp", m_BoneReferences, blowFXOffset);
            o.transform.localScale = scale;

            if (normalizedHit >= 1f)
            {
                WwiseManager.Play(SoundID.airblaster_blast_layer_fullcharge_powerup_range, gameObject);
            }
            else
            {
                WwiseManager.Play(SoundID.airblaster_blast_layer_partialcharge_powerup_range, gameObject);
            }
        }

        StopAspirationSound();

        WwiseManager.Play(SoundID.airblaster_blast_base, gameObject);

        if (normalizedHit >= 1f)
        {
            WwiseManager.Play(SoundID.airblaster_blast_layer_fullcharge, gameObject);
        }


        //wait then create
        bool isNetPlayer = OnlineManager.IsConnected && !photonView.IsMine;

        // The cooldown starts on every client, so remote copies also leave Blow with the same
        // delay.
        m_BlowDelayTimer = m_BlowData.m_BlowDelay;

        // Only the owner or an offline player creates the physical zone, so the force is applied
        // once and not per client.
        if(!isNetPlayer)
        {
            StartCoroutine(CreateZone(i_Position, i_Forward, i_Rotation, i_InputTime, normalizedHit, normalizedInputTime));
        }

        m_BlowChargeTimer = 0f;
        m_Animator.SetTrigger(m_ReleaseState);
        m_Animator.ResetTrigger(m_HoldState);

        //blow anim
        if(m_UseAlternativeLegsLayer)
        {
            if (m_LegsLayerCoroutine != null)
            {
                StopCoroutine(m_LegsLayerCoroutine);
            }
            // Restarts the 0.75 s wait that drops the legs layer weight after the blow.
            m_LegsLayerCoroutine = StartCoroutine(ResetLegsLayer());
        }

        if (m_OnBlowEnd != null)
        {
            m_OnBlowEnd(normalizedHit, normalizedInputTime);
        }
    }

    /// <summary>
    /// Swaps the charge-up effect for the max one; while an object is stuck, OnObjectStuck has
    /// already removed the effects and none are spawned here.
    /// </summary>
    private void OnChargeMaxReached()
    {
        if (!m_ObjectStuck)
        {
            Singleton<FXManager>.Instance.Despawn(m_FXChargingUpRef);
            m_FXChargingUpRef = null;

            string playerColor = (m_ColorScheme + 1).ToString();

            string maxChargeFXName = "fxBlower_P" + playerColor + "_ChargeUp_Max";

            m_FXMaxChargeRef = Singleton<FXManager>.Instance.Spawn(maxChargeFXName, m_BoneReferences, new FXHandler.PositionInfo());

            WwiseManager.Play(SoundID.airblaster_chargemax, gameObject);
        }
    }

    // ---------------- AUX --------------
    private IEnumerator ResetLegsLayer()
    {
        yield return new WaitForSeconds(0.75f);
        m_Animator.SetLayerWeight(LEGS_LAYER, 0f);
        m_LegsLayerCoroutine = null;
    }

    private void StopAspirationSound()
    {
        // Zeroing the ID stops OnBlowUpdate from sending RTPC values to a stopped sound.
        WwiseManager.Stop(m_ChargeSoundID);
        m_ChargeSoundID = 0;
    }

    // draws a zone in front of the character
    private IEnumerator CreateZone(Vector3 i_Position, Vector3 i_Forward, Quaternion i_Rotation,
        float i_InputTime, float i_NormalizedChargeTime, float i_InputChargeTime)
    {
        // Builds a force zone in front of the player, grows its depth over fixed steps while the
        // force decays, and destroys it 0.15 s after growth ends.
        Vector3 pos = i_Position + (Vector3)m_ZonePositionOffset + (i_Forward * m_ZoneDistanceOffset);
        Quaternion rot = i_Rotation;

        Vector3 dir = i_Forward;

        // set up
        ForceZone.Data newData = new ForceZone.Data(m_BlowData.m_BlowForce, m_BlowData.m_BlowWidth);
        newData.m_IsPlayerZone = true;
        newData.m_Duration = -1f; // specific ones will kill it
        // Example: base force 100 at 0.5 charge with both multipliers at 1 gives 100 × 0.1 × 0.5 =
        // 5.
        newData.m_Force *= BLOW_FORCE_MULTIPLIER * i_NormalizedChargeTime * m_ForceMultiplier * m_BlowData.m_BlowForceModifier;

        if (newData.m_Force < MIN_BLOW_FORCE)
        {
            newData.m_Force = MIN_BLOW_FORCE;
        }

        newData.m_Width *= m_WidthMultiplier * m_BlowData.m_BlowWidthModifier;
        newData.m_LastPlayerID = m_PlayerID;
        Transform zone = ForceZone.Create(newData, pos, rot, dir, "BlowZone", true, m_CollidersToIgnore);

        Vector3 scale = zone.localScale;
        // Depth starts at zero and the loop grows it.
        scale.z = 0f;
        zone.localScale = scale;

        float time = 1f;
        Transform childTransform = zone.GetChild(0);

        ForceZone forceZone = zone.GetComponentInChildren<ForceZone>();

        forceZone.SetInputTime(i_InputTime);
        forceZone.SetInputChargeNormalize(i_InputChargeTime);

        float initialForce = newData.m_Force;

        float targetScale = BLOW_ZONE_TARGET_SCALE * i_NormalizedChargeTime * m_RangeMultiplier * m_BlowData.m_BlowRangeModifier;
        float timeMulti = Mathf.Clamp(i_NormalizedChargeTime, 0.3f, 1f);
        // Dividing by timeMulti cancels the charge at or above 0.3: a 0.5 charge gives 3.275 / 0.5
        // = 6.55, while 0.2 gives 1.31 / 0.3 ≈ 4.37.
        targetScale /= timeMulti;

        while (time > 0f)
        {
            forceZone.SetNormalizedHit(i_NormalizedChargeTime * time);
            // The loop lasts about BLOW_ZONE_TIME × timeMulti seconds, so a weaker blast grows to
            // a similar depth in less time.
            time -= Time.fixedDeltaTime / BLOW_ZONE_TIME / timeMulti;

            scale.z = Mathf.Lerp(0f, targetScale, Mathf.Clamp(1f - time, MIN_ZONE_SCALE, 1f));
            zone.localScale = scale;

            if (time < SHRINK_BEGIN_TIME)
            {
                Vector3 s = childTransform.localScale;
                float margin = 0.75f;
                // Lerp clamps its t, so across the last quarter the child's depth goes from 1 to
                // 0.75.
                s.z = Mathf.Lerp(1f, 0f, 1f - (time + margin));
                childTransform.localScale = s;

                // extend
                float delta = (1f - s.z) * 0.5f;
                Vector3 localPos = childTransform.localPosition;
                // Keeping localPosition.z + s.z/2 at 1 holds the child's front edge in place while
                // its back edge moves forward, for example to 0.625 at depth 0.75.
                localPos.z = 0.5f + delta;
                childTransform.localPosition = localPos;
            }

            yield return ProjectUtils.WaitFixedUpdate;

            //force based on width and time left
            float minForce  = HasRangeUp ? initialForce * 0.6f : initialForce * 0.4f;
            float energyForce = Mathf.Clamp(initialForce * time, minForce, initialForce);

            newData.m_Force = energyForce;
        }

        // Snaps to the full target depth, since the last step stops short of it.
        scale.z = targetScale;
        zone.localScale = scale;


        float destroyTime = 0.15f;
        yield return new WaitForSeconds(destroyTime);

        Destroy(zone.gameObject);

        yield return null;
    }

    void OnSpawn()
    {
        m_IsDead = false;
    }

    void OnDeath(int i_PlayerID)
    {
        // ResetBlow runs before the dead flag is set, so a blow being charged is still released
        // through OnBlowExit.
        ResetBlow();
        m_IsDead = true;
    }

    private void ResetBlow()
    {
        // Leaving Blow here runs OnBlowExit and sends a release, and the charge sound is then
        // stopped even if no blow was active.
        m_SM.ChangeState((byte)State.Idle);

        StopAspirationSound();
    }
    #endregion

    #region EVENTS
    private void OnStun(bool i_IsStunned, int i_PlayerID)
    {
        // The flag is set before ResetBlow so the forced release uses the 0.05 stunned charge.
        m_IsStunned = i_IsStunned;
        if (i_IsStunned)
        {
            ResetBlow();
        }
    }

    void OnObjectStuck(Rigidbody i_Rigidbody)
    {
        // While set, OnChargeMaxReached spawns no max-charge effect.
        m_ObjectStuck = true;

        if(m_FXChargingUpRef != null)
        {
            Singleton<FXManager>.Instance.Despawn(m_FXChargingUpRef);
            m_FXChargingUpRef = null;
        }

        if(m_FXMaxChargeRef != null)
        {
            Singleton<FXManager>.Instance.Despawn(m_FXMaxChargeRef);
            m_FXMaxChargeRef = null;
        }
    }

    void OnObjectUnStuck(Rigidbody i_Rigidbody)
    {
        m_ObjectStuck = false;
    }
    #endregion
}
