using System;
using UnityEngine;

/// <summary>
/// What the interface shows of a player's look.
/// </summary>
[Serializable]
public class PlayerData
{
	public Sprite m_Icon;		/// <summary>Portrait.</summary>
}
