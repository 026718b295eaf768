using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controller icons, found by the name that the controller reports.
/// </summary>
public class UISpriteControllerData : UIData
{
	[Serializable]
	public class ControllerSprite
	{
		public string m_Name;		/// <summary>Part of the controller name.</summary>
		public Sprite m_Sprite;		/// <summary>Icon of that controller.</summary>
	}

	[SerializeField] private List<ControllerSprite>	m_ControllerSprites = new List<ControllerSprite>();	/// <summary>Icons by controller name.</summary>
	[SerializeField] private Sprite					m_PS4Sprite;											/// <summary>Icon of an unknown PlayStation controller.</summary>
	[SerializeField] private Sprite					m_DefaultSprite;										/// <summary>Icon of any other controller.</summary>

	/// <summary>
	/// Icon of a controller.
	/// </summary>
	/// <param name="i_ControllerName">Name reported by the controller.</param>
	/// <param name="i_UsingPS4">If it is a PlayStation controller.</param>
	public Sprite GetSpriteByName(string i_ControllerName, bool i_UsingPS4)
	{
		if (!string.IsNullOrEmpty(i_ControllerName))
		{
			for (int i = 0; i < m_ControllerSprites.Count; i++)
			{
				if (i_ControllerName.IndexOf(m_ControllerSprites[i].m_Name, StringComparison.OrdinalIgnoreCase) >= 0)
				{
					return m_ControllerSprites[i].m_Sprite;
				}
			}
		}

		return i_UsingPS4 ? m_PS4Sprite : m_DefaultSprite;
	}
}
