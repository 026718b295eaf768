/*
 * Tracks achievement progress and a coin balance, persists both under one save key, and mirrors
 * progress to Steam stats and achievements. The serialized m_AchievementInfos list defines each
 * achievement's category, unlock type, target and coin reward. Per-player state lives in SaveInfo
 * as AchievementSaveInfo entries, matched to definitions by ID string. Awake loads the save and
 * reconciles it with the definitions in SetupList before handing the instance to
 * AchievementProcess. Add and Unlock raise progress, and reaching a target goes through
 * OnAchievementUnlocked, which queues a popup, pays coins, reports to Steam and saves.
 */
using System;
using System.Collections.Generic;
using JALVIBEX.Attributes;
using JALVIBEX.Save;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

public class AchievementManager : Singleton<AchievementManager>
{
	/// <summary>
	/// Category names are stored as strings in Info.m_Category, and GetInfosByCategory slices by
	/// the first and last index of each name.
	/// </summary>
	public enum Category
	{
		General,
		PerfectStorm,
		Sportsball,
		Dodgeball,
		SnowBall,
		Marble,
		AirHockey
	}

	/// <summary>
	/// Stored by name in Info.m_UnlockType; Manual means there is no progress target.
	/// </summary>
	private enum UnlockType
	{
		Manual,
		Progression_Int,
		Progression_Int_Bitwise,
		Progression_Float
	}

	[Serializable]
	public class Info
	{
		/// <summary>
		/// The same string is passed to SteamUserStats as both the stat name and the achievement
		/// name.
		/// </summary>
		[JALVIBEX.Attributes.Enum(typeof(AchievementID), true, "", true)]
		public string m_ID = "";

		[JALVIBEX.Attributes.Enum(typeof(Category), true, "", false)]
		[SerializeField]
		private string m_Category = "";

		[JALVIBEX.Attributes.Enum(typeof(LocID), true, "", true)]
		public string m_DisplayName = "";

		[JALVIBEX.Attributes.Enum(typeof(LocID), true, "", true)]
		public string m_Description = "";

		[JALVIBEX.Attributes.Enum(typeof(UnlockType), true, "", true)]
		[SerializeField]
		private string m_UnlockType = "";

		[SerializeField]
		private int m_Coins;

		[SerializeField]
		private int m_TargetInt;

		[SerializeField]
		private float m_TargetFloat;

		/// <summary>
		/// Every unlock type other than Manual counts as having a target.
		/// </summary>
		public bool HasTarget => m_UnlockType != UnlockType.Manual.ToString();

		public bool IsBitwise => m_UnlockType == UnlockType.Progression_Int_Bitwise.ToString();

		/// <summary>
		/// Only Progression_Float reads m_TargetFloat; the other types widen m_TargetInt to float.
		/// For bitwise achievements the target is compared against a count of set bits.
		/// </summary>
		public float Target
		{
			get
			{
				if (m_UnlockType == UnlockType.Progression_Float.ToString())
				{
					return m_TargetFloat;
				}
				return m_TargetInt;
			}
		}

		public int Coins => m_Coins;

		public string Category => m_Category;

		public bool IsFloatType => m_UnlockType == UnlockType.Progression_Float.ToString();

		/// <summary>
		/// For any category except General, m_Category is parsed back into the enum, and the
		/// localized mode title goes to GetString as an extra argument. A string that is not a
		/// Category name makes Enum.Parse throw.
		/// </summary>
		public string RealDisplayName
		{
			get
			{
				if (!m_Category.Equals(AchievementManager.Category.General.ToString()))
				{
					return LocalizationManager.GetString(m_DisplayName, GetModeNameByCategory((AchievementManager.Category)System.Enum.Parse(typeof(AchievementManager.Category), m_Category)));
				}
				return LocalizationManager.GetString(m_DisplayName);
			}
		}

		public string RealDescription
		{
			get
			{
				if (!m_Category.Equals(AchievementManager.Category.General.ToString()))
				{
					return LocalizationManager.GetString(m_Description, GetModeNameByCategory((AchievementManager.Category)System.Enum.Parse(typeof(AchievementManager.Category), m_Category)));
				}
				return LocalizationManager.GetString(m_Description);
			}
		}

		/// <summary>
		/// General has no case here, so it would fall through to LocID.COUNT. RealDisplayName and
		/// RealDescription call this only for other categories.
		/// </summary>
		private string GetModeNameByCategory(AchievementManager.Category i_Category)
		{
			LocID i_Text = LocID.COUNT;
			switch (i_Category)
			{
			case AchievementManager.Category.AirHockey:
				i_Text = LocID.Hockey_Title;
				break;
			case AchievementManager.Category.Dodgeball:
				i_Text = LocID.Dodgeball_Title;
				break;
			case AchievementManager.Category.Marble:
				i_Text = LocID.Collector_Title;
				break;
			case AchievementManager.Category.PerfectStorm:
				i_Text = LocID.PerfectStorm_Title;
				break;
			case AchievementManager.Category.SnowBall:
				i_Text = LocID.SnowballFight_Title;
				break;
			case AchievementManager.Category.Sportsball:
				i_Text = LocID.Sportsball_Title;
				break;
			}
			return LocalizationManager.GetString(i_Text);
		}
	}

	[Serializable]
	public class SaveInfo
	{
		public int m_Coins;

		public List<AchievementSaveInfo> m_AchievementSaveInfos = new List<AchievementSaveInfo>();

		/// <summary>
		/// Recounted on every read by scanning all entries.
		/// </summary>
		public int Unlocked
		{
			get
			{
				int unlockedCount = 0;
				for (int i = 0; i < m_AchievementSaveInfos.Count; i++)
				{
					if (m_AchievementSaveInfos[i].m_IsUnlocked)
					{
						unlockedCount++;
					}
				}
				return unlockedCount;
			}
		}

		public int Total => m_AchievementSaveInfos.Count;

		public AchievementSaveInfo GetSaveInfoByIndex(int i_Index)
		{
			return m_AchievementSaveInfos[i_Index];
		}

		/// <summary>
		/// A linear search by ID that logs an error and returns null when nothing matches.
		/// </summary>
		public AchievementSaveInfo GetSaveInfoByID(string i_ID)
		{
			for (int i = 0; i < m_AchievementSaveInfos.Count; i++)
			{
				if (m_AchievementSaveInfos[i].m_ID.Equals(i_ID))
				{
					return m_AchievementSaveInfos[i];
				}
			}
			UnityEngine.Debug.LogError((object)("AchievementSaveInfo not found => " + i_ID));
			return null;
		}

		/// <summary>
		/// New entries go to the front, so list order does not follow definition order; lookups are
		/// by ID.
		/// </summary>
		public void Insert(AchievementSaveInfo i_AchSaveInfo)
		{
			m_AchievementSaveInfos.Insert(0, i_AchSaveInfo);
		}

		public void RemoveAt(int i_Index)
		{
			m_AchievementSaveInfos.RemoveAt(i_Index);
		}

		public bool HasEnoughCoins(int i_Price)
		{
			return i_Price <= m_Coins;
		}

		/// <summary>
		/// Earned coins also count as progress toward General_Earn10kCoins. Adding 500 coins adds
		/// 500 to its m_Current. Once it is unlocked, only a delayed save is requested.
		/// </summary>
		public void AddCoins(int i_Coins)
		{
			m_Coins += i_Coins;
			AchievementSaveInfo saveInfoByID = GetSaveInfoByID(AchievementID.General_Earn10kCoins.ToString());
			if (!saveInfoByID.m_IsUnlocked)
			{
				Singleton<AchievementManager>.Instance.Add(saveInfoByID, i_Coins);
			}
			else
			{
				Singleton<AchievementManager>.Instance.Save();
			}
		}

		public void RemoveCoins(int i_Coins)
		{
			m_Coins -= i_Coins;
			Singleton<AchievementManager>.Instance.Save();
		}
	}

	[Serializable]
	public class AchievementSaveInfo
	{
		/// <summary>
		/// m_Current holds the running total for counter types. For bitwise types it holds a
		/// bitmask stored as a float.
		/// </summary>
		public bool m_IsUnlocked;

		public string m_ID;

		public float m_Current;

		public AchievementSaveInfo(bool i_IsUnlocked, string i_ID, float i_Current)
		{
			m_IsUnlocked = i_IsUnlocked;
			m_ID = i_ID;
			m_Current = i_Current;
		}

		/// <summary>
		/// Counts the set bits in all 32 bits of the truncated mask. A mask of 9 (binary 1001)
		/// gives 2.
		/// </summary>
		public int CurrentBitwise()
		{
			int setBitCount = 0;
			for (int i = 0; i < 32; i++)
			{
				if (IsBitwiseSet((int)m_Current, i))
				{
					setBitCount++;
				}
			}
			return setBitCount;
		}
	}

	/// <summary>
	/// Seconds each unlock popup stays up; Update and OnAchievementUnlocked use the same literal
	/// 4.5f.
	/// </summary>
	public const float DISPLAY_TIME = 4.5f;

	/// <summary>
	/// A reused buffer: every GetInfosByCategory call clears it and returns the same list, so a
	/// later call overwrites an earlier result.
	/// </summary>
	private List<Info> m_CategoryInfos = new List<Info>();

	private const string ACHIEVEMENTS_SAVE_KEY = "Achievements";

	[SerializeField]
	private List<Info> m_AchievementInfos;

	/// <summary>
	/// Set when progress changes during gameplay; Reset turns it into a save request.
	/// </summary>
	private bool m_QueueSave;

	/// <summary>
	/// Set by Save(true); the next Update performs the actual write.
	/// </summary>
	private bool m_DelaySave;

	/// <summary>
	/// IDs waiting for a popup. Index 0 is the one currently on screen.
	/// </summary>
	private List<string> m_QueuedUnlocked = new List<string>();

	private float m_DisplayTimer;

	private SaveInfo m_SaveInfo;

	public int Unlocked => m_SaveInfo.Unlocked;

	public int Total => m_SaveInfo.Total;

	public int Coins => m_SaveInfo.m_Coins;

	public void GetUnlockedAndTotalByCategory(Category i_Category, out int i_Current, out int i_Total)
	{
		List<Info> infosByCategory = GetInfosByCategory(i_Category.ToString());
		i_Current = 0;
		i_Total = infosByCategory.Count;
		for (int i = 0; i < infosByCategory.Count; i++)
		{
			if (GetSaveInfoByID(infosByCategory[i].m_ID).m_IsUnlocked)
			{
				i_Current++;
			}
		}
	}

	public Info GetInfoByIndex(int i_ID)
	{
		return m_AchievementInfos[i_ID];
	}

	public Info GetInfoByID(string i_ID)
	{
		for (int i = 0; i < m_AchievementInfos.Count; i++)
		{
			if (m_AchievementInfos[i].m_ID.Equals(i_ID))
			{
				return m_AchievementInfos[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Returns every definition from the category's first index to its last index inclusive, so the
	/// category's entries must be contiguous. A category with no entries gives -1 for both bounds,
	/// and indexing -1 throws.
	/// </summary>
	public List<Info> GetInfosByCategory(string i_Category)
	{
		int minByCategory = GetMinByCategory(i_Category);
		int maxByCategory = GetMaxByCategory(i_Category);
		m_CategoryInfos.Clear();
		for (int i = minByCategory; i <= maxByCategory; i++)
		{
			m_CategoryInfos.Add(m_AchievementInfos[i]);
		}
		return m_CategoryInfos;
	}

	private int GetMinByCategory(string i_Category)
	{
		for (int i = 0; i < m_AchievementInfos.Count; i++)
		{
			if (m_AchievementInfos[i].Category.Equals(i_Category))
			{
				return i;
			}
		}
		return -1;
	}

	private int GetMaxByCategory(string i_Category)
	{
		for (int i = m_AchievementInfos.Count - 1; i >= 0; i--)
		{
			if (m_AchievementInfos[i].Category.Equals(i_Category))
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Load runs first, so AchievementProcess.Init receives an instance whose save list already
	/// matches the definitions.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		Load();
		AchievementProcess.Init(Instance);
	}

	private void Start()
	{
	}

	/// <summary>
	/// The popup timer runs on unscaled time, so popups still expire while timeScale is 0. When it
	/// expires, the shown ID is dropped and the next queued one gets a full 4.5 seconds.
	/// </summary>
	private void Update()
	{
		if (m_DelaySave)
		{
			Save(i_Delay: false);
			m_DelaySave = false;
		}
		if (m_DisplayTimer > 0f)
		{
			m_DisplayTimer -= Time.unscaledDeltaTime;
			if (m_DisplayTimer <= 0f)
			{
				m_QueuedUnlocked.RemoveAt(0);
				if (m_QueuedUnlocked.Count > 0)
				{
					DisplayAchievementUI(m_QueuedUnlocked[0]);
					m_DisplayTimer = 4.5f;
				}
			}
		}
	}

	/// <summary>
	/// Save() here only requests a delayed save, so the file is written on the following Update.
	/// </summary>
	public void Reset()
	{
		if (m_QueueSave)
		{
			Save();
			m_QueueSave = false;
		}
	}

	/// <summary>
	/// Also refreshes the shop window's coin display if that window exists.
	/// </summary>
	public void AddCoins(int i_Coins)
	{
		m_SaveInfo.AddCoins(i_Coins);
		ShopWindow shopWindow = (ShopWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.AchievementsRewardsShopWindow);
		if (shopWindow != null)
		{
			shopWindow.UpdateCoins();
		}
	}

	public void RemoveCoins(int i_Coins)
	{
		m_SaveInfo.RemoveCoins(i_Coins);
	}

	/// <summary>
	/// For bitwise achievements, i_Value is a bit index, not an amount, and setting a bit that is
	/// already set changes nothing. Progress is the number of distinct bits. Setting bits 0 and 3
	/// makes the mask 9 and the progress 2, which unlocks a target of 2. This branch does not
	/// return early once unlocked: a new bit still updates the stat and saves, but cannot unlock
	/// again.
	/// </summary>
	public void Add(AchievementSaveInfo i_SaveInfo, int i_Value, bool i_AutoSave = true)
	{
		Info infoByID = GetInfoByID(i_SaveInfo.m_ID);
		if (infoByID.IsBitwise)
		{
			int bitmask = (int)i_SaveInfo.m_Current;
			if (!IsBitwiseSet(bitmask, i_Value))
			{
				BitwiseSetInt(ref bitmask, i_Value);
				i_SaveInfo.m_Current = bitmask;
				float current = (infoByID.IsBitwise ? ((float)i_SaveInfo.CurrentBitwise()) : i_SaveInfo.m_Current);
				SteamUserStats.SetStat(i_SaveInfo.m_ID, (int)current);
				if (current >= infoByID.Target && !i_SaveInfo.m_IsUnlocked)
				{
					OnAchievementUnlocked(i_SaveInfo, infoByID.Coins);
				}
				else if (i_AutoSave)
				{
					// While a game is in progress, only a save is queued, and Reset flushes it
					// later.
					if (Singleton<GameManager>.Exists() && GameManager.IsInGameState)
					{
						m_QueueSave = true;
					}
					else
					{
						Save();
					}
				}
			}
		}
		else
		{
			// Counter types add i_Value and stop once unlocked. The Steam stat is sent as a float
			// or an int to match the unlock type.
			if (i_SaveInfo.m_IsUnlocked)
			{
				return;
			}
			i_SaveInfo.m_Current += i_Value;
			if (infoByID.IsFloatType)
			{
				SteamUserStats.SetStat(i_SaveInfo.m_ID, i_SaveInfo.m_Current);
			}
			else
			{
				SteamUserStats.SetStat(i_SaveInfo.m_ID, (int)i_SaveInfo.m_Current);
			}
			if (i_SaveInfo.m_Current >= infoByID.Target)
			{
				OnAchievementUnlocked(i_SaveInfo, infoByID.Coins);
			}
			else if (i_AutoSave)
			{
				if (Singleton<GameManager>.Exists() && GameManager.IsInGameState)
				{
					m_QueueSave = true;
				}
				else
				{
					Save();
				}
			}
		}
	}

	public void Add(AchievementID i_ID, int i_Value = 1, bool i_AutoSave = true)
	{
		Add(GetSaveInfoByID(i_ID), i_Value, i_AutoSave);
	}

	/// <summary>
	/// The float overload adds to the total and checks the target, but it does not update the Steam
	/// stat.
	/// </summary>
	public void Add(AchievementSaveInfo i_SaveInfo, float i_Value, bool i_AutoSave = true)
	{
		if (!i_SaveInfo.m_IsUnlocked)
		{
			i_SaveInfo.m_Current += i_Value;
			Info infoByID = GetInfoByID(i_SaveInfo.m_ID);
			if (i_SaveInfo.m_Current >= infoByID.Target)
			{
				OnAchievementUnlocked(i_SaveInfo, infoByID.Coins);
			}
			else if (i_AutoSave)
			{
				if (Singleton<GameManager>.Exists() && GameManager.IsInGameState)
				{
					m_QueueSave = true;
				}
				else
				{
					Save();
				}
			}
		}
	}

	public void Add(AchievementID i_ID, float i_Value, bool i_AutoSave = true)
	{
		Add(GetSaveInfoByID(i_ID), i_Value, i_AutoSave);
	}

	/// <summary>
	/// Unlocks regardless of progress; it does nothing if the achievement is already unlocked.
	/// </summary>
	public void Unlock(AchievementSaveInfo i_SaveInfo)
	{
		if (!i_SaveInfo.m_IsUnlocked)
		{
			Info infoByID = GetInfoByID(i_SaveInfo.m_ID);
			OnAchievementUnlocked(i_SaveInfo, infoByID.Coins);
		}
	}

	public void Unlock(AchievementID i_ID)
	{
		Unlock(GetSaveInfoByID(i_ID));
	}

	/// <summary>
	/// Opens the popup window, passes int.MaxValue - 1 to AddWindow, moves the popup to z = -800,
	/// and fills it with the achievement's ID.
	/// </summary>
	private void DisplayAchievementUI(string i_ID)
	{
		Singleton<WindowManager>.Instance.AddWindow(WindowID.AchievementUnlockedPopup, int.MaxValue - 1, false);
		AchievementUnlockedWindow achievementUnlockedWindow = (AchievementUnlockedWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.AchievementUnlockedPopup);
		achievementUnlockedWindow.transform.localPosition = Vector3.forward * -800f;
		achievementUnlockedWindow.SetupAchievement(i_ID);
	}

	/// <summary>
	/// A popup starts right away only when the queue was empty; otherwise Update shows it once
	/// earlier ones expire. Coins are paid through SaveInfo.AddCoins, so they also count toward the
	/// coin achievement, and the shop window is not refreshed. When every entry is unlocked,
	/// UnlockChaosExtreme is called.
	/// </summary>
	private void OnAchievementUnlocked(AchievementSaveInfo i_SaveInfo, int i_Coins)
	{
		Debug.LogError((object)("Achievement Unlocked: " + i_SaveInfo.m_ID));
		if (m_QueuedUnlocked.Count == 0)
		{
			m_DisplayTimer = 4.5f;
			DisplayAchievementUI(i_SaveInfo.m_ID);
		}
		m_QueuedUnlocked.Add(i_SaveInfo.m_ID);
		i_SaveInfo.m_IsUnlocked = true;
		m_SaveInfo.AddCoins(i_Coins);
		if (Unlocked >= Total)
		{
			UnlockableManager.UnlockChaosExtreme();
		}
		SteamUserStats.SetAchievement(i_SaveInfo.m_ID);
		SteamUserStats.StoreStats();
		Save();
	}

	/// <summary>
	/// C# masks an int shift count to its low 5 bits, so an index of 32 sets bit 0.
	/// </summary>
	private void BitwiseSetInt(ref int i_Int, int i_ToSet)
	{
		i_Int |= 1 << i_ToSet;
	}

	private void BitwiseUnsetInt(ref int i_Int, int i_ToUnset)
	{
		i_Int &= ~(1 << i_ToUnset);
	}

	public static bool IsBitwiseSet(int i_Source, int i_Target)
	{
		return (i_Source & (1 << i_Target)) != 0;
	}

	/// <summary>
	/// Replaces the whole save with zeroed entries for every definition and writes it immediately.
	/// </summary>
	public void ClearSave()
	{
		m_SaveInfo = new SaveInfo();
		SetupList();
		Save(i_Delay: false);
	}

	/// <summary>
	/// With i_Delay set, this only sets a flag for Update. Either way the saving overlay is shown,
	/// unless the immediate write throws, in which case the exception is logged and the method
	/// returns early.
	/// </summary>
	public void Save(bool i_Delay = true)
	{
		if (i_Delay)
		{
			m_DelaySave = true;
		}
		else
		{
			try
			{
				SaveGame.Save(ACHIEVEMENTS_SAVE_KEY, m_SaveInfo);
			}
			catch (Exception exception)
			{
				Debug.LogException(exception);
				return;
			}
		}
		SavingOverlayWindow.Show();
	}

	/// <summary>
	/// If loading throws, the error is logged and SetupList builds a fresh SaveInfo when none
	/// exists.
	/// </summary>
	private void Load()
	{
		try
		{
			m_SaveInfo = SaveGame.Load<SaveInfo>(ACHIEVEMENTS_SAVE_KEY);
		}
		catch (Exception exception)
		{
			Debug.LogError(exception, base.gameObject);
		}
		SetupList();
	}

	/// <summary>
	/// Adds a zeroed entry for each defined ID missing from the save. The outer check adds one
	/// whenever there are fewer entries than definitions.
	/// </summary>
	private void SetupList()
	{
		bool needsSave = false;
		if (m_SaveInfo == null)
		{
			m_SaveInfo = new SaveInfo();
			needsSave = true;
		}
		for (int i = 0; i < m_AchievementInfos.Count; i++)
		{
			if (i >= m_SaveInfo.Total)
			{
				m_SaveInfo.Insert(new AchievementSaveInfo(i_IsUnlocked: false, m_AchievementInfos[i].m_ID, 0f));
				needsSave = true;
			}
			bool hasSaveInfo = false;
			for (int j = 0; j < m_SaveInfo.Total; j++)
			{
				if (m_AchievementInfos[i].m_ID.Equals(m_SaveInfo.GetSaveInfoByIndex(j).m_ID))
				{
					hasSaveInfo = true;
					break;
				}
			}
			if (!hasSaveInfo)
			{
				m_SaveInfo.Insert(new AchievementSaveInfo(i_IsUnlocked: false, m_AchievementInfos[i].m_ID, 0f));
				needsSave = true;
			}
		}
		// Pruning runs only when there are more saved entries than definitions. It walks backwards
		// so RemoveAt does not shift entries that are still unchecked.
		if (m_SaveInfo.Total > m_AchievementInfos.Count)
		{
			int total = m_SaveInfo.Total;
			for (int saveIndex = m_SaveInfo.Total - 1; saveIndex >= 0; saveIndex--)
			{
				bool stillUsed = false;
				for (int k = 0; k < m_AchievementInfos.Count; k++)
				{
					if (m_AchievementInfos[k].m_ID.Equals(m_SaveInfo.GetSaveInfoByIndex(saveIndex).m_ID))
					{
						stillUsed = true;
						break;
					}
				}
				if (!stillUsed)
				{
					m_SaveInfo.RemoveAt(saveIndex);
					needsSave = true;
				}
			}
			Debug.LogError((object)("Removed Unused Achievement: Before = " + total + ", After = " + m_SaveInfo.Total + " | AchievementsCount = " + m_AchievementInfos.Count));
		}
		// Any change is written immediately rather than deferred to Update.
		if (needsSave)
		{
			Save(i_Delay: false);
		}
	}

	public AchievementSaveInfo GetSaveInfoByID(AchievementID i_Type)
	{
		return GetSaveInfoByID(i_Type.ToString());
	}

	public AchievementSaveInfo GetSaveInfoByID(string i_ID)
	{
		return m_SaveInfo.GetSaveInfoByID(i_ID);
	}
}
