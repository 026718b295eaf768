/*
 * Holds the tournament point tables as a Resources asset: solo points by finishing place, first
 * and second team points and an MVP bonus. Load caches the asset in a static field; Unload
 * releases it and clears the cache so the next Load reads it again.
 */
using JALVIBEX.Attributes;
using UnityEngine;

public class TournamentScoreData : ScriptableObject
{
	private const string RESOURCES_PATH = "Tournament/TournamentScoreData";

	private static TournamentScoreData m_Data;
	
	[Header("Solo")]
	[FollowEnum("1st", "2nd", "3rd", "4th", "5th", "6th", "7th", "8th")]
	public int[] m_SoloPoints = new int[8];

	[Header("Team")]
	public int m_MVPBonus = 3;
	[FollowEnum("1st", "2nd")]
	public int[] m_TeamPoints = new int[2];

	public static TournamentScoreData Load()
	{
		if (m_Data == null)
		{
			m_Data = Resources.Load<TournamentScoreData>(RESOURCES_PATH);
		}
		
		return m_Data;	
	}

	public static void Unload()
	{
		if (m_Data != null)
		{
			Resources.UnloadAsset(m_Data);
			m_Data = null;
		}
	}
}
