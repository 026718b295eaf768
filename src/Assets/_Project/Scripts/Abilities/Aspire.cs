/*
 * Lets a character suck physics objects toward itself while its Blow component is blowing, hold
 * one captured rigidbody at a point near a bone, and launch it forward when blowing stops. Blow
 * start and end events lead to StartAspire and ReleaseStuckObject; online, only the owner raises
 * them and sends them as Photon RPCs to every client, and offline they are called directly. While
 * a force zone exists, the owning instance scans a box in front of the character each frame and
 * either captures what it finds or combines it with the held object. Remote copies only pull the
 * held object along. Values passed to Setup size the zone and its force.
 */
using Photon.Pun;
using System.Collections;
using UnityEngine;

using System;
using Random = UnityEngine.Random;

[Group("Gameplay", int.MaxValue, int.MaxValue, 1.0f, 1.0f, 1.0f)]
public class Aspire : MonoBehaviourPun
{
    /// <summary>
    /// Bound in degrees for the random X and Y tilt of a held object; the Z angle is drawn from 0
    /// to 360 instead.
    /// </summary>
    private const float RANDOM_EULER = 30.0f;
    private const float STUCK_DISTANCE = 1.35f;

    /// <summary>
    /// Used both as the tag and as the layer name given to the created zone and its first child.
    /// </summary>
    private const string ASPIRE_ZONE_LAYER_NAME = "AspireZone";

    /// <summary>
    /// Photon finds RPC targets by method name, so these strings must match the [PunRPC] method
    /// names exactly.
    /// </summary>
    private const string REMOTE_START_ASPIRE = "StartAspire";
    private const string REMOTE_STUCK_OBJECT = "StuckObject";
    private const string REMOTE_RELEASE_OBJECT = "ReleaseStuckObject";
    private const string ENABLE_ASPIRE_COLLIDER = "EnableAspireCollider";

    /// <summary>
    /// Disabled in Awake, at StartAspire, on forced release and when the zone is destroyed; enabled
    /// only when a held or combined object qualifies.
    /// </summary>
    [SerializeField] private Collider m_AspireCollider;
    [SerializeField] private Vector3 m_AspirationCenterOffset = Vector3.zero;
    [SerializeField] private float m_ZoneDistanceOffset;

    /// <summary>
    /// Records whether the held body used ContinuousDynamic, so the release can switch it back
    /// after it was set to Discrete while held.
    /// </summary>
    private bool m_StuckWasContinuous;

    /// <summary>
    /// True from StartAspire until a non-forced release; together with m_ObjectIsStuck it lets
    /// Update notice that a held object disappeared.
    /// </summary>
    private bool m_IsAspiring;

    private bool m_ObjectIsStuck;

    /// <summary>
    /// Original layer of the held collider, restored only on a non-forced release.
    /// </summary>
    private int m_StuckLayer;
    private int m_PlayerID;

    private Collider[] m_CollidersToIgnore;

    private Transform m_AspireZoneTransform;
    private ForceZone m_AspireForceZone;
    /// <summary>
    /// Exists only between StartAspire and DestroyAspireZone; the scanning in Update runs only
    /// while it is non-null.
    /// </summary>
    private ForceZone.Data m_CurrentData;
    private CharacterData.Stats.AspireData m_AspireData;

    private Rigidbody m_StuckObject;
    private Transform m_BlowerBone;
    private Vector3 m_RandomEuler;
    private Collider[] m_CharacterColliders;
    /// <summary>
    /// One-slot buffer, so OverlapBoxNonAlloc reports at most one collider per frame.
    /// </summary>
    private Collider[] m_AspiredCollider = new Collider[1];

    private Action<Rigidbody> m_OnObjectStuck;
    private Action<Rigidbody> m_OnObjectUnstuck;

    public Collider AspireCollider => m_AspireCollider;

    /// <summary>
    /// In Collector mode the aspire collider is never enabled by holding, and the held object's
    /// collider is switched off until release.
    /// </summary>
    private bool CanEnableStuckCollision => GameModeManager.CurrentGameMode != GameMode.Collector;

    /// <summary>
    /// Centre of the scan box: half the aspire distance ahead plus the offset, e.g. distance 4 and
    /// offset 0.5 give a point 2.5 units in front.
    /// </summary>
    private Vector3 InitialZonePosition => transform.position +
                                           transform.forward * (m_AspireData.m_AspireDistance * 0.5f +
                                                                m_ZoneDistanceOffset);

    /// <summary>
    /// The offset is applied along the blower bone's own axes, so the hold point turns with the
    /// bone; an offset of (0, 0, 0.3) lies 0.3 units along the bone's forward.
    /// </summary>
    private Vector3 AspirationCenter => m_BlowerBone.position +
                                        m_BlowerBone.right * m_AspirationCenterOffset.x +
                                        m_BlowerBone.up * m_AspirationCenterOffset.y +
                                        m_BlowerBone.forward * m_AspirationCenterOffset.z;

    /// <summary>
    /// Subscribes to Blow events if present and caches the blower bone; a CharacterBones component
    /// is required, since its result is used without a null check.
    /// </summary>
    private void Awake()
    {
        m_CollidersToIgnore = GetComponentsInChildren<Collider>();

        var blow = GetComponent<Blow>();

        if (blow != null)
        {
            blow.m_OnBlowStart += OnBlowStart;
            blow.m_OnBlowEnd += OnBlowEnd;
        }

        m_AspireCollider.enabled = false;

        m_CharacterColliders = GetComponentsInChildren<Collider>();
        m_BlowerBone = GetComponent<CharacterBones>().GetBoneData(BoneID.Blower).m_Transform;
    }

    private void Update()
    {
        // Remote copies never scan or capture; they only ease the object received through the
        // StuckObject RPC toward the hold point.
        if (OnlineManager.IsConnected && !photonView.IsMine)
        {
            if (m_ObjectIsStuck)
            {
                if (m_StuckObject != null)
                {
                    // Lerp clamps its factor to 1, so at 60 fps (factor about 0.42) the object
                    // closes 42% of the gap each frame, and at 25 fps or less it snaps into place.
                    m_StuckObject.position = Vector3.Lerp(m_StuckObject.position, AspirationCenter, Time.deltaTime * 25.0f);
                    m_StuckObject.rotation = Quaternion.LookRotation(transform.forward) * Quaternion.Euler(m_RandomEuler);
                }
            }

            return;
        }

        if (m_CurrentData != null)
        {
            // StuckObject sets the force to 0 while something is held; this restores the force and
            // facing on the first frame after the object is gone.
            if (!m_ObjectIsStuck)
            {
                m_CurrentData.m_Force = m_AspireData.m_AspireForce;
                m_CurrentData.m_Direction = transform.forward;
            }

            // The box uses identity rotation, so it stays axis-aligned rather than turning with
            // the character; half extents are width times 0.5 on every axis.
            if (Physics.OverlapBoxNonAlloc(InitialZonePosition, Vector3.one * m_AspireData.m_AspireWidth * 0.5f,
                    m_AspiredCollider, Quaternion.identity, ProjectUtils.INTERACTABLE | ProjectUtils.ENVIRONMENT) > 0)
            {
                var aspirationCenter = AspirationCenter;
                var direction = (transform.position - aspirationCenter).normalized;
                var directionToObject = (aspirationCenter - m_AspiredCollider[0].transform.position).normalized;

                // Accepts objects that are on the character's side of the hold point or beside it.
                // With the character at z=0 and the hold point at z=1, an object at z=0.8 gives a
                // dot of -1 and passes; one at z=3 gives 1 and is skipped.
                if (Vector3.Dot(direction, directionToObject) <= 0.05f)
                {
                    // Objects tagged as balls are neither captured nor combined.
                    if (!m_AspiredCollider[0].tag.Equals(ProjectUtils.BALL_TAG))
                    {
                        var interactableRigidbody = m_AspiredCollider[0].GetComponentInParent<Rigidbody>();
                        // While holding something, a hit rigidbody is offered for combining;
                        // otherwise the hit goes through the capture checks below.
                        if (m_StuckObject != null && interactableRigidbody != null)
                        {
                            var combinable = interactableRigidbody.GetComponent<ICombinable>();

                            if (combinable != null)
                            {
                                // Combining also requires that the held object is combinable.
                                var canCombine = m_StuckObject.GetComponent<ICombinable>() != null;
                                var totalCombine = 0;

                                // A locked aspired snowball is refused when its level is equal to
                                // or higher than the held one's. For example, held 1 and aspired 2
                                // locked is blocked, while aspired 0 locked is allowed.
                                // totalCombine stays 0 outside this case.
                                if (GameModeManager.CurrentGameMode == GameMode.SnowBallFight &&
                                    m_StuckObject.tag == ProjectUtils.SNOWBALL_TAG)
                                {
                                    var stuckObjectCombine = m_StuckObject.GetComponent<Snowball>().CombineLevel;
                                    var aspiredObjectCombine = interactableRigidbody.GetComponent<Snowball>();

                                    totalCombine = stuckObjectCombine + aspiredObjectCombine.CombineLevel;

                                    if (stuckObjectCombine == aspiredObjectCombine.CombineLevel &&
                                        aspiredObjectCombine.IsLocked
                                        || aspiredObjectCombine.CombineLevel > stuckObjectCombine &&
                                        aspiredObjectCombine.IsLocked)
                                    {
                                        canCombine = false;
                                    }
                                }

                                if (canCombine)
                                {
                                    combinable.Combine(m_PlayerID, m_StuckObject);

                                    // Turns on the aspire collider once the summed snowball levels
                                    // reach 2, e.g. 1 + 1.
                                    if (CanEnableStuckCollision && totalCombine >= 2)
                                    {
                                        if (OnlineManager.IsConnected)
                                        {
                                            if (photonView.IsMine)
                                            {
                                                photonView.RPC(ENABLE_ASPIRE_COLLIDER, RpcTarget.All,
                                                    true);
                                            }
                                        }
                                        else
                                        {
                                            m_AspireCollider.enabled = true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Capture is refused for hits without a rigidbody, for unpickable or
                            // locked snowballs, and for kinematic bodies, which includes an object
                            // that is already held.
                            var canStuck = true;

                            if (interactableRigidbody == null)
                            {
                                canStuck = false;
                            }

                            if (canStuck && interactableRigidbody.tag == ProjectUtils.SNOWBALL_TAG)
                            {
                                var snowball = interactableRigidbody.GetComponent<Snowball>();
                                if (!snowball.IsPickable || snowball.IsLocked)
                                {
                                    canStuck = false;
                                }
                            }

                            if (canStuck && interactableRigidbody.isKinematic)
                            {
                                canStuck = false;
                            }

                            if (canStuck)
                            {
                                m_StuckObject = interactableRigidbody;

                                if (OnlineManager.IsConnected)
                                {
                                    var stuckObjectPhotonID = m_StuckObject.GetComponent<PhotonView>().ViewID;

                                    // The owner draws the random angles once and sends them, so
                                    // every client shows the same tilt.
                                    photonView.RPC(REMOTE_STUCK_OBJECT, RpcTarget.All, stuckObjectPhotonID,
                                        Random.Range(-RANDOM_EULER, RANDOM_EULER),
                                        Random.Range(-RANDOM_EULER, RANDOM_EULER),
                                        Random.Range(0.0f, 360.0f));
                                }
                                else
                                {
                                    // -1 stands for no view; offline StuckObject never looks up
                                    // the ID.
                                    StuckObject(-1, Random.Range(-RANDOM_EULER, RANDOM_EULER),
                                        Random.Range(-RANDOM_EULER, RANDOM_EULER), Random.Range(0.0f, 360.0f));
                                }
                            }
                        }
                    }
                }
            }
        }

        // On the owner or offline, the held object is kept at the hold point every frame, facing
        // the character's forward with its stored tilt.
        if (m_StuckObject != null)
        {
            m_StuckObject.position = Vector3.Lerp(m_StuckObject.position, AspirationCenter, Time.deltaTime * 25.0f);
            m_StuckObject.rotation = Quaternion.LookRotation(transform.forward) * Quaternion.Euler(m_RandomEuler);
        }
        else
        {
            // The held reference became null while still marked stuck. Listeners get null, and
            // clearing the flag lets the zone force come back next frame. StartAspire returns at
            // once while the zone still exists.
            if (m_IsAspiring && m_ObjectIsStuck)
            {
                m_OnObjectUnstuck?.Invoke(null);
                m_ObjectIsStuck = false;
                OnBlowStart();
            }
        }
    }

    [PunRPC]
    private void EnableAspireCollider(bool i_Enable)
    {
        m_AspireCollider.enabled = i_Enable;
    }

    /// <summary>
    /// Runs on all clients. The owner already set m_StuckObject before sending, and remote copies
    /// resolve it from the view ID. Setting the force to zero stops the zone pulling while
    /// something is held.
    /// </summary>
    [PunRPC]
    private void StuckObject(int i_PhotonViewID, float i_RandomX, float i_RandomY, float i_RandomZ)
    {
        if (OnlineManager.IsConnected && !photonView.IsMine)
        {
            var objectPhotonView = PhotonView.Find(i_PhotonViewID);

            if (objectPhotonView == null)
            {
                Debug.LogError("Object Stuck is null? PViewID = " + i_PhotonViewID);
                return;
            }

            m_StuckObject = objectPhotonView.GetComponent<Rigidbody>();
        }

        m_CurrentData.m_Force = 0.0f;
        m_ObjectIsStuck = true;

        // Outside SnowBallFight the aspire collider is enabled unless the mode is Collector; in
        // SnowBallFight it is enabled only for a held snowball of level 2 or more. Online, only
        // the owner broadcasts the change.
        if (GameModeManager.CurrentGameMode != GameMode.SnowBallFight)
        {
            if (CanEnableStuckCollision)
            {
                if (OnlineManager.IsConnected)
                {
                    if (photonView.IsMine)
                    {
                        photonView.RPC(ENABLE_ASPIRE_COLLIDER, RpcTarget.All, true);
                    }
                }
                else
                {
                    m_AspireCollider.enabled = true;
                }
            }
        }
        else if (m_StuckObject != null && m_StuckObject.GetComponent<Snowball>().CombineLevel >= 2)
        {
            if (OnlineManager.IsConnected)
            {
                if (photonView.IsMine)
                {
                    photonView.RPC(ENABLE_ASPIRE_COLLIDER, RpcTarget.All, true);
                }
            }
            else
            {
                m_AspireCollider.enabled = true;
            }
        }

        if (CanEnableStuckCollision == false)
        {
            m_StuckObject.GetComponentInChildren<Collider>().enabled = false;
        }

        // The mode is stored and the body is set to Discrete while it is held; ReleaseStuckObject
        // switches it back.
        m_StuckWasContinuous = m_StuckObject.collisionDetectionMode == CollisionDetectionMode.ContinuousDynamic;

        if (m_StuckWasContinuous)
        {
            m_StuckObject.collisionDetectionMode = CollisionDetectionMode.Discrete;
        }

        m_RandomEuler.x = i_RandomX;
        m_RandomEuler.y = i_RandomY;
        m_RandomEuler.z = i_RandomZ;

        var stuckable = m_StuckObject.GetComponent<IStuckable>();

        // Objects without IStuckable, or with a pickable one, become kinematic and ignore the
        // character and zone. The stuck flag and force reset above apply either way.
        if (stuckable == null || stuckable.IsPickable)
        {
            if (stuckable != null)
            {
                // The second argument is true only on the owner or offline.
                stuckable.Stuck(m_PlayerID, OnlineManager.IsConnected == false || photonView.IsMine);
            }

            m_StuckObject.isKinematic = true;

            var collider = m_StuckObject.GetComponentInChildren<Collider>();

            // Moves the collider to the pass-through layer and ignores its pairs with every
            // character collider and the zone, so the held object does not push its holder.
            m_StuckLayer = collider.gameObject.layer;
            collider.gameObject.layer = ProjectUtils.PLAYER_PASS_THROUGH_VALUE;
            EnableCollisionWith(collider, false);

            m_OnObjectStuck?.Invoke(m_StuckObject);
        }
    }

    /// <summary>
    /// Waits ten fixed steps before collisions return, letting the launched object move away from
    /// the character first; with a 0.02 s step this is 0.2 s.
    /// </summary>
    private IEnumerator EnableCollision(Collider i_Collider)
    {
        for (var i = 0; i < 10; i++)
        {
            yield return ProjectUtils.WaitFixedUpdate;
        }

        EnableCollisionWith(i_Collider, true);
    }

    /// <summary>
    /// Toggles ignore pairs between the collider and each character collider, plus the zone's
    /// collider while a zone exists; a null collider does nothing.
    /// </summary>
    private void EnableCollisionWith(Collider i_Collider, bool i_Enable)
    {
        if (i_Collider != null)
        {
            if (m_AspireForceZone != null)
            {
                Physics.IgnoreCollision(i_Collider, m_AspireForceZone.GetComponent<Collider>(), !i_Enable);
            }

            for (var i = 0; i < m_CharacterColliders.Length; i++)
            {
                Physics.IgnoreCollision(m_CharacterColliders[i], i_Collider, !i_Enable);
            }
        }
    }

    /// <summary>
    /// Removes the handlers added in Awake so the Blow component no longer calls into this
    /// destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        var blow = GetComponent<Blow>();

        if (blow != null)
        {
            blow.m_OnBlowStart -= OnBlowStart;
            blow.m_OnBlowEnd -= OnBlowEnd;
        }
    }

    /// <summary>
    /// Forced release keeps the zone and aspiring state, turns off the aspire collider and leaves
    /// the collider on the pass-through layer. Online, only the owner sends it.
    /// </summary>
    public void ForceUnstuck()
    {
        if (m_StuckObject != null)
        {
            if (OnlineManager.IsConnected)
            {
                if (photonView.IsMine)
                {
                    photonView.RPC(REMOTE_RELEASE_OBJECT, RpcTarget.All, 0.0f, 0.0f, true);
                }
            }
            else
            {
                ReleaseStuckObject(0.0f, 0.0f, true);
            }
        }
    }

    /// <summary>
    /// Must be called before blowing starts, because the zone data and the scan box read these
    /// values.
    /// </summary>
    public void Setup(int i_PlayerID, CharacterData.Stats.AspireData i_AspireData)
    {
        m_PlayerID = i_PlayerID;
        m_AspireData = i_AspireData;
    }

    /// <summary>
    /// Online, only the owner broadcasts, so each blow starts aspiration once on every client.
    /// </summary>
    private void OnBlowStart()
    {
        if (OnlineManager.IsConnected)
        {
            if (photonView.IsMine)
            {
                photonView.RPC(REMOTE_START_ASPIRE, RpcTarget.All);
            }
        }
        else
        {
            StartAspire();
        }
    }

    /// <summary>
    /// Returns early if a zone already exists, so repeated starts never create a second zone.
    /// </summary>
    [PunRPC]
    private void StartAspire()
    {
        if (m_AspireZoneTransform != null)
        {
            return;
        }

        m_AspireCollider.enabled = false;

        m_IsAspiring = true;

        m_CurrentData = new ForceZone.Data(0.0f);
        m_CurrentData.m_UseForwardOnly = true;
        m_CurrentData.m_Force = m_AspireData.m_AspireForce;
        m_CurrentData.m_Width = m_AspireData.m_AspireWidth;
        m_CurrentData.m_Distance = m_AspireData.m_AspireDistance;
        m_CurrentData.m_LastPlayerID = m_PlayerID;

        // The zone is created at the hold point, then reparented to the character and placed at
        // the local forward offset, so it moves with the character.
        m_AspireZoneTransform = ForceZone.Create(m_CurrentData, AspirationCenter, Quaternion.identity,
            transform.forward, "AspirationZone", false, m_CollidersToIgnore);

        // The ForceZone component sits on the zone's first child; the tag and layer are copied to
        // that child as well.
        m_AspireForceZone = m_AspireZoneTransform.GetChild(0).GetComponent<ForceZone>();
        m_AspireForceZone.IsContinuous = true;

        m_AspireZoneTransform.tag = ASPIRE_ZONE_LAYER_NAME;
        m_AspireZoneTransform.gameObject.layer = LayerMask.NameToLayer(ASPIRE_ZONE_LAYER_NAME);
        m_AspireZoneTransform.GetChild(0).tag = m_AspireZoneTransform.tag;
        m_AspireZoneTransform.GetChild(0).gameObject.layer = m_AspireZoneTransform.gameObject.layer;

        m_AspireZoneTransform.SetParent(transform);
        m_AspireZoneTransform.transform.localPosition = Vector3.forward * m_ZoneDistanceOffset;
        m_AspireZoneTransform.transform.localRotation = Quaternion.identity;
    }

    private void OnBlowEnd(float i_NormalizedTime, float i_InputChargeTime)
    {
        if (OnlineManager.IsConnected)
        {
            if (photonView.IsMine)
            {
                // The arguments are packed into an object array explicitly, because they are sent
                // as the RPC's params array.
                photonView.RPC(REMOTE_RELEASE_OBJECT, RpcTarget.All,
                    new object[] {i_NormalizedTime, i_InputChargeTime, false});
            }
        }
        else
        {
            ReleaseStuckObject(i_NormalizedTime, i_InputChargeTime, false);
        }
    }

    /// <summary>
    /// A normal release ends aspiration and destroys the zone; a forced one keeps both. Unstuck
    /// listeners receive the body before the reference is cleared.
    /// </summary>
    [PunRPC]
    private void ReleaseStuckObject(float i_NormalizedTime, float i_InputChargeTime, bool i_ForceRelease = false)
    {
        if (i_ForceRelease == false)
        {
            m_IsAspiring = false;

            DestroyAspireZone();
        }
        else
        {
            m_AspireCollider.enabled = false;
        }

        m_ObjectIsStuck = false;

        m_OnObjectUnstuck?.Invoke(m_StuckObject);

        if (m_StuckObject != null)
        {
            var stuckable = m_StuckObject.GetComponent<IStuckable>();
            if (stuckable != null)
            {
                stuckable.Unstuck(m_PlayerID, OnlineManager.IsConnected == false || photonView.IsMine);
            }

            m_StuckObject.isKinematic = false;

            if (m_StuckWasContinuous)
            {
                m_StuckObject.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            }

            // Launches the object along the character's forward at 10 units per second, starting
            // from the hold point. Both the rigidbody and the transform are moved so the new
            // position holds at once.
            m_StuckObject.velocity = transform.forward * 10.0f;

            var objToRelease = m_StuckObject.GetComponentInChildren<Collider>();
            if (i_ForceRelease == false)
            {
                objToRelease.gameObject.layer = m_StuckLayer;
            }

            // The zone is already destroyed on a normal release, so the delayed restore only
            // affects the character collider pairs.
            StartCoroutine(EnableCollision(objToRelease));

            m_StuckObject.position = AspirationCenter;
            m_StuckObject.transform.position = AspirationCenter;

            if (CanEnableStuckCollision == false)
            {
                m_StuckObject.GetComponentInChildren<Collider>().enabled = true;
            }

            m_StuckObject = null;
        }
    }

    /// <summary>
    /// Clearing m_CurrentData stops the scanning and force updates in Update until the next
    /// StartAspire.
    /// </summary>
    private void DestroyAspireZone()
    {
        if (m_AspireZoneTransform != null)
        {
            Destroy(m_AspireZoneTransform.gameObject);
            m_AspireZoneTransform = null;
            m_AspireForceZone = null;
            m_CurrentData = null;
            m_AspireCollider.enabled = false;
        }
    }

    /// <summary>
    /// Stuck listeners receive the held body. Unstuck listeners receive the body on release, or
    /// null when it disappeared while held.
    /// </summary>
    public void RegisterOnObjectStuck(Action<Rigidbody> i_OnObjectStuck)
    {
        m_OnObjectStuck += i_OnObjectStuck;
    }

    public void UnregisterOnObjectStuck(Action<Rigidbody> i_OnObjectStuck)
    {
        m_OnObjectStuck -= i_OnObjectStuck;
    }

    public void RegisterOnObjectUnStuck(Action<Rigidbody> i_OnObjectUnstuck)
    {
        m_OnObjectUnstuck += i_OnObjectUnstuck;
    }

    public void UnregisterOnObjectUnStuck(Action<Rigidbody> i_OnObjectUnstuck)
    {
        m_OnObjectUnstuck -= i_OnObjectUnstuck;
    }
}
