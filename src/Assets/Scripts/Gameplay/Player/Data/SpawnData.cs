/// <summary>
/// A player's pick: character, colour scheme, accessory set and alternate colour (-1 for none).
/// </summary>
public struct SpawnData
{
	public CharacterData m_CharacterData;
	public int m_ColorScheme;
	public int m_SetID;
	public int m_AlternateColorID;

	public SpawnData()
	{
		m_CharacterData = null;
		m_ColorScheme = -1;
		m_SetID = -1;
		m_AlternateColorID = -1;
	}

	public SpawnData(CharacterData i_CharacterData, int i_ColorScheme)
	{
		m_CharacterData = i_CharacterData;
		m_ColorScheme = i_ColorScheme;
		m_SetID = -1;
		m_AlternateColorID = -1;
	}

	/// <summary>If a character has been picked.</summary>
	public bool IsSetup { get { return m_CharacterData != null; } }

	/// <summary>Skin of the character in the picked colour scheme.</summary>
	public CharacterData.Skin GetAlternateSkin()
	{
		return m_CharacterData.GetAlternateSkin(m_ColorScheme);
	}
}
