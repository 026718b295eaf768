/*
 * Detects goals. Trigger events record which balls are inside the net's zone. Each frame, offline
 * or on the master only, every recorded ball is tested to see whether all its vertices lie inside
 * the zone collider's bounds. A ball that passes is reported once to SoccerLevelManager.BallInNet
 * with this net's team and is then dropped from the list.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class SoccerNet : MonoBehaviour
{
	private const float BALL_IN_NET_CHECK = 0.1f;

	[SerializeField]
	private TeamID m_TeamID = TeamID.NONE;

	[SerializeField]
	private Transform m_Line;

	private Collider m_ScoreZoneCollider;

	private List<SoccerBall> m_BallsInZone = new List<SoccerBall>();

	private float m_BallCheckTimer;

	public Vector3 LinePosition
	{
		get
		{
			return m_Line.position;
		}
	}

	// Use this for initialization
	private void Awake()
	{
		m_ScoreZoneCollider = base.GetComponent<Collider>();
	}

	// Update is called once per frame
	private void LateUpdate()
	{

		if (OnlineManager.IsConnected && !OnlineManager.IsMaster)
		{
			return;
		}

		m_BallCheckTimer -= Time.deltaTime;
		m_BallCheckTimer = BALL_IN_NET_CHECK;

		// Iterates backwards so RemoveAt does not skip the next entry.
		for (int index = m_BallsInZone.Count - 1; index >= 0; index--)
		{
			SoccerBall ball = m_BallsInZone[index];
			// Catches balls destroyed while still listed.
			if (ball == null)
			{
				m_BallsInZone.RemoveAt(index);
			}
			else if (IsBallInNet(ball))
			{
				SoccerLevelManager.Instance.BallInNet(m_TeamID, ball);
				m_BallsInZone.RemoveAt(index);
			}
		}
	}

	private void OnTriggerEnter(Collider i_Collider)
	{
		if (i_Collider.tag.Equals(ProjectUtils.BALL_TAG))
		{
			// Looks in parents so a tagged child collider resolves to its ball. The Contains check
			// stops a ball with several colliders from being added twice.
			SoccerBall ball = i_Collider.GetComponentInParent<SoccerBall>();
			if (ball != null && !m_BallsInZone.Contains(ball))
			{
				m_BallsInZone.Add(ball);
			}
		}
	}

	private void OnTriggerExit(Collider i_Collider)
	{
		if (i_Collider.tag.Equals(ProjectUtils.BALL_TAG))
		{
			SoccerBall ball = i_Collider.GetComponentInParent<SoccerBall>();
			if (ball != null && m_BallsInZone.Contains(ball))
			{
				m_BallsInZone.Remove(ball);
			}
		}
	}

	private bool IsBallInNet(SoccerBall i_Ball)
	{
		if (i_Ball == null)
		{
			Debug.LogError("***Ball Is Null!!!");
		}

		var vertices = i_Ball.Vertices;
		for (int index = 0; index < vertices.Length; index++)
		{
			Vector3 vertex = vertices[index];
			// Uses the collider's axis-aligned bounds rather than its exact shape. A ball with no
			// vertices counts as in the net.
			if (!m_ScoreZoneCollider.bounds.Contains(vertex))
			{
				return false;
			}
		}
		return true;
	}
}
