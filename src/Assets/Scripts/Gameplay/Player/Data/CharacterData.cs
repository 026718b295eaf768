using System;
using System.Collections.Generic;
using JALVIBEX.Attributes;
using UnityEngine;

/// <summary>
/// A character of the roster: name, prefab, stats, skins and voice.
/// </summary>
public class CharacterData : ScriptableObject
{
#region Types

	/// <summary>The character's look in one colour scheme.</summary>
	[Serializable]
	public class Skin : PlayerData
	{
		public Texture m_Texture;		/// <summary>Albedo of the character in this colour.</summary>
	}

	[Serializable]
	public class Stats
	{
		[Serializable]
		public class AspireData
		{
			public float m_AspireDistance	= 5f;		/// <summary>Length of the vacuum zone.</summary>
			public float m_AspireForce		= 20f;		/// <summary>Pull of the vacuum.</summary>
			public float m_AspireWidth		= 2.5f;		/// <summary>Width of the vacuum zone.</summary>
		}

		[Serializable]
		public class BlowData
		{
			public float m_BlowDelay			= 0.4f;		/// <summary>Time before blowing again.</summary>
			public float m_BlowForce			= 150f;		/// <summary>Force of a blow.</summary>
			public float m_BlowForceModifier	= 1f;		/// <summary>Multiplier of the blow force.</summary>
			public float m_BlowMaxChargeTime	= 1f;		/// <summary>Charge time of a full blow.</summary>
			public float m_BlowRangeModifier	= 1f;		/// <summary>Multiplier of the blow range.</summary>
			public float m_BlowWidth			= 3f;		/// <summary>Width of the blow zone.</summary>
			public float m_BlowWidthModifier	= 1f;		/// <summary>Multiplier of the blow width.</summary>
		}

		public float		m_Speed					= 6.5f;		/// <summary>Walking speed.</summary>
		public float		m_Resistance			= 1f;		/// <summary>Resistance to blows (weight).</summary>
		public float		m_ChargeMoveMultiplier	= 0.5f;		/// <summary>Speed multiplier while charging a blow.</summary>
		public AspireData	m_AspireData			= new AspireData();
		public BlowData		m_BlowData				= new BlowData();
	}

#endregion
#region Fields

	private const float MIN_SPEED = 4f;				/// <summary>Speed shown as no star.</summary>
	private const float MAX_SPEED = 8f;				/// <summary>Speed shown as five stars.</summary>
	private const float MIN_FORCE = 100f;			/// <summary>Force shown as no star.</summary>
	private const float MAX_FORCE = 200f;			/// <summary>Force shown as five stars.</summary>
	private const float MIN_RESISTANCE = 0.6f;		/// <summary>Weight shown as no star.</summary>
	private const float MAX_RESISTANCE = 1.4f;		/// <summary>Weight shown as five stars.</summary>

	[SerializeField, Enum(typeof(LocID), true)]	private string		m_DisplayedName;					/// <summary>Name.</summary>
	[SerializeField]							private GameObject	m_Prefab;							/// <summary>Player prefab.</summary>
	[SerializeField]							private bool		m_UseAlternativeLegsLayer = false;	/// <summary>If the legs animation layer is not used.</summary>
	[SerializeField]							private Stats		m_Stats = new Stats();				/// <summary>Stats.</summary>
	[SerializeField]							private List<Skin>	m_Skins = new List<Skin>();			/// <summary>Skin of each colour scheme.</summary>

	[Header("Sounds")]
	[Enum(typeof(SoundID), true)] public string m_ChargeSound;
	[Enum(typeof(SoundID), true)] public string m_FallScream;
	[Enum(typeof(SoundID), true)] public string m_FireReaction;
	[Enum(typeof(SoundID), true)] public string m_ScoreSound;
	[Enum(typeof(SoundID), true)] public string m_StunScream;
	[Enum(typeof(SoundID), true)] public string m_TauntSound;
	[Enum(typeof(SoundID), true)] public string m_SaveSound;
	[Enum(typeof(SoundID), true)] public string m_BodyCheckSound;
	[Enum(typeof(SoundID), true)] public string m_CharacterReady;
	[Enum(typeof(SoundID), true)] public string m_WinResult;

#endregion
#region Properties

	public string		DisplayedName			{ get { return m_DisplayedName; } }
	public GameObject	Prefab					{ get { return m_Prefab; } }
	public bool			UseAlternativeLegsLayer	{ get { return m_UseAlternativeLegsLayer; } }
	public Stats		GetStats				{ get { return m_Stats; } }

	/// <summary>Force of the blow between 0 and 1.</summary>
	public float NormalizedForce { get { return Normalize(m_Stats.m_BlowData.m_BlowForce * m_Stats.m_BlowData.m_BlowForceModifier, MIN_FORCE, MAX_FORCE); } }

	/// <summary>Speed, power and weight between 0 and 1, as the character selection shows them.</summary>
	public float[] NormalizedStats
	{
		get
		{
			return new float[]
			{
				Normalize(m_Stats.m_Speed, MIN_SPEED, MAX_SPEED),
				NormalizedForce,
				Normalize(m_Stats.m_Resistance, MIN_RESISTANCE, MAX_RESISTANCE),
			};
		}
	}

#endregion
#region Methods

	/// <summary>
	/// Skin of a colour scheme (the first skin when the scheme has none).
	/// </summary>
	public Skin GetAlternateSkin(int i_ColorScheme)
	{
		if (m_Skins.Count == 0)
		{
			return new Skin();
		}

		return m_Skins[i_ColorScheme >= 0 && i_ColorScheme < m_Skins.Count ? i_ColorScheme : 0];
	}

	private static float Normalize(float i_Value, float i_Min, float i_Max)
	{
		return Mathf.Clamp01((i_Value - i_Min) / (i_Max - i_Min));
	}

#endregion
}
