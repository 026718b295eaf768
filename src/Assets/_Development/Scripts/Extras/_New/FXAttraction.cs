/*
 * Spawns effect objects in three phases: intro effects at a start transform, trail effects that
 * travel from there to an end position, and outro effects at that end position. SpawnProcess
 * captures the end position, then schedules the intro and trail spawns. Each trail FXMover gets
 * OnMoveDone as its completion callback, and OnMoveDone schedules the outro spawns. Every spawn
 * runs as a delayed coroutine that fetches the effect from the pool or from Resources, places it
 * by the spawner's emission shape and parents it under this object. The public Setup methods only
 * take effect if called before SpawnProcess, or before Start when spawning on start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FXAttraction : MonoBehaviour
{
    /// <summary>
    /// Trigger entries are passed to FXMover.Setup only for spawns that move, which SpawnProcess
    /// uses only for the trail phase.
    /// </summary>
    [System.Serializable]
    public class TriggerData
    {
        public string m_Trigger;
        public float m_NormalizedTime;
    }

    /// <summary>
    /// Settings for one phase. The same class serves the intro, trail and outro phases.
    /// </summary>
    [System.Serializable]
    class Spawner
    {
        public enum EmissionShape 
        { 
            Point,
            Circle,
            Rectangle
        };

        [System.Serializable]
        public class TriggerDataWrapper
        {
            public List<TriggerData> m_Data = new List<TriggerData>();
        }

        [System.Serializable]
        public class GameObjectEvent : UnityEngine.Events.UnityEvent<GameObject> { }

        /// <summary>
        /// Invoked per spawn with the spawned object. The object can be null when the effect name
        /// is empty or the effect could not be loaded.
        /// </summary>
        public GameObjectEvent m_OnStateStart;

        [Header("Tweaks")]
        public string m_FXToSpawn;

        [Tooltip("Adds a delay for the first FX to spawn (In Seconds)")]
        public float m_FirstDelay;

        [Header("Emission")]
        public EmissionShape m_EmissionShape;
        [Tooltip("If true, FXs will spawn on the outer/circumference of the selected EmissionShape")]
        public bool m_UseOuter;

        [Header("Event")]
        public bool m_InvokeEventOnce = true;

        /// <summary>
        /// A count of zero or less schedules no spawns and raises no events.
        /// </summary>
        public int m_Count = 1;

        [Tooltip("Time between spawn (In Seconds)")]
        public float m_Intervals = 1;

        [Tooltip("Delay before killing hte FX (In Seconds). For StartSpawn, the delay will start once the fx finishes its movement. For Endspawn, the delay starts as soon as it is spawned")]
        public float m_KillDelay = 2f;

        /// <summary>
        /// Used as the circle radius, or as the rectangle width. m_ShapeSize2 is used only as the
        /// rectangle height.
        /// </summary>
        public float m_ShapeSize1 = 5;
        public float m_ShapeSize2 = 5;

        public TriggerDataWrapper m_TriggerData = new TriggerDataWrapper();
    }

    const int DEBUG_PATH_COUNT = 150;

    #region Editor Vars
    #region Position
    [Header("Position")]
    [SerializeField]
    Transform m_StartPoint;

    [SerializeField]
    Transform m_EndPoint;
    #endregion
    #endregion

    #region Pricate Vars
    #region Tweaks
    /// <summary>
    /// Set only through SetupFollower and applied only to moving (trail) effects.
    /// </summary>
    Transform m_Follower;
    /// <summary>
    /// Target of every trail move and the origin of the outro spawns.
    /// </summary>
    Vector3 m_EndPosition; 
    #endregion
    #endregion

    #region Editor Vars
    #region Tweaks
    [Header("Tweaks")]
    [SerializeField]
    bool m_Use3DPos = true;

    [SerializeField]
    bool m_SpawnOnStart = true;

    [SerializeField]
    float m_MoveTime = 1;

    [SerializeField]
    AnimationCurve m_MoveCurve = AnimationCurve.Linear(0f, 0f, 0f, 0f);

    [SerializeField]
    float m_MoveCurveMultiplier = 1;

    [SerializeField]
    AnimationCurve m_SpeedCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    #endregion

    #region Spawners
    [Header("Spawners")]
    [SerializeField]
    Spawner m_IntroSpawn = new Spawner();

    [SerializeField]
    Spawner m_TrailSpawn = new Spawner();

    [SerializeField]
    Spawner m_OutroSpawn = new Spawner();
    #endregion
    #endregion

    void Start()
    {
        if (m_SpawnOnStart)
        {
            SpawnProcess();
        }
    }

    public void SpawnProcess()
    {
        if (m_EndPoint != null)
        {
            m_EndPosition = m_EndPoint.position;
        }

        // An end position exactly at the world origin has zero magnitude, so it is treated as
        // unset and nothing spawns.
        if (m_StartPoint == null || m_EndPosition.magnitude == 0)
        {
            Debug.LogError("FXAttraction: StartPoint and/or EndPoint is null or not set!");
            return;
        }

        // The outro phase is not scheduled here. It starts from OnMoveDone when a trail effect
        // finishes moving.
        SetupSpawn(m_IntroSpawn, m_StartPoint.position);
        SetupSpawn(m_TrailSpawn, m_StartPoint.position, true);
        
    }

    void SetupSpawn(Spawner i_Spawner, Vector3 i_StartPosition, bool i_SetMove = false)
    {
        // Only null is rejected here. An empty name still starts the coroutines, and those still
        // fire events, with a null object.
        if (i_Spawner.m_FXToSpawn != null)
        {
            float delay = 0;

            for (int i = 0; i < i_Spawner.m_Count; i++)
            {
                // Delays accumulate, and every coroutine starts now with its absolute delay. For
                // example, FirstDelay 0.5, Intervals 1 and Count 3 give spawns at 0.5, 1.5 and 2.5
                // seconds.
                delay += (i == 0 ? i_Spawner.m_FirstDelay : i_Spawner.m_Intervals);
                StartCoroutine(SpawnFX(delay, i, i_Spawner, i_StartPosition, i_SetMove));
            }
        }
    }

    IEnumerator SpawnFX(float i_Delay, int i_Index, Spawner i_Spawner, Vector3 i_StartPosition, bool i_SetMove = false)
    {
        // With a zero delay the spawn happens synchronously inside StartCoroutine instead of
        // waiting a frame.
        if (i_Delay > 0)
        {
            yield return new WaitForSeconds(i_Delay);
        }

        GameObject fxGO = GetPrefab(i_Spawner.m_FXToSpawn);
        if (fxGO != null)
        {
            FXMover script = fxGO.GetComponent<FXMover>();
            // Effects without an FXMover get one added, so every spawned effect can be positioned
            // and timed the same way.
            if (script == null)
            {
                script = fxGO.AddComponent<FXMover>();
            }

            Vector3 fxPos = GetSpawnPosition(i_Spawner, i_StartPosition);

            if (i_SetMove)
            {
                // Moving spawns get the shared move settings plus OnMoveDone as a callback, so
                // each call of that callback schedules a full outro set.
                script.SetMove(fxPos, m_EndPosition, m_MoveTime, m_MoveCurve, m_MoveCurveMultiplier, m_SpeedCurve, m_Use3DPos, OnMoveDone);
                script.Setup(fxPos, i_Spawner.m_KillDelay, i_Spawner.m_TriggerData.m_Data);
                if (m_Follower != null)
                {
                    script.SetFollower(m_Follower);
                }
            }
            else
            {
                // Non-moving spawns get no trigger data and no follower.
                script.Setup(fxPos, i_Spawner.m_KillDelay);
            }
        }
        
        // Invoke Events
        if (i_Spawner.m_OnStateStart != null &&
            ((i_Spawner.m_InvokeEventOnce && i_Index == 0) || 
            !i_Spawner.m_InvokeEventOnce))
        {
            i_Spawner.m_OnStateStart.Invoke(fxGO);
        }
        yield return null;
    }

    Vector3 GetSpawnPosition(Spawner i_Spawner, Vector3 i_InitialPosition)
    {
        // All shapes offset on the XY plane, and z is kept from the initial position.
        Spawner.EmissionShape emissionShape = i_Spawner.m_EmissionShape;

        if (emissionShape == Spawner.EmissionShape.Point)
        {
            return i_InitialPosition;
        }
        else if (emissionShape == Spawner.EmissionShape.Circle)
        {
            if (i_Spawner.m_UseOuter)
            {
                return GetOuterCirclePos(i_InitialPosition, i_Spawner.m_ShapeSize1);
            }
            else
            {
                // insideUnitCircle returns a Vector2, so the cast leaves z at 0. The offset is
                // uniform within radius m_ShapeSize1.
                return i_InitialPosition + (Vector3)Random.insideUnitCircle * i_Spawner.m_ShapeSize1;
            }
        }
        else if (emissionShape == Spawner.EmissionShape.Rectangle)
        {
            if (i_Spawner.m_UseOuter)
            {
                return GetOuterRectPos(i_InitialPosition, new Vector2(i_Spawner.m_ShapeSize1, i_Spawner.m_ShapeSize2));
            }
            else
            {
                // Uniform inside a rectangle centred on the position. Each axis spans from minus
                // half to plus half of its size.
                return i_InitialPosition + new Vector3(Random.Range(-0.5f, 0.5f) * i_Spawner.m_ShapeSize1, Random.Range(-0.5f, 0.5f) * i_Spawner.m_ShapeSize2, 0f);
            }
        }

        return i_InitialPosition;
    }

    Vector3 GetOuterRectPos(Vector3 i_Center, Vector2 i_Size)
    {
        Vector3 pos = Vector3.zero;
        // First picks the left/right edges or the top/bottom edges with equal chance, then a
        // random point along the chosen pair. For size (4, 2) this gives x = ±2 with y in [-1, 1],
        // or y = ±1 with x in [-2, 2].
        if (Random.value <= 0.5f)
        {
            if (Random.value <= 0.5f)
            {
                pos.x = i_Size.x * 0.5f;
            }
            else
            {
                pos.x = -i_Size.x * 0.5f;
            }

            pos.y = Random.Range(-i_Size.y * 0.5f, i_Size.y * 0.5f); ;
        }
        else
        {
            if (Random.value <= 0.5f)
            {
                pos.y = i_Size.y * 0.5f;
            }
            else
            {
                pos.y = -i_Size.y * 0.5f;
            }

            pos.x = Random.Range(-i_Size.x * 0.5f, i_Size.x * 0.5f);
        }
        
        return i_Center + pos;
    }

    Vector3 GetOuterCirclePos(Vector3 i_Center, float i_Radius, float i_Angle = -1)
    {
        // -1 means a random angle. Sine drives x and cosine drives y, so 0 degrees lands at (0, r)
        // above the centre and 90 degrees at (r, 0).
        float ang = i_Angle == -1 ? Random.value * 360 : i_Angle;
        Vector3 pos;
        pos.x = i_Center.x + i_Radius * Mathf.Sin(ang * Mathf.Deg2Rad);
        pos.y = i_Center.y + i_Radius * Mathf.Cos(ang * Mathf.Deg2Rad);
        pos.z = i_Center.z;
        return pos;
    }

    void OnMoveDone()
    {
        // Outro spawns use the end position as their origin and never move.
        SetupSpawn(m_OutroSpawn, m_EndPosition);
    }

    GameObject GetPrefab(string i_FXName)
    {
        if (string.IsNullOrEmpty(i_FXName))
        {
            return null;
        }

        GameObject newGO = null;

        // The pool is queried with the lowercased name, and Spawn is then called with the name as
        // given. When the effect is not in the pool, it is loaded from Resources by the same name.
        if (Singleton<JALVIBEX.PoolManager>.Exists() && Singleton<JALVIBEX.PoolManager>.Instance.ContainsObject(i_FXName.ToLower()))
        {
            newGO = Singleton<JALVIBEX.PoolManager>.Instance.Spawn(i_FXName, Vector3.zero, default(Quaternion)).gameObject;
        }
        else
        {
            GameObject prefab = Resources.Load<GameObject>(i_FXName);
            if (prefab == null)
            {
                Debug.LogError("FXAttraction: FX (" + i_FXName + ") wasn't found in pool or in Resources Folder!");
                return null;
            }

            newGO = Instantiate(prefab);
        }

        if (newGO != null)
        {
            // Parenting ties spawned effects to this object's transform hierarchy.
            newGO.transform.SetParent(transform);
        }

        return newGO;
    }

    #region Public Methods
    public void SetupSpawnOnStart(bool i_SpawnOnStart)
    {
        m_SpawnOnStart = i_SpawnOnStart;
    }

    public void SetupStartPosition(Transform i_StartPosition)
    {
        m_StartPoint = i_StartPosition;
    }

    public void SetupEndPosition(Vector3 i_EndPosition)
    {
        // SpawnProcess overwrites this value whenever m_EndPoint is assigned, so it only matters
        // without an end transform.
        m_EndPosition = i_EndPosition;
    }

    public void SetupFollower(Transform i_Follower)
    {
        m_Follower = i_Follower;
    }

    public void SetupMove(float i_MoveTime, AnimationCurve i_MoveCurve, AnimationCurve i_SpeedCurve, float i_MoveCurveMultiplier = 1f)
    {
        m_MoveTime = i_MoveTime;
        m_MoveCurve = i_MoveCurve;
        m_MoveCurveMultiplier = i_MoveCurveMultiplier;
        m_SpeedCurve = i_SpeedCurve;
    }

    public void SetupTrail(string i_FXName, float i_FirstDelay = 0, float i_KillDelay = 2)
    {
        // Replaces the whole trail spawner with defaults: count 1, point emission, 1 second
        // interval and no trigger data.
        m_TrailSpawn = new Spawner();
        m_TrailSpawn.m_FXToSpawn = i_FXName;
        m_TrailSpawn.m_FirstDelay = i_FirstDelay;
        m_TrailSpawn.m_KillDelay = i_KillDelay;
    }

    public void SetupOutro(string i_FXName)
    {
        // The fresh outro spawner keeps the class defaults, including a 2 second kill delay and no
        // first delay.
        m_OutroSpawn = new Spawner();
        m_OutroSpawn.m_FXToSpawn = i_FXName;
    } 
    #endregion
}
