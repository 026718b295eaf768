/*
 * Drives one character's life cycle: setup, spawn, movement, falling, death and respawn, taunts,
 * power-ups and the switch between human and AI control, offline or over Photon. Setup (or
 * OnPhotonInstantiate on non-master clients) captures identity and physics baselines, wires the
 * sibling components and ends with the first Spawn. Update and FixedUpdate then share the ground,
 * stun, ice and alive flags. FixedUpdate clears the ground flag every physics step and the feet
 * trigger sets it again, so grounding means contact in the latest step. Deaths go through
 * PlayRespawnSequence, which either parks the player for round modes or hands Spawn to
 * RespawnSequence as its completion callback.
 */
using JALVIBEX.Events;
using JALVIBEX_Data;
using PlayerUtility;
using Photon.Pun;
using Photon.Realtime;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using DataUtility;

namespace JALVIBEX
{
    /// <summary>
    /// A network-instantiated MonoBehaviour. Only the owning client, or any client while offline,
    /// runs the out-of-bounds, stuck and gravity logic; remote copies only mirror visuals and taunt
    /// endings.
    /// </summary>
    [Group("Gameplay")]
    public class Player : MonoBehaviourPunCallbacks, IPunInstantiateMagicCallback
    {
        //Constants
        private const float RIGIDBODY_MASS = 100f;
        private const float INVULNERABILITY_BLINK_TIME = 0.2f;
        /// <summary>
        /// Compared against the rigidbody's squared velocity, so it stands for a speed of about
        /// 0.0707 units per second.
        /// </summary>
        private const float STUCK_IN_ENVIRONMENT = 0.005f;
        /// <summary>
        /// Seconds between corrective pushes while the player hangs motionless in the air.
        /// </summary>
        private const float STUCK_ENVIRONMENT_TIME = 0.4f;
        /// <summary>
        /// Seconds between small sideways nudges while grounded with no ground found below.
        /// </summary>
        private const float EDGE_STUCK_TIME = 0.25f;
        private const float ICE_RECOIL_FORCE = 105f;
        private const float ICE_DRAG = 0.4f;
        private const float ICE_MOVE_SPEED = 0.45f;
        /// <summary>
        /// Multiplies Physics.gravity.y into the extra downward acceleration applied each physics
        /// step while airborne.
        /// </summary>
        private const float GRAVITY_SCALE = 12.5f;
        
        //External constants
        private const string INDICATOR = "Indicator";
        
        //Animator state names
        private const string WALK_STATE_NAME = "Walk";
        private const string TAUNT_STATE_NAME = "Taunt";
        
        //RPC
        private const string REMOTE_DEATH = "Death";
        private const string REMOTE_RECEIVE_POWERUP = "ReceivePowerUp";

        //FX
        private const string PLAYER_LABEL = "fxPlayerLabel";
        private const string INVINCIBILITY_SHIELD = "fxInvincibilityShield";

        //Animator hashes
        private readonly int LEGS_LAYER = 1;
        private readonly int FALLING_BOOL_KEY = Animator.StringToHash("Falling");
        private readonly int CHARGING_HASH = Animator.StringToHash("Charging_IN");
        private readonly int STUNNED_HASH = Animator.StringToHash("Stunned_IN");
        private readonly int TAUNT_HASH = Animator.StringToHash("Taunt");
        private readonly int WALK_BOOL_KEY = Animator.StringToHash("Walk");

        /// <summary>
        /// Raised once, at the very end of Setup, after every component and cosmetic is in place.
        /// </summary>
        public Action<Player> m_OnSetup;
        public Action m_OnSpawn;
        public Action<int> m_OnDeath;
        public Action<bool, float> m_OnWalkingOnIce;
        /// <summary>
        /// Receives true when spawn protection starts and false when it is switched off through
        /// SetInvulnerabilty.
        /// </summary>
        public Action<bool> m_OnInvulnerable;
        /// <summary>
        /// Fires only on a change of the grounded flag: true from OnFeetCheck or Spawn, false from
        /// FixedUpdate.
        /// </summary>
        public Action<bool> m_OnTouchGround;

        [SerializeField]
        private CapsuleCollider m_BodyCollider;
        [SerializeField]
        private Collider m_BlowerCollider;
        [SerializeField]
        private Collider m_PlayerCheck;
        [SerializeField]
        private Transform m_IndicatorIDContainer;

        private bool m_UseAlternativeLegsLayer;
        /// <summary>
        /// Lets the first Spawn, called from Setup, skip spawn protection and the label taunt that
        /// later respawns get.
        /// </summary>
        private bool m_InitialSpawn = true;
        /// <summary>
        /// Stays false until Setup runs, and Update does nothing before then.
        /// </summary>
        private bool m_IsSetup;
        /// <summary>
        /// True when the ground raycast hits something below, or when the player is above the
        /// raycast height. False is the on-an-edge case that triggers the nudges in Update.
        /// </summary>
        private bool m_IsBelowGround;
        private bool m_IsHuman;
        private bool m_IsAlive;
        private bool m_IsStunned;
        private bool m_IsVisible;
        private bool m_OutOfLife;
        private bool m_IsOnIce;
        /// <summary>
        /// Starts true so the first FixedUpdate treats the player as grounded before any feet
        /// trigger has fired.
        /// </summary>
        private bool m_IsTouchingGround = true;
        private bool m_IsDashing;
        private int m_PlayerID;
        private int m_ControllerID;
        private int m_ColorScheme;
        private CharacterData m_CharacterData;
        /// <summary>
        /// Counts down only while grounded over nothing. Each time it reaches zero a sideways push
        /// is applied and it is reloaded with EDGE_STUCK_TIME.
        /// </summary>
        private float m_EdgeStuckTimer;
        /// <summary>
        /// Above zero means invulnerable. ResetInvulnerability sets it to -1 so IsInvulnerable
        /// reads false at once.
        /// </summary>
        private float m_InvulnerabilityTimer;
        /// <summary>
        /// Reset to 0 whenever grounded, so the first stuck frame after leaving the ground pushes
        /// immediately and later pushes come every STUCK_ENVIRONMENT_TIME.
        /// </summary>
        private float m_StuckEnvironmentTimer;
        /// <summary>
        /// Friction values read from the collider's material during Setup. EnableBodyFriction
        /// restores them after ice sets friction to zero.
        /// </summary>
        private float m_InitialDynamicFriction;
        private float m_InitialStaticFriction;
        private PhysicMaterialCombine m_InitialPMCombine;
        private PowerUpHandler m_PowerUpHandler;
        private MoveController m_MoveController;
        private Vector3 m_StartPosition;
        private Quaternion m_StartRotation;
        private Rigidbody m_RigidBody;
        private BaseControl m_Control;
        private TeamID m_TeamID = TeamID.NONE;
        private PlayerGameScore m_PlayerItem;
        private Animator m_Animator;
        private CharacterBones m_CharacterBones;
        private GameObject m_InvulnerabilityShieldFX;
        private BaseEquipable m_CurrentEquipped;
        private PlayerIndicator m_NumberIndicator;
        private GameObject m_PlayerIndicator;
        private Renderer[] m_Renderers;
        /// <summary>
        /// Height from the previous frame, used to fire the fall scream only on the frame the
        /// player crosses y = -0.9 going down.
        /// </summary>
        private float m_LastY;
        private float m_InitialRadius;
        
        //Properties
        public bool IsSetup => m_IsSetup;
        public bool IsOutOfLife => m_OutOfLife;
        public bool IsTouchingGround => m_IsTouchingGround;
        public bool IsAlive => m_IsAlive;
        public Vector3 StartPosition => m_StartPosition;
        public bool IsHuman => m_IsHuman;
        /// <summary>
        /// Reads the timer, not a flag, so protection ends as soon as the countdown in Update
        /// passes zero.
        /// </summary>
        public bool IsInvulnerable => m_InvulnerabilityTimer > 0.0f;
        public int PlayerID => m_PlayerID;
        public int ColorScheme => m_ColorScheme;
        public float Velocity => m_RigidBody.velocity.magnitude;
        public int ControllerID => m_ControllerID;
        public TeamID TeamID => m_TeamID;
        public PlayerGameScore GameScore => m_PlayerItem;
        public CharacterData CharacterData => m_CharacterData;
        /// <summary>
        /// Yields null when no character data is assigned yet, so callers such as Setup need the
        /// data set first.
        /// </summary>
        private CharacterData.Stats GetStats => m_CharacterData == null ? null : m_CharacterData.GetStats;
        public BaseEquipable CurrentEquipped => m_CurrentEquipped;
        public Transform IndicatorIDContainer => m_IndicatorIDContainer;
        public CharacterBones CharacterBones => m_CharacterBones;
        public Collider BodyCollider => m_BodyCollider;
        public Collider BlowerCollider => m_BlowerCollider;
        public Collider FeetCollider => m_PlayerCheck;
        private bool IsStunned => m_IsStunned;
        /// <summary>
        /// Movement requires being alive, players not locked and grounded; FixedUpdate only moves
        /// or raycasts when this holds.
        /// </summary>
        private bool CanMove => m_IsAlive && !PlayerManager.PlayersLocked && m_IsTouchingGround;
        
        private void Awake()
        {   
            m_MoveController = GetComponent<MoveController>();
            m_RigidBody = GetComponent<Rigidbody>();
            m_PowerUpHandler = GetComponent<PowerUpHandler>();
            m_Animator = GetComponent<Animator>();

            Blow blow = GetComponent<Blow>();
            
            // Both tag events and the force-zone event end up in SetLastPlayer, which decides who
            // gets credit for a push.
            GetComponent<PlayerTag>().m_OnPlayerTagged += SetLastPlayer;
            GetComponent<PlayerTag>().m_OnInteractableTagged += SetLastPlayerInteractable;
            GetComponent<Stun>().RegisterOnStun(OnStun);
            
            blow.m_OnBlowStart += OnBlowStart;
            blow.m_OnBlowEnd += OnBlowEnd;
            GetComponent<AddBlowForcePlayer>().m_OnForceZoneStay += SetLastPlayer;

            // Cached from the body collider before any gameplay changes; nothing else in this
            // class reads it.
            m_InitialRadius = m_BodyCollider.radius;

            m_CharacterBones = GetComponent<CharacterBones>();
        }

        private void Start()
        {
            if (GameManager.Exists())
            {
                // Registered here and removed in OnDestroy, so GameEnded can cancel a blow and
                // stop movement when the game exits.
                GameManager.Instance.RegisterOnGameExit(GameEnded);
            }
        }

        public void OnPhotonInstantiate(PhotonMessageInfo info)
        {
            // Instantiation data is read by position, so the index order must match exactly what
            // the instantiating client packs.
            var initData = photonView.InstantiationData;

            int playerID = (int)initData[0];
            bool isHuman = (bool)initData[6];
            int onlineID = (int)initData[8];

            // Copies the cosmetic set and alternate colour into the menu info, because Setup later
            // reads them back through GetMenuInfoByID to dress the character.
            MenuPlayerInfo pInfo = PlayerManager.GetMenuInfoByID(playerID);
            if(pInfo != null)
            {
                pInfo.m_SpawnData.m_SetID = (int)initData[9];
                pInfo.m_SpawnData.m_AlternateColorID = (int)initData[10];
                pInfo.m_OnlineID = onlineID;
            }

            // Only non-master clients build the player here. The master does its setup elsewhere
            // and only needs the renderer list that SetVisibility walks.
            if (!OnlineManager.IsMaster)
            {                
                int colorScheme = (int)initData[1];

                TeamID team = (TeamID)initData[7];
                
                // The roster is loaded before the character index in slot 3 is looked up.
                CharacterSelector.LoadRoster();

                MenuPlayerInfo playerInfo = new MenuPlayerInfo(playerID, colorScheme, new SpawnData(), isHuman, team, onlineID);
                
                PlayerManager.AddNeededPlayerComponent(gameObject, playerInfo, false);

                Setup(playerID, colorScheme, (int)initData[2], 
                       CharacterSelector.GetCharacterDataAt((int)initData[3]),
                       (Vector3)initData[4], (Quaternion)initData[5], isHuman, team, onlineID);

                // NOTE: Setup is done in AIPlayerSpawner when master
                if(!isHuman)
                {
                    AIBehaviour behaviour = GetComponent<AIBehaviour>();
                    behaviour.Setup(m_PlayerID, m_TeamID);
                    behaviour.SetupAIData(SceneSingleton<LevelManager>.Instance.CurrentAIData);
                }

                // Registers this client's copy in the in-game list. When every expected player
                // exists, player creation is started.
                PlayerManager.AddInGamePlayer(this);

                //If teams add player
                if (TeamLevelManager.Exists())
                {
                    TeamLevelManager.Instance.AddTeamPlayer(this, team);
                }
                
                if (PlayerManager.AreAllPlayersSpawned())
                {
                    PlayerManager.Instance.StartPlayerCreation();
                }
            }
            else
            {
                m_Renderers = GetComponentsInChildren<Renderer>();
            }

            // The client whose online ID matches asks for ownership of a human player. On every
            // other client the copy is driven by synchronised state, so its own gravity is
            // switched off.
            if(onlineID == OnlineManager.OnlineID)
            {
                if (isHuman)
                    photonView.RequestOwnership();
            }
            else
            {
                //NOTE: Gravity dissabled atm
                m_RigidBody.useGravity = false;
            }
            
            // Every copy starts hidden and kinematic with its colliders off until a spawn or
            // respawn sequence shows it.
            SetVisibility(false, false, false);
        }

        private void OnDestroy()
        {   
            if(GameManager.Exists())
                GameManager.Instance.UnregisterOnGameExit(GameEnded);

            if(m_BodyCollider != null)
            {
                // Accessing Collider.material in EnableBodyFriction makes a per-collider copy of
                // the physics material, so that copy is destroyed here with the player.
                Destroy(m_BodyCollider.material);
            }

            if(PoolManager.Exists())
            {
                if (m_NumberIndicator != null)
                {
                    m_NumberIndicator.DespawnRanking();
                    PoolManager.Instance.Despawn(m_NumberIndicator.gameObject);
                }

                if(m_PlayerIndicator != null)
                {
                    // The indicator may have been deactivated on death in round modes, and it is
                    // switched back on before going back to the pool.
                    m_PlayerIndicator.SetActive(true);
                    PoolManager.Instance.Despawn(m_PlayerIndicator);
                }
            }
        }        

        private void Update()
        {
            //If not setup, don't run update code
            if (!m_IsSetup)
                return;
 
            //Check top down rotation on Update
            if (transform.eulerAngles.x < -0.5f || transform.eulerAngles.x > 0.5f || transform.eulerAngles.z < -0.5f || transform.eulerAngles.z > 0.5f)
            {
                //Fix the player's rotation at all times to avoid weird axis and physics rotation
                Vector3 rotation = transform.eulerAngles;
                rotation.x = 0;
                rotation.z = 0;
                transform.rotation = Quaternion.Euler(rotation);
            }
            
            // Read once and used in both the owner and the remote branch to decide whether to
            // check for the end of a taunt.
            bool isTaunting = m_Animator.GetCurrentAnimatorStateInfo(0).IsName(TAUNT_STATE_NAME);
            
            if(!OnlineManager.IsConnected || photonView.IsMine)
            {   
                //Check out of bounds (in the water)
                if (m_IsAlive && transform.position.y < LevelManager.WaterLevelPlayerOffset)
                {
                    if(OnlineManager.IsConnected)
                    {
                        if(photonView.IsMine)
                        {
                            // Cleared before sending the RPC so the following frames do not send
                            // the death again while the RPC is still in transit.
                            m_IsAlive = false;
                            photonView.RPC(REMOTE_DEATH, RpcTarget.All);
                        }
                    }
                    else
                    {
                        //NOTE: InBundle & Offline
                        Death();
                    }
                    return;
                }

                //Check and start/stop taunt
                if (m_Control.GetTauntButtonDown)
                {
                    // A taunt press is honoured only while alive and during the intro or the game
                    // itself. Otherwise a running taunt is only checked for an end.
                    if(m_IsAlive && (GameManager.IsInIntroState || GameManager.IsInGameState))
                    {
                        m_NumberIndicator.PlayTaunt();
                        Taunt();
                    }
                }
                else if (isTaunting)
                {
                    CheckTauntStop();
                }

                //Reset stuck in environment timer while on ground
                if(m_IsTouchingGround)
                    m_StuckEnvironmentTimer = 0;

                Vector3 sV;
                // Airborne and alive: check for being wedged in scenery and for the fall scream.
                if (!m_IsTouchingGround && m_IsAlive)
                {
                    //Stuck check
                    sV = m_RigidBody.velocity;

                    // Example: a velocity of (0.05, 0, 0.05) has squared magnitude 0.005, which
                    // just counts as stuck.
                    if (sV.sqrMagnitude <= STUCK_IN_ENVIRONMENT)
                    {
                        m_StuckEnvironmentTimer -= Time.deltaTime;
                        if (m_StuckEnvironmentTimer <= 0)
                        {
                            m_StuckEnvironmentTimer = STUCK_ENVIRONMENT_TIME;
                            // A random horizontal direction scaled to 15, plus 30 upward, applied
                            // as an instant velocity change at the root bone to pop the body free.
                            sV = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(-1f, 1f));
                            Vector3 push = sV.normalized * 15f;
                            push.y = 30f;
                            m_RigidBody.AddForceAtPosition(push, m_CharacterBones.GetBoneData(BoneID.Root).m_Transform.position, ForceMode.VelocityChange);
                        }
                    }
                    
                    //Fall scream check
                    if (transform.position.y <= -0.9f && m_LastY > -0.9f)
                    {
                        WwiseManager.Play(m_CharacterData.m_FallScream, gameObject);
                    }
                }
                else if (!m_IsBelowGround)
                {
                    m_EdgeStuckTimer -= Time.deltaTime;
                    if (m_EdgeStuckTimer <= 0)
                    {
                        m_EdgeStuckTimer = EDGE_STUCK_TIME;
                        sV = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(-1f, 1f));
                        Vector3 push = sV.normalized * 2f;
                        m_RigidBody.AddForceAtPosition(push, m_CharacterBones.GetBoneData(BoneID.Root).m_Transform.position, ForceMode.VelocityChange);
                    }
                }
                else
                {
                    m_EdgeStuckTimer = 0;
                }
            }
            else
            {
                //NOTE: Non taunt TO BE seen!
                if (isTaunting)
                {
                    CheckTauntStop();
                }
            }

            // Stored on all clients after the branches above, so the fall scream comparison sees
            // last frame's height.
            m_LastY = transform.position.y;
            
            //Check invulnerability timer
            if (m_InvulnerabilityTimer > 0.0f)
            {
                float prevInvTimer = m_InvulnerabilityTimer;
                m_InvulnerabilityTimer -= Time.deltaTime;

                // With a 2-second timer, the shield's OUT trigger fires on the frame the timer
                // drops from above 1 to 1 or below, about one second before protection ends.
                if(m_InvulnerabilityShieldFX != null && m_InvulnerabilityTimer <= 1.0f && prevInvTimer > 1.0f)
                {
                    m_InvulnerabilityShieldFX.GetComponent<Animator>().SetTrigger("OUT");
                }

                if (m_InvulnerabilityTimer <= 0.0f)
                {
                    SetInvulnerabilty(false);
                }                
            }
        }

        //The basic movement logic will use Fixed Update and lerp values to create smootheness
        private void FixedUpdate()
        {
            // While players are locked during intro or gameplay, Move is still called with the
            // control direction and both flags false, before the grounded and CanMove checks
            // below.
            if (PlayerManager.PlayersLocked)
            {
                if(GameManager.IsInIntroState || GameManager.IsInGameState)
                {
                    m_MoveController.Move(m_Control.Direction, false, false);
                }
            }            

            //Check if player is touching ground
            if(!m_IsTouchingGround)
            {
                //NOTE: Only apply on permitted client
                if(!OnlineManager.IsConnected || photonView.IsMine)
                {
                    // If Physics.gravity.y were -9.81, this would add about -122.6 units per
                    // second squared on top of the rigidbody's own gravity.
                    Vector3 gravity = Physics.gravity.y * GRAVITY_SCALE * Vector3.up;
                    m_RigidBody.AddForce(gravity, ForceMode.Acceleration);
                }
            }
            else if (CanMove)
            {
                //Only move when not stunned
                if (!IsStunned && !m_IsDashing)
                    m_MoveController.Move(m_Control.Direction, m_IsTouchingGround, true);
                
                //Doesn't need accurate values
                if (transform.position.y <= 1f)
                {
                    //If it doesnt have a ground below, it shouldnt reset sidecollision checks or block forces
                    //Doesn't need accurate values
                    m_IsBelowGround = Physics.Raycast(transform.position + Vector3.up * 0.5f, Vector3.down, out RaycastHit hit, 5f, ProjectUtils.GROUND);
                    
                    if(m_IsBelowGround)
                    {
                        m_IsOnIce = hit.collider.tag == ProjectUtils.ICE_TAG;
                    }
                    else
                    {
                        m_IsOnIce = false;
                    }
                }
                else
                {
                    m_IsBelowGround = true;
                }
            }
            
            //Only when alive & visible
            if (m_IsAlive && m_IsVisible)
            {                        
                if (m_IsTouchingGround)
                {
                    //Only execute when on ground
                    if(m_Animator.GetBool(FALLING_BOOL_KEY))
                    {
                        m_Animator.SetBool(FALLING_BOOL_KEY, false);

                        // Landing restores the legs layer unless the character uses the
                        // alternative legs layer or is stunned; OnStun and CheckTauntStop manage
                        // it in those cases.
                        if(!m_UseAlternativeLegsLayer && !m_IsStunned)
                        {
                            m_Animator.SetLayerWeight(LEGS_LAYER, 1f);
                        }
                    }

                    bool isTaunting = m_Animator.GetCurrentAnimatorStateInfo(0).IsName(TAUNT_STATE_NAME);
                    
                    //Blow collider
                    m_BlowerCollider.enabled = !m_IsStunned && !isTaunting;
                    
                    //Lerped friction
                    if (m_IsOnIce)
                    {
                        float iceMove = ICE_MOVE_SPEED;
                        float iceDrag = ICE_DRAG;

                        // Hard-difficulty AI gets both ice factors scaled by 1.25: 0.45 becomes
                        // 0.5625 and 0.4 becomes 0.5.
                        if (!m_IsHuman && Singleton<DifficultyManager>.Instance.IsHard)
                        {
                            iceMove *= 1.25f;
                            iceDrag *= 1.25f;
                        }

                        // Body friction is zeroed on ice, so sliding comes from the movement
                        // multipliers rather than from contact friction.
                        EnableBodyFriction(false);
                        SetIceMultiplier(iceMove);
                        SetDragMultipler(iceDrag);

                        if (m_OnWalkingOnIce != null)
                        {
                            m_OnWalkingOnIce(true, iceDrag);
                        }
                    }
                    else
                    {
                        // Off ice, every multiplier returns to 1 and the original friction is
                        // restored on every grounded step.
                        EnableBodyFriction(true);
                        SetIceMultiplier(1f);
                        SetDragMultipler(1f);
                        if (m_OnWalkingOnIce != null)
                        {
                            m_OnWalkingOnIce(false, 1f);
                        }
                    }
                }
                else if (!m_IsTouchingGround)
                {
                    //Only execute while not on ground
                    if(!m_Animator.GetBool(FALLING_BOOL_KEY))
                    {
                        m_Animator.SetBool(FALLING_BOOL_KEY, true);
                        
                        if(!m_UseAlternativeLegsLayer)
                        {
                            m_Animator.SetLayerWeight(LEGS_LAYER, 0f);
                        }
                    }
                    
                    //Blow collider
                    m_BlowerCollider.enabled = false;
                }

                if (m_OnTouchGround != null && m_IsTouchingGround)
                {
                    m_OnTouchGround(false);
                }
                // Cleared at the end of every physics step while alive and visible. The feet
                // trigger's stay callback, which Unity runs after FixedUpdate in the same step,
                // sets it back, so it reads true only while contact continues.
                m_IsTouchingGround = false;
            }
        }

        private void SetInvulnerabilty(bool i_Invulnerable)
        {
            if (m_OnInvulnerable != null)
                m_OnInvulnerable(i_Invulnerable);

            if (i_Invulnerable)
            {
                //Add timer to spawn protection time
                m_InvulnerabilityTimer = SceneSingleton<LevelManager>.Exists() ? SceneSingleton<LevelManager>.Instance.InvulnerabilityTime : 2f;

                m_InvulnerabilityShieldFX = FXManager.Instance.Spawn(INVINCIBILITY_SHIELD, m_CharacterBones);
            }
            else
            {
                ResetInvulnerability();
            }
        }

        private void ResetInvulnerability()
        {
            // -1 instead of 0 keeps the Update countdown branch from running again.
            m_InvulnerabilityTimer = -1f;

            // Turns every cached renderer back on, in case the player was hidden while protection
            // was cleared.
            foreach (Renderer renderer in m_Renderers)
            {
                renderer.enabled = true;
            }

            if(m_InvulnerabilityShieldFX != null)
            {
                PoolManager.Instance.Despawn(m_InvulnerabilityShieldFX);
                m_InvulnerabilityShieldFX = null;
            }
        }

        public void SetDragMultipler(float i_Multiplier)
        {
            m_MoveController.SetDragMultiplier(i_Multiplier);
        }

        public void SetIceMultiplier(float i_Multiplier)
        {
            m_MoveController.SetIceMultiplier(i_Multiplier);
        }

        public void SetSpeedMultiplier(float i_Multiplier)
        {
            m_MoveController.SetSpeedMultiplier(i_Multiplier);
        }

        //Public function to set initial properties
        public void Setup(int i_PlayerID, int i_ControllerID, int i_ColorScheme, CharacterData i_CharacterData, Vector3 i_StartPosition, Quaternion i_StartRotation, bool i_IsHuman = true, TeamID i_Team = TeamID.NONE, int i_OnlineID = -1)
        {
            // Marked first so Update starts running on the next frame, even though the rest of
            // this method wires the components in the order shown.
            m_IsSetup = true;
            // Unity appends "(Clone)" to instantiated objects, and the suffix is removed from the
            // name here.
            transform.name = transform.name.Replace("(Clone)", "");

            m_PlayerID = i_PlayerID;
            m_ControllerID = i_ControllerID;
            m_ColorScheme = i_ColorScheme;
            m_TeamID = i_Team;
            m_StartPosition = i_StartPosition;
            m_StartRotation = i_StartRotation;
            m_IsHuman = i_IsHuman;
            m_CharacterData = i_CharacterData;

            m_UseAlternativeLegsLayer = i_CharacterData.UseAlternativeLegsLayer;

            m_Control = GetComponent<BaseControl>();
            
            // Captured before Spawn, whose EnableBodyFriction call is the first place in this
            // class that touches the collider's material copy.
            m_InitialDynamicFriction = m_BodyCollider.sharedMaterial.dynamicFriction;
            m_InitialStaticFriction = m_BodyCollider.sharedMaterial.staticFriction;
            m_InitialPMCombine = m_BodyCollider.sharedMaterial.frictionCombine;

            if(i_Team != TeamID.NONE)
            {
                // In team modes the body collider moves to the team's layer.
                m_BodyCollider.gameObject.layer = TeamIDHelper.GetTeamLayer(m_TeamID);
            }

            //Ranking number
            if (FXManager.Exists())
            {
                // The player label is created only when the FX manager exists. Later calls such as
                // PlayTaunt, PlayRespawnSequence and SetRankingGO use it without a null check.
                m_NumberIndicator = FXManager.Instance.Spawn(PLAYER_LABEL, IndicatorIDContainer).GetComponent<PlayerIndicator>();
                m_NumberIndicator.DespawnRanking();
                m_NumberIndicator.Setup(Camera.main.transform, m_PlayerID, m_ColorScheme, i_IsHuman);
                m_NumberIndicator.GetComponent<PoolRendererReset>().LockSetup();
            }

            m_MoveController.Setup(GetStats.m_Speed);

            m_RigidBody.mass = RIGIDBODY_MASS;

            // The first Spawn places the player at the start transform without spawn protection,
            // because m_InitialSpawn is still true.
            Spawn();
            
            GetComponent<Stun>().Setup(PlayerID, m_ControllerID, i_CharacterData.UseAlternativeLegsLayer);

            Aspire aspire = GetComponent<Aspire>();
            aspire.Setup(PlayerID, GetStats.m_AspireData);
            // Stops the aspire collider from colliding with this player's own body.
            Physics.IgnoreCollision(aspire.AspireCollider, m_BodyCollider);

            GetComponent<AddBlowForcePlayer>().SetResistance(GetStats.m_Resistance);

            // Feet contact arrives through the child PhysicsEvent's trigger stay, which keeps
            // m_IsTouchingGround true for FixedUpdate.
            GetComponentInChildren<PhysicsEvent>().m_OnTriggerStay += OnFeetCheck;

            Blow blow = GetComponent<Blow>();
            blow.Setup(PlayerID, m_ColorScheme, m_Control, GetStats.m_BlowData, i_CharacterData.UseAlternativeLegsLayer);
            blow.SetSounds(m_CharacterData.m_ChargeSound);
            
            Dash dash = GetComponent<Dash>();
            dash.Setup(PlayerID, m_ColorScheme, m_Control);
            dash.m_OnDash += OnDash;

            // Reads the menu info for this player; the SpawnData fields set in OnPhotonInstantiate
            // decide the alternate colour and equipped set below.
            MenuPlayerInfo pInfo = PlayerManager.GetMenuInfoByID(m_PlayerID, true, true);

            AssetBundle aB = null;

            ShopAlternateColorData.SetupCharacter(GetComponent<CharacterVisuals>(),
                                                  m_CharacterData.GetAlternateSkin(i_ColorScheme),
                                                  ShopManager.GetColorDataAt(pInfo.m_SpawnData.m_AlternateColorID, ref aB),
                                                  GetComponent<CharacterBones>().GetBoneData(BoneID.Spine).m_Transform,
                                                  ProjectUtils.PLAYER_VALUE);
            
            // A bundle opened by the colour lookup is unloaded with false, which frees the bundle
            // but keeps the objects already loaded from it.
            if (aB)
            {
                aB.Unload(false);
            }
            
            //NOTE: For ONLINE equip items
            if (pInfo.m_SpawnData.m_SetID != -1)
            {
                List<GameObject> items = ShopManager.GetSetModels(pInfo.m_SpawnData.m_SetID, OnlineManager.IsConnected && !pInfo.IsMine);
                
                for (int i = 0; i < items.Count; ++i)
                {
                    // Each cosmetic is instantiated, its renderers are put on the player layer,
                    // and it is attached to the character bones.
                    GameObject handler = Instantiate(items[i]);
                    foreach(Renderer renderer in handler.GetComponentsInChildren<Renderer>())
                        renderer.gameObject.layer = ProjectUtils.PLAYER_VALUE;
                    
                    var custom = handler.GetComponent<CustomizationItem>();
                    custom.AttachToBone(m_CharacterBones);
                }
            }
            
            //Set owner to wwise emitter
            AkGameObj wwiseGameObj = gameObject.AddComponent<AkGameObj>();
            // Adds the Wwise emitter so character sounds play from this object with environment
            // effects.
            wwiseGameObj.isEnvironmentAware = true;
            wwiseGameObj.SetupEnvironment();

            // Collected after the cosmetics are attached, so visibility toggles and
            // invulnerability resets also cover the set items.
            m_Renderers = GetComponentsInChildren<Renderer>();

            if (m_OnSetup != null)
            {
                m_OnSetup(this);
            }
        }

        public void SetPlayerItemComponent(PlayerGameScore i_PlayerItem)
        {
            m_PlayerItem = i_PlayerItem;
        }

        /// <summary>
        /// Stops the move controller and zeroes both linear and angular velocity.
        /// </summary>
        public void StopMovement()
        {
            m_MoveController.Stop();
            m_RigidBody.velocity = Vector3.zero;
            m_RigidBody.angularVelocity = Vector3.zero;
        }

        /// <summary>
        /// i_Death marks the player dead and, unless a stun animation is to be played, reports the
        /// death with the player ID. i_PlayStunAnim plays a stun instead of hiding the body and
        /// skips the animator reset at the end.
        /// </summary>
        public void PlayRespawnSequence(bool i_Death = true, bool i_PlayStunAnim = false)
        {
            if (i_Death)
            {
                if (!i_PlayStunAnim && m_OnDeath != null)
                {
                    m_OnDeath(m_PlayerID);
                }
                
                m_IsAlive = false;
            }

            StopMovement();
            
            m_PowerUpHandler.SetVisible(false);
            
            ResetInvulnerability();

            // Round modes do not respawn: the player leaves the camera unless the game is
            // complete, the settings manager is told, and the labels are hidden. This needs
            // SpawnIndicator to have run, since m_PlayerIndicator is used unchecked.
            if (SettingsManager.HasRounds)
            {
                if (!SettingsManager.GameCompleted)
                {
                    CameraHelper.RemoveTarget(transform);
                }
                SettingsManager.OnPlayerDeath(m_PlayerID);
                
                m_NumberIndicator.ActivateRanking(false);
                m_NumberIndicator.gameObject.SetActive(false);
                m_PlayerIndicator.SetActive(false);
                
                if (!i_PlayStunAnim)
                {
                    SetVisibility(false, false, false);
                }
                else
                {
                    // The stun is started with player -1, a zero vector and the last flag set, so
                    // the body stays visible for the stun animation.
                    GetComponent<Stun>().OnStunStart(-1, Vector3.zero, false, true);
                }
                m_PowerUpHandler.StopCurrent();
            }
            else
            {
                StartRespawn();
            }

            if(!i_PlayStunAnim)
            {
                //Stop movement
                m_Animator.SetBool(FALLING_BOOL_KEY, false);
                // Puts the animator straight back into Walk on the base layer, with legs weight 0
                // for alternative-legs characters and 1 otherwise.
                m_Animator.SetLayerWeight(LEGS_LAYER, m_UseAlternativeLegsLayer ? 0f : 1f);
                m_Animator.CrossFade(WALK_BOOL_KEY, 0f, 0, 0f, 0f);
            }
        }

        public void StartRespawn()
        {
            // A dead player in round mode only rejoins the camera. Every other case stops
            // movement, marks the player dead and resets the visuals before the sequence runs.
            if (SettingsManager.HasRounds && !m_IsAlive)
            {
                CameraHelper.AddTarget(transform);
            }
            else
            {
                m_IsAlive = false;

                m_MoveController.Stop();
                m_RigidBody.velocity = Vector3.zero;
                m_RigidBody.angularVelocity = Vector3.zero;
                            
                m_PowerUpHandler.SetVisible(false);

                ResetInvulnerability();

                //Stop movement
                m_Animator.SetBool(FALLING_BOOL_KEY, false);
                m_Animator.SetLayerWeight(LEGS_LAYER, m_UseAlternativeLegsLayer ? 0f : 1f);
                m_Animator.CrossFade(WALK_BOOL_KEY, 0f, 0, 0f, 0f);
            }

            // RespawnSequence receives Spawn as its completion callback, so the player only comes
            // back alive when the sequence finishes.
            RespawnSequence.Play(this, m_StartPosition, Spawn, false);
        }

        //NOTE: So can be called by RPC even if init data has not been sent yet
        [PunRPC]
        private void Death()
        {
            // Runs the default full death: mark dead, report it and respawn or park depending on
            // the round setting.
            PlayRespawnSequence();
        }

        private void Spawn()
        {
            if (m_OnSpawn != null)
            {
                // Listeners run before the reset, so anything they read, such as the alive flag,
                // still has its pre-spawn value.
                m_OnSpawn();
            }

            //Stop movement
            m_Animator.SetBool(FALLING_BOOL_KEY, false);
            m_Animator.SetLayerWeight(LEGS_LAYER, m_UseAlternativeLegsLayer ? 0f : 1f);
            m_Animator.CrossFade(WALK_BOOL_KEY, 0f, 0, 0f, 0f);

            if (m_OnTouchGround != null && !m_IsTouchingGround)
            {
                m_OnTouchGround(true);
            }
            // Spawning counts as grounded, with the listener told only if the player was airborne.
            m_IsTouchingGround = true;

            transform.position = m_StartPosition;
            transform.rotation = m_StartRotation;
            
            m_IsAlive = true;
            // Treated as over ground until the next raycast, so no edge nudge fires right after
            // spawning.
            m_IsBelowGround = true;

            m_BlowerCollider.enabled = true;

            EnableBodyFriction(true);

            // Move and charge multipliers go back to 1 so a blow or power-up cut short by death
            // does not carry over.
            m_MoveController.SetMoveMultiplier(1f);
            m_MoveController.SetChargeMultiplier(1f);
            
            m_PowerUpHandler.SetVisible(true);

            // Every spawn after the first grants protection and taunts the label. The ranking is
            // shown only outside team mode.
            if (!m_InitialSpawn)
            {
                SetInvulnerabilty(true);
                m_NumberIndicator.PlayTaunt();

                if (!Singleton<GameModeManager>.Instance.IsTeamMode)
                {
                    m_NumberIndicator.ActivateRanking(true);
                }
            }
            else
            {
                m_InitialSpawn = false;
            }
        }

        public void UpdateStartPosition(Vector3 i_Position)
        {
            m_StartPosition = i_Position;
        }
        
        /// <summary>
        /// Parents the item to the spine bone at its equipped offset and turns its first child 15
        /// degrees in yaw, so the item needs at least one child. It is recorded as equipped even if
        /// no bones component is found.
        /// </summary>
        public void AttachToBack(BaseEquipable i_BaseEquipable)
        {
            CharacterBones cB = GetComponent<CharacterBones>();

            if (cB != null)
            {
                i_BaseEquipable.transform.SetParent(cB.GetBoneData(BoneID.Spine).m_Transform);
                i_BaseEquipable.transform.localPosition = i_BaseEquipable.EquippedOffset;
                i_BaseEquipable.transform.localRotation = Quaternion.identity;
                i_BaseEquipable.transform.GetChild(0).localRotation = Quaternion.Euler(Vector3.up * 15);
            }

            m_CurrentEquipped = i_BaseEquipable;

            // When the item resets, OnItemReset unregisters itself and clears the slot, so a reset
            // item is never kept as equipped.
            m_CurrentEquipped.RegisterOnReset(OnItemReset);
        }

        private void OnItemReset()
        {
            m_CurrentEquipped.UnregisterOnReset(OnItemReset);
            m_CurrentEquipped = null;
        }

        private void GameEnded()
        {
            //Stop all possible movement
            m_Control.CancelBlow();
            m_MoveController.Stop();
        }

        private void OnBlowStart()
        {
            //If no speed up, charge changes speed
            if (!m_PowerUpHandler.HasPowerUp(PowerUpData.PowerUpType.SpeedUp))
            {
                m_MoveController.SetChargeMultiplier(GetStats.m_ChargeMoveMultiplier);
            }
        }

        private void OnBlowEnd(float i_NormalizedChargeTime, float inputChargeTime)
        {
            //Compute ice recoil and resume normal speed
            if (m_IsOnIce)
            {
                float forceUp = m_PowerUpHandler.HasPowerUp(PowerUpData.PowerUpType.ForceUp) ? 1.25f : 1f;

                // Example: an input charge of 1.0 is clamped to 0.65. With ForceUp absent and
                // NormalizedForce 0.5, the recoil is 105 × 0.65 × 1 × 0.15 ≈ 10.24.
                inputChargeTime = Mathf.Clamp(inputChargeTime, 0.3f, 0.65f);
                m_RigidBody.AddForce(-transform.forward * ICE_RECOIL_FORCE * inputChargeTime * forceUp * ((m_CharacterData.NormalizedForce + 1) * 0.1f), ForceMode.VelocityChange);
            }

            //If has no speed up
            if (!m_PowerUpHandler.HasPowerUp(PowerUpData.PowerUpType.SpeedUp))
            {
                m_MoveController.SetChargeMultiplier(1f);
            }
        }

        public void SetLastPlayerInteractable(int i_LastPlayerID)
        {
            // Interactables credit their owner as a player, but not as a force zone, so the rule
            // below can ignore them once someone already pushed.
            SetLastPlayer(i_LastPlayerID, true, false);
        }

        private void SetLastPlayer(int i_LastPlayerID, bool i_IsPlayer)
        {
            // Tags and force-zone stays both arrive here and are forwarded as player and
            // force-zone credit.
            SetLastPlayer(i_LastPlayerID, true, true);
        }

        private void SetLastPlayer(int i_LastPlayerID, bool i_IsPlayer, bool i_IsForceZone)
        {
            // Credit to oneself, or to ID -1, is ignored.
            if (i_IsPlayer && i_LastPlayerID != m_PlayerID && i_LastPlayerID != -1)
            {
                //NOTE: Should not trigger this round if is normal blow
                if (m_PlayerItem == null || (!i_IsForceZone && m_PlayerItem.LastPushingPlayer != -1))
                    return;

                if (m_PlayerItem != null)
                {
                    m_PlayerItem.SetLastPlayer(i_LastPlayerID, i_IsForceZone);
                }
            }
        }

        private void EnableBodyFriction(bool i_Enable)
        {
            float dF = m_InitialDynamicFriction;
            float sF = m_InitialStaticFriction;
            PhysicMaterialCombine sPM = m_InitialPMCombine;

            //Set body friction to 0
            m_BodyCollider.material.dynamicFriction = i_Enable ? dF : 0f;
            m_BodyCollider.material.staticFriction = i_Enable ? sF : 0f;
            m_BodyCollider.material.frictionCombine = i_Enable ? sPM : PhysicMaterialCombine.Minimum;
        }

        public void RemoteReceivePowerUp(string i_DataName, int i_PhotonID)
        {
            // Sent buffered through the server, so every client, including the sender, applies the
            // power-up and players joining later receive it too.
            photonView.RPC(REMOTE_RECEIVE_POWERUP, RpcTarget.AllBufferedViaServer, i_DataName, i_PhotonID);
        }

        [PunRPC]
        private void ReceivePowerUp(string i_DataName, int i_PhotonID)
        {
            // Loads the power-up asset by name from Resources/Powerups, so the name must match an
            // asset there on every client.
            ReceivePowerUp(Resources.Load<PowerUpData>("Powerups/" + i_DataName));

            //If master, destroy the item
            if(OnlineManager.IsMaster)
            {
                //NOTE: Only, if the destroyer is master, destroy the View
                PhotonView view = PhotonView.Find(i_PhotonID);
                
                if(view != null)
                {
                    PowerUpItem item = view.GetComponent<PowerUpItem>();
                    if(item != null)
                    {
                        SceneSingleton<PowerUpSpawner>.Instance.OnDespawn(item);
                        Spawner.Destroy(view.gameObject);
                    }
                }
            }
        }

        //Function called by PowerUpsHandler to receive powerup paramethers and actions
        public void ReceivePowerUp(PowerUpData i_Data)
        {
            m_PowerUpHandler.ReceivePowerUp(i_Data);
        }

        /// <summary>
        /// Stun changes drop the legs layer for alternative-legs characters. Starting a stun stops
        /// movement and plays the stun scream.
        /// </summary>
        private void OnStun(bool i_IsStunned, int i_PlayerID)
        {
            if(m_UseAlternativeLegsLayer)
            {
                m_Animator.SetLayerWeight(LEGS_LAYER, 0);
            }

            m_IsStunned = i_IsStunned;
            if (i_IsStunned)
            {
                m_MoveController.Stop();
                WwiseManager.Play(m_CharacterData.m_StunScream, gameObject);
            }
        }

        /// <summary>
        /// Called on every trigger stay of the feet check. Listeners hear only the change to
        /// grounded, and the flag is cleared again in FixedUpdate.
        /// </summary>
        private void OnFeetCheck(Collider other)
        {
            if (m_OnTouchGround != null && !m_IsTouchingGround)
            {
                m_OnTouchGround(true);
            }
            m_IsTouchingGround = true;
        }

        private void OnDash(bool i_Dash)
        {
            m_IsDashing = i_Dash;
        }

        /// <summary>
        /// i_Delay waits 0.85 seconds before the label taunt. i_PlayAnim also tries the character
        /// taunt, and i_PlayScoreSound swaps the taunt sound for the score sound.
        /// </summary>
        public void PlayTaunt(bool i_PlayAnim = false, bool i_Delay = false, bool i_PlayScoreSound = false)
        {
            if (i_Delay)
            {
                StartCoroutine(PlayTauntDelayed(i_PlayAnim, i_PlayScoreSound));
            }
            else
            {
                m_NumberIndicator.PlayTaunt();

                if (i_PlayAnim)
                {
                    Taunt(i_PlayScoreSound);
                }
            }
        }

        private IEnumerator PlayTauntDelayed(bool i_PlayAnim = false, bool i_PlayScoreSound = false)
        {
            yield return new WaitForSeconds(0.85f);

            m_NumberIndicator.PlayTaunt();

            if (i_PlayAnim)
            {
                Taunt(i_PlayScoreSound);
            }
        }

        private void Taunt(bool i_PlayScoreSound = false)
        {
            // Taunting starts only from the Walk state and only with almost no stick input
            // (magnitude under 0.1) or while players are locked. The legs layer is zeroed so the
            // whole body animates.
            if (m_Animator.GetCurrentAnimatorStateInfo(0).IsName(WALK_STATE_NAME))
            {
                if (m_Control.Direction.sqrMagnitude < 0.01f || PlayerManager.PlayersLocked)
                {
                    WwiseManager.Play(i_PlayScoreSound ? m_CharacterData.m_ScoreSound : m_CharacterData.m_TauntSound, gameObject);

                    m_Animator.SetTrigger(TAUNT_HASH);
                    m_Animator.SetLayerWeight(LEGS_LAYER, 0);
                }
            }
        }

        private void CheckTauntStop()
        {
            // Skipped during a transition so a taunt just entered is not cut short in the same
            // frame.
            if (!m_Animator.IsInTransition(0))
            {
                bool useLayer = false;

                // When players are free, a taunt is interrupted in priority order: blow button to
                // charging, stun to stunned, then movement input to walk.
                if (!PlayerManager.PlayersLocked)
                {
                    if (m_Control.GetBlowButton)
                    {
                        m_Animator.CrossFade(CHARGING_HASH, 0.1f, 0, 0f);
                        useLayer = true;
                    }
                    else if (m_IsStunned)
                    {
                        m_Animator.CrossFade(STUNNED_HASH, 0.0f, 0, 0f);
                        useLayer = true;
                    }
                    else if (m_Control.Direction.sqrMagnitude > 0.01f)
                    {
                        m_Animator.CrossFade(WALK_BOOL_KEY, INVULNERABILITY_BLINK_TIME, 0, 0f);
                        useLayer = true;
                    }
                }

                // Once the taunt is 95% through, it blends back to Walk even while players are
                // locked.
                if (m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.95f)
                {
                    m_Animator.CrossFade(WALK_BOOL_KEY, INVULNERABILITY_BLINK_TIME, 0, 0f);
                    useLayer = true;
                }

                // The legs layer comes back only after one of the cross-fades above, and never for
                // alternative-legs characters.
                if (useLayer && !m_UseAlternativeLegsLayer)
                {
                    m_Animator.SetLayerWeight(LEGS_LAYER, 1);
                }
            }
        }

        public void SpawnIndicator()
        {
            // Takes an indicator from the pool at the player's position and colours it by team
            // when the player has one, otherwise by colour scheme.
            m_PlayerIndicator = Singleton<PoolManager>.Instance.Spawn(INDICATOR, transform.position).gameObject;

            Indicator indicator = m_PlayerIndicator.GetComponent<Indicator>();
            Color col = m_TeamID == TeamID.NONE ? AT.ColorScheme.GetColor(m_ColorScheme) : AT.ColorScheme.GetTeamColor(m_TeamID);
            Color sCol = m_TeamID == TeamID.NONE ? AT.ColorScheme.GetSecondaryColor(m_ColorScheme) : AT.ColorScheme.GetTeamSecondaryColor(m_TeamID);
            indicator.Setup(transform, col, sCol);
        }

        public void SetVisibility(bool i_IsVisible, bool i_OnlyGeo = true, bool i_IgnoreBodyCol = false)
        {
            m_IsVisible = i_IsVisible;
            
            //NOTE: This is currently used to freeze position and don't move. It will be use for doing it better.
            m_RigidBody.collisionDetectionMode = i_IsVisible ? CollisionDetectionMode.ContinuousSpeculative : CollisionDetectionMode.Discrete;
            m_RigidBody.isKinematic = !i_IsVisible;

            // With i_OnlyGeo, sprite renderers keep their state and only the other renderers
            // change.
            for (int i = 0; i < m_Renderers.Length; ++i)
                if (!i_OnlyGeo || m_Renderers[i] as SpriteRenderer == null)
                    m_Renderers[i].enabled = i_IsVisible;

            // Hiding also turns off the feet check, so OnFeetCheck cannot report ground while
            // hidden.
            m_PlayerCheck.enabled = i_IsVisible;

            //NOTE: Is this ever true? Just for online?
            if(!i_IgnoreBodyCol)
                m_BodyCollider.enabled = i_IsVisible;
            
            m_BlowerCollider.enabled = i_IsVisible;

            // Showing the player brings back indicators that a round-mode death switched off;
            // nothing happens before SpawnIndicator has run.
            if (i_IsVisible && m_PlayerIndicator != null && !m_PlayerIndicator.activeSelf)
            {
                if(m_NumberIndicator != null)
                {
                    m_NumberIndicator.gameObject.SetActive(true);
                }
                
                m_PlayerIndicator.SetActive(true);
            }
        }

        public void PlayFireReaction()
        {
            WwiseManager.Play(m_CharacterData.m_FireReaction, gameObject);
        }

        public void SetRankingGO(bool i_Set)
        {
            m_NumberIndicator.SetRankingGO(i_Set);
        }
        
        public void InGameJoin(int i_ControllerID)
        {
            // DestroyImmediate removes the AI components at once, so the human control added below
            // is the only control in place for the lookups that follow.
            DestroyImmediate(GetComponent<AIBehaviour>());
            DestroyImmediate(GetComponent<AIControl>());
            // NOTE: AI Delete side effects: Blow and Dash comps

            // AI ~> Human
            m_ControllerID = i_ControllerID;
            
            m_IsHuman = true;
            
            HumanControl humanControl = gameObject.AddComponent<HumanControl>();
            humanControl.Setup(i_ControllerID);
            
            // Blow and Dash are pointed at the new control, because they hold the control they
            // received in Setup.
            GetComponent<Blow>().SetControl(humanControl);
            GetComponent<Dash>().SetControl(humanControl);

            // PlayerGameScore
            if(m_PlayerItem != null)
            {
                m_PlayerItem.UpdateIsMine(true);
            }

            m_Control = humanControl;

            PlayerManager.SwapCPUToPlayer(m_PlayerID, i_ControllerID);
            SceneSingleton<LevelManager>.Instance.JoinIn(this);
            
            m_NumberIndicator.SetAsHuman(true, true);
            
            // The joining player respawns where they stand, and the label taunts when the sequence
            // finishes.
            RespawnSequence.Play(this, transform.position, JoinInRespawnDone, true);
        }

        /// <summary>
        /// Reverses InGameJoin: the human control goes, an AI control takes over Blow and Dash, and
        /// the menu info is swapped to CPU.
        /// </summary>
        public void InGameDropOut()
        {
            DestroyImmediate(GetComponent<HumanControl>());

            m_ControllerID = -1;

            m_IsHuman = false;

            AIControl AIControl = gameObject.AddComponent<AIControl>();
            
            GetComponent<Blow>().SetControl(AIControl);
            GetComponent<Dash>().SetControl(AIControl);

            // PlayerGameScore
            if(m_PlayerItem != null)
            {
                m_PlayerItem.UpdateIsMine(false);
            }

            m_Control = AIControl;

            // Setups player info as AI (if connected updates online id)
            MenuPlayerInfo mPInfo = PlayerManager.SwapPlayerToCPU(m_PlayerID);

            // NOTE: Needs to be updated locally
            PlayerManager.AddNeededPlayerComponent(gameObject, mPInfo, true);

            // The AI behaviour is set up with the player ID, the team and the level's current AI
            // data, as in the non-master branch of OnPhotonInstantiate.
            AIBehaviour behaviour = GetComponent<AIBehaviour>();
            behaviour.Setup(m_PlayerID, m_TeamID);
            behaviour.SetupAIData(SceneSingleton<LevelManager>.Instance.CurrentAIData);
            
            m_NumberIndicator.SetAsHuman(false, true);

            SceneSingleton<LevelManager>.Instance.DropOut(this);
        }

        private void JoinInRespawnDone()
        {
            m_NumberIndicator.PlayTaunt();
        }

        public override void OnPlayerLeftRoom(Photon.Realtime.Player i_OtherPlayer)
        {
            // The owned view is handed to the master client when the actor that left matches this
            // client's online ID and is not the master.
            if (i_OtherPlayer.ActorNumber == OnlineManager.OnlineID && photonView.IsMine && !i_OtherPlayer.IsMasterClient)
            {
                //NOTE: Changes Ownership before RPC is called!! (By MASTER)
                photonView.TransferOwnership(PhotonNetwork.MasterClient);
            }
            
            // The base callback runs after the ownership transfer.
            base.OnPlayerLeftRoom(i_OtherPlayer);
        }
    }
}
