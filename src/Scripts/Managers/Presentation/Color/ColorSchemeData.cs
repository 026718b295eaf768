/*
 * ScriptableObject asset storing primary and secondary colors per player slot and per team, plus
 * one UI color. Lookups index the lists directly with an integer or enum value, so entry order
 * must match those values. An index outside a list throws ArgumentOutOfRangeException.
 */
namespace AT
{
    using System;
	using System.Collections.Generic;
    using UnityEngine;
    using JALVIBEX.Attributes;

    public class ColorSchemeData : ScriptableObject
    {
        [System.Serializable]
        public class                                    Data
        {
            public Color                                m_Color = Color.white;
            public Color                                m_SecondaryColor = Color.white;
        }

        [System.Serializable]
        public class                                    TeamData
        {
            public TeamID                               m_TeamID = TeamID.NONE;
            public Color                                m_Color = Color.white;
            public Color                                m_SecondaryColor = Color.white;
        }

        [Header("Player")]
        [SerializeField][FollowEnum(typeof(GlobalColors))]		List<Data>	m_PlayerData;
        [Header("Team")]
        [SerializeField][FollowEnum(typeof(TeamID))]			List<TeamData>	m_TeamData;
        [Header("UI")]
		[SerializeField] 										Color		m_UIUnselectedColor = Color.white;

		public Color	GetColor(int i_ColorID)				{ return (m_PlayerData[i_ColorID].m_Color); }
		public Color	GetSecondaryColor(int i_ColorID)	{ return (m_PlayerData[i_ColorID].m_SecondaryColor); }

		/// <summary>
		/// The stored m_TeamID is not consulted; only the enum's numeric value picks the entry,
		/// e.g. a value of 2 reads m_TeamData[2].
		/// </summary>
		public Color	GetTeamColor(TeamID i_TeamID)			{ return (m_TeamData[(int)i_TeamID].m_Color); }
		public Color	GetTeamSecondaryColor(TeamID i_TeamID)	{ return (m_TeamData[(int)i_TeamID].m_SecondaryColor); }

		public Color	UIUnselectedColor { get { return (m_UIUnselectedColor); } }

		/// <summary>
		/// Casts the id straight to GlobalColors with no range check, so an id with no matching
		/// member still comes back as that number.
		/// </summary>
		public GlobalColors GetGlobalColor(int i_ColorID) { return ((GlobalColors)i_ColorID); }

		/// <summary>
		/// Every team other than Blue, NONE included, maps to TeamRed.
		/// </summary>
		public GlobalColors GetTeamGlobalColor(TeamID i_TeamID)
		{
			if (i_TeamID == TeamID.Blue)
			{
				return (GlobalColors.TeamBlue);
			}
			
			return (GlobalColors.TeamRed);
		}
	}
}
