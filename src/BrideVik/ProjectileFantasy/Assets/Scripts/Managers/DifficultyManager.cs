using UnityEngine;

/// <summary>
/// Difficulty of the CPU players.
/// </summary>
public class DifficultyManager : Singleton<DifficultyManager>
{
#region Fields

	public enum Difficulty { Easy, Medium, Hard }

	private const string	DIFFICULTY_SAVE_KEY		= "Difficulty";								/// <summary>Save key.</summary>
	private const int		DIFFICULTY_COUNT		= 3;										/// <summary>Number of difficulties.</summary>

	private static readonly LocID[] DIFFICULTY_LOC_IDS = { LocID.Setting_Easy, LocID.Setting_Medium, LocID.Setting_Hard };

	[SerializeField] private Difficulty m_Difficulty = Difficulty.Medium;						/// <summary>Current difficulty.</summary>

#endregion
#region Properties

	/// <summary>If the CPU players are at the hardest level.</summary>
	public bool IsHard { get { return m_Difficulty == Difficulty.Hard; } }

#endregion
#region Methods

	protected override void Awake()
	{
		base.Awake();

		m_Difficulty = (Difficulty)Mathf.Clamp(PlayerPrefs.GetInt(DIFFICULTY_SAVE_KEY, (int)m_Difficulty), 0, DIFFICULTY_COUNT - 1);
	}

	public Difficulty GetCurrentDifficulty()
	{
		return m_Difficulty;
	}

	public LocID GetCurrentDifficultyLocID()
	{
		return DIFFICULTY_LOC_IDS[(int)m_Difficulty];
	}

	public void IncreaseDifficulty(bool i_Save)
	{
		SetDifficulty(((int)m_Difficulty + 1) % DIFFICULTY_COUNT, i_Save);
	}

	public void DecreaseDifficulty(bool i_Save)
	{
		SetDifficulty(((int)m_Difficulty + DIFFICULTY_COUNT - 1) % DIFFICULTY_COUNT, i_Save);
	}

	/// <summary>
	/// Sets the difficulty.
	/// </summary>
	/// <param name="i_Difficulty">Difficulty index.</param>
	/// <param name="i_Save">If the choice is kept for the next runs (a value received from the room is not).</param>
	public void SetDifficulty(int i_Difficulty, bool i_Save)
	{
		m_Difficulty = (Difficulty)Mathf.Clamp(i_Difficulty, 0, DIFFICULTY_COUNT - 1);

		if (i_Save)
		{
			PlayerPrefs.SetInt(DIFFICULTY_SAVE_KEY, (int)m_Difficulty);
			PlayerPrefs.Save();
		}
	}

#endregion
}
