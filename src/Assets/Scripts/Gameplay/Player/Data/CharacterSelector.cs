using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The character roster and what the players took from it: player slots, locked colours and picks.
/// </summary>
public static class CharacterSelector
{
#region Fields

	private const string	ROSTER_BUNDLE	= "characters";		/// <summary>Bundle holding every CharacterData.</summary>
	private const int		SLOTS_COUNT		= 8;				/// <summary>Player slots.</summary>
	private const int		COLORS_COUNT	= 8;				/// <summary>Colour schemes.</summary>

	private static AssetBundle		m_RosterBundle;
	private static CharacterData[]	m_Roster;

	private static bool[]			m_TakenSlots	= new bool[SLOTS_COUNT];		/// <summary>Player slots in use.</summary>
	private static CharacterData[]	m_SlotPicks		= new CharacterData[SLOTS_COUNT];	/// <summary>Character known for each slot.</summary>
	private static bool[]			m_LockedColors	= new bool[COLORS_COUNT];		/// <summary>Colours taken by a player.</summary>

	/// <summary>Raised when a colour is locked (true) or released (false).</summary>
	public static Action<int, bool> m_OnColorLocked;

#endregion
#region Properties

	public static int CharactersCount { get { return m_Roster != null ? m_Roster.Length : 0; } }

#endregion
#region Methods - Roster

	/// <summary>
	/// Loads the roster from its bundle, in name order, if it is not loaded yet.
	/// </summary>
	public static void LoadRoster()
	{
		if (m_Roster != null)
		{
			return;
		}

		m_RosterBundle = AssetBundleManager.LoadBundle(ROSTER_BUNDLE);
		m_Roster = m_RosterBundle.LoadAllAssets<CharacterData>();
		Array.Sort(m_Roster, (a, b) => string.CompareOrdinal(a.name, b.name));

		// The picks outlive the end of a game, which unloads the other bundles
		if (Singleton<AssetBundleManager>.Exists())
		{
			Singleton<AssetBundleManager>.Instance.KeepBundleAlive(m_RosterBundle);
		}
	}

	/// <summary>
	/// Unloads the roster and forgets every slot, colour and pick.
	/// </summary>
	public static void UnloadRoster()
	{
		if (m_RosterBundle != null)
		{
			if (Singleton<AssetBundleManager>.Exists())
			{
				Singleton<AssetBundleManager>.Instance.RemoveBundleKeepAlive(m_RosterBundle);
			}
			m_RosterBundle.Unload(false);
			m_RosterBundle = null;
		}
		m_Roster = null;

		for (int i = 0; i < SLOTS_COUNT; i++)
		{
			m_TakenSlots[i] = false;
			m_SlotPicks[i] = null;
		}
		for (int i = 0; i < COLORS_COUNT; i++)
		{
			m_LockedColors[i] = false;
		}
	}

	public static CharacterData GetCharacterDataAt(int i_Index)
	{
		return m_Roster[i_Index];
	}

	public static SpawnData GetDataAt(int i_Index, int i_ColorScheme = -1)
	{
		return new SpawnData(m_Roster[i_Index], i_ColorScheme);
	}

	/// <summary>
	/// Roster index of a pick's character, -1 when none.
	/// </summary>
	public static int GetDataIndex(SpawnData i_Data)
	{
		if (i_Data.m_CharacterData == null || m_Roster == null)
		{
			return -1;
		}

		for (int i = 0; i < m_Roster.Length; i++)
		{
			if (m_Roster[i].name == i_Data.m_CharacterData.name)
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// First pick of a joining player: the first character that no slot has picked, in the first free colour.
	/// </summary>
	public static SpawnData GetInitialAvailableData()
	{
		int index = 0;
		for (int i = 0; i < m_Roster.Length; i++)
		{
			if (Array.IndexOf(m_SlotPicks, m_Roster[i]) == -1)
			{
				index = i;
				break;
			}
		}

		return new SpawnData(m_Roster[index], GetNextAvailableColor(true, false, 0, false));
	}

	/// <summary>Next character of the roster, in the same colour.</summary>
	public static SpawnData GetNextAvailableData(SpawnData i_Data)
	{
		return GetOffsetData(i_Data, 1);
	}

	/// <summary>Previous character of the roster, in the same colour.</summary>
	public static SpawnData GetPreviousAvailableData(SpawnData i_Data)
	{
		return GetOffsetData(i_Data, -1);
	}

	/// <summary>
	/// A random character in a random free colour, which it locks (CPU players).
	/// </summary>
	public static SpawnData GetRandomData()
	{
		List<int> freeColors = new List<int>();
		for (int i = 0; i < COLORS_COUNT; i++)
		{
			if (!m_LockedColors[i])
			{
				freeColors.Add(i);
			}
		}

		int color = freeColors.Count > 0 ? freeColors[UnityEngine.Random.Range(0, freeColors.Count)] : UnityEngine.Random.Range(0, COLORS_COUNT);
		SetColorAt(color, true, false);

		return new SpawnData(m_Roster[UnityEngine.Random.Range(0, m_Roster.Length)], color);
	}

	private static SpawnData GetOffsetData(SpawnData i_Data, int i_Offset)
	{
		int index = GetDataIndex(i_Data);
		index = index == -1 ? 0 : (index + i_Offset + m_Roster.Length) % m_Roster.Length;

		return new SpawnData(m_Roster[index], i_Data.m_ColorScheme);
	}

#endregion
#region Methods - Player slots

	/// <summary>
	/// First free player slot, -1 when all are taken.
	/// </summary>
	/// <param name="force">Also takes the slot.</param>
	public static int GetNextAvailableIndex(bool force)
	{
		for (int i = 0; i < SLOTS_COUNT; i++)
		{
			if (!m_TakenSlots[i])
			{
				if (force)
				{
					SetAvailableIndex(i);
				}
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// A random free player slot, -1 when all are taken.
	/// </summary>
	/// <param name="i_Take">Also takes the slot.</param>
	public static int GetRandomAvailableIndex(bool i_Take = true)
	{
		List<int> freeSlots = new List<int>();
		for (int i = 0; i < SLOTS_COUNT; i++)
		{
			if (!m_TakenSlots[i])
			{
				freeSlots.Add(i);
			}
		}

		if (freeSlots.Count == 0)
		{
			return -1;
		}

		int slot = freeSlots[UnityEngine.Random.Range(0, freeSlots.Count)];
		if (i_Take)
		{
			SetAvailableIndex(slot);
		}

		return slot;
	}

	/// <summary>Takes a player slot.</summary>
	public static void SetAvailableIndex(int i_Index)
	{
		m_TakenSlots[i_Index] = true;
	}

	/// <summary>
	/// Takes a player slot for a known pick (a player coming back to the menus).
	/// </summary>
	/// <param name="i_IsRemote">The pick belongs to another client: only the slot is taken.</param>
	public static void ForcePlayerIndex(int i_Index, SpawnData i_Data, bool i_IsRemote = false)
	{
		m_TakenSlots[i_Index] = true;
		if (!i_IsRemote)
		{
			m_SlotPicks[i_Index] = i_Data.m_CharacterData;
		}
	}

	/// <summary>Player slots in use, in slot order.</summary>
	public static List<int> GetSelectedRosterIndices()
	{
		List<int> indices = new List<int>();
		for (int i = 0; i < SLOTS_COUNT; i++)
		{
			if (m_TakenSlots[i])
			{
				indices.Add(i);
			}
		}

		return indices;
	}

	/// <summary>
	/// Frees a player slot and the colour of its pick.
	/// </summary>
	public static void ResetIndexAt(int i_Index, SpawnData i_Data)
	{
		FreeSlot(i_Index, i_Data.IsSetup ? i_Data.m_ColorScheme : -1);
	}

	/// <summary>
	/// Frees a player slot and its colour; characters are shared and never taken.
	/// </summary>
	public static void ResetIndexAt(int i_Index, int i_ColorIndex, int i_CharacterIndex)
	{
		FreeSlot(i_Index, i_ColorIndex);
	}

	private static void FreeSlot(int i_Index, int i_ColorIndex)
	{
		if (i_Index >= 0 && i_Index < SLOTS_COUNT)
		{
			m_TakenSlots[i_Index] = false;
			m_SlotPicks[i_Index] = null;
		}

		if (i_ColorIndex >= 0 && i_ColorIndex < COLORS_COUNT)
		{
			SetColorAt(i_ColorIndex, false, false);
		}
	}

#endregion
#region Methods - Colours

	public static bool IsLocked(int i_ColorIndex)
	{
		return m_LockedColors[i_ColorIndex];
	}

	/// <summary>
	/// Locks or releases a colour.
	/// </summary>
	/// <param name="i_Notify">Raises m_OnColorLocked.</param>
	public static void SetColorAt(int i_ColorIndex, bool i_Locked, bool i_Notify)
	{
		m_LockedColors[i_ColorIndex] = i_Locked;

		if (i_Notify && m_OnColorLocked != null)
		{
			m_OnColorLocked(i_ColorIndex, i_Locked);
		}
	}

	/// <summary>Locks a colour of a player coming back to the menus.</summary>
	public static void ForceColorIndex(int i_ColorIndex)
	{
		if (i_ColorIndex >= 0 && i_ColorIndex < COLORS_COUNT)
		{
			m_LockedColors[i_ColorIndex] = true;
		}
	}

	/// <summary>
	/// First free colour from a colour (included), going up or down; -1 when all are locked.
	/// </summary>
	/// <param name="i_GetNext">Going up.</param>
	/// <param name="i_Lock">Also locks the colour found.</param>
	/// <param name="i_From">Colour to start from.</param>
	/// <param name="i_Notify">Raises m_OnColorLocked when locking.</param>
	public static int GetNextAvailableColor(bool i_GetNext, bool i_Lock, int i_From, bool i_Notify)
	{
		int color = Mathf.Clamp(i_From, 0, COLORS_COUNT - 1);
		for (int i = 0; i < COLORS_COUNT; i++)
		{
			if (!m_LockedColors[color])
			{
				if (i_Lock)
				{
					SetColorAt(color, true, i_Notify);
				}
				return color;
			}

			color = (color + (i_GetNext ? 1 : COLORS_COUNT - 1)) % COLORS_COUNT;
		}

		return -1;
	}

#endregion
}
