/*
 * A spawn slot identified by its sibling index, so reordering the hierarchy changes IDs. Setup
 * claims it for a player. When that player enters its trigger while holding an item, it awards 500
 * score feedback and resets the held trophy.
 */
using Photon.Pun;
using UnityEngine;

public class SpawningPoint : MonoBehaviour
{

	protected bool m_IsActive = true;

	private bool m_Used;

	private int m_ID = -1;

	private int m_PlayerID = -1;

	private BoxCollider m_ZoneCollider;

	public bool Used => m_Used;

	public bool IsActive => m_IsActive;

	public int ID => m_ID;

	public int PlayerID => m_PlayerID;

	public  virtual Vector3    Position => transform.position;

	public virtual Quaternion Rotation => transform.rotation;

	// Use this for initialization
	protected virtual void Awake()
	{
		m_ZoneCollider = base.GetComponent<BoxCollider>();
		m_ID = transform.GetSiblingIndex();
	}

	private void Start()
	{
		// With a GameModeManager present, the zone collider is disabled, so OnTriggerEnter cannot
		// fire.
		if (m_ZoneCollider != null && Singleton<GameModeManager>.Exists())
		{
			m_ZoneCollider.enabled = false;
		}
	}

	public virtual void RemoteSetup(int i_PlayerID, int i_ColorScheme) {}

	public virtual void Setup(int i_PlayerID, int i_ColorScheme)
	{
		m_Used = true;
		m_PlayerID = i_PlayerID;
		m_IsActive = true;
	}

	private void OnTriggerEnter(Collider i_Collider)
	{
		if (i_Collider.gameObject.layer == LayerMask.NameToLayer("Player"))
		{
			PlayerGameScore playerScore = i_Collider.GetComponent<PlayerGameScore>();
            // Only the owning player scores, and only while holding an item.
            if (playerScore != null && playerScore.HasItem && playerScore.PlayerID == m_PlayerID)
			{
				SceneSingleton<ScoreManager>.Instance.AddScoreFeedback(m_PlayerID, 500, true, false);
                SceneSingleton<TrophyManager>.Instance.OnTrophyReset(playerScore.Item as Trophy);
            }
		}
	}
}
