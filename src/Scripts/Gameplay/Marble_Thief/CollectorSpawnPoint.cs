/*
 * A player base that spawns its player 3.5 units in front of itself. Setup shows the active or
 * inactive base depending on whether a player ID other than -1 is given. It also writes the owner
 * into the force zone, shrinks the zone for empty bases, adds the base as a camera target, tints
 * the base and goal, and hands the base to AI players. Online, a CollectorSpawnPoint_Online is
 * added in Awake so that RemoteSetup can run Setup on every client through an RPC.
 */
using UnityEngine;

public class CollectorSpawnPoint : SpawningPoint
{
    private const string EMISSION_COLOR = "_EmissionColor";
    private const float SPAWN_DISTANCE = 3.5f;

    [SerializeField] private GameObject m_BaseGO;
    [SerializeField, Tooltip("The base GO when a player is assigned to it")]
    private GameObject m_BaseActive;
    [SerializeField, Tooltip("The base GO when no player has been assigned to it")] 
    private GameObject m_BaseInactive;

    [Header("Goal Colors")]
    [SerializeField] private Renderer m_GoalColorRenderer;
    [SerializeField, ColorUsage(false, true)] private Color[] m_GoalColors;

    public Collider BaseActiveCollider => m_BaseActive.GetComponentInChildren<Collider>();
    public Collider BaseInactiveCollider => m_BaseInactive.GetComponent<Collider>();

    public override Vector3 Position => transform.position + transform.forward * SPAWN_DISTANCE;

    private Renderer m_BaseRenderer;

    protected override void Awake()
    {
        base.Awake();

        if (OnlineManager.IsConnected)
            gameObject.AddComponent<CollectorSpawnPoint_Online>();
    }

    private void OnDestroy()
    {
        // Reading .material creates per-renderer material instances, which are destroyed here.
        if (m_BaseRenderer != null) Destroy(m_BaseRenderer.material);
        if (m_GoalColorRenderer != null) Destroy(m_GoalColorRenderer.material);
    }

    public override void RemoteSetup(int i_PlayerID, int i_ColorScheme)
    {
        base.RemoteSetup(i_PlayerID, i_ColorScheme);
        GetComponent<CollectorSpawnPoint_Online>().RemoteSetupSP(i_PlayerID, i_ColorScheme);
    }

    public override void Setup(int i_PlayerID, int i_ColorScheme)
    {
        base.Setup(i_PlayerID, i_ColorScheme);

        bool isActive = i_PlayerID != -1;
        // Any ID other than -1 counts as an assigned player.
        m_IsActive = isActive;

        ForceZoneTags forceZone = GetComponentInChildren<ForceZoneTags>();
        // Zone owner ID, read by orbs in OnTriggerStay. For empty bases this is -1, so orbs in
        // that zone score for no one.
        forceZone.m_Data.m_LastPlayerID = i_PlayerID;
        if (!isActive)
        {
            BoxCollider collider = forceZone.GetComponent<BoxCollider>();
            // Make the collider a little smaller in empty bases so there's more space to move in zone
            if (collider != null)
                collider.size *= 0.55f;
        }

        m_BaseActive.SetActive(isActive);
        m_BaseInactive.SetActive(!isActive);

        // Every base is added at weight 1 and radius 1, so the camera frames all bases.
        CameraHelper.AddTarget(transform, 1f, 1f);

        if (isActive)
            m_GoalColorRenderer.material.SetColor(EMISSION_COLOR, m_GoalColors[i_ColorScheme]);

        m_BaseRenderer = m_BaseGO.GetComponent<Renderer>();
        // Empty bases are grey with alpha 0; assigned bases use the scheme color at half alpha.
        Color baseColor = !isActive ? Color.grey : AT.ColorScheme.GetColor(i_ColorScheme);
        baseColor.a = !isActive ? 0f : 0.5f;
        m_BaseRenderer.material.color = baseColor;

        // Setup the AI base, if any
        JALVIBEX.Player player = PlayerManager.GetPlayerByID(i_PlayerID);
        // Only non-human players get their base transform.
        if (player != null && !player.IsHuman)
            player.GetComponent<CollectorAIBehaviour>().SetBase(m_BaseGO.transform);
    }
}
