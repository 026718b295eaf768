using UnityEngine;
using System;

/// <summary>
/// The base class for all Custom Maps shared between Input APIs (Rewired, Xinput, Steam, etc.)
/// </summary>
public class CustomJoystickMap : ScriptableObject
{
#region Structures

	/// <summary>
	/// Map information for each action.
	/// </summary>
	[Serializable]
	public struct MapInfo
	{
		#region Fields

		[SerializeField] private string m_Action;												/// <summary>Action name.</summary>
		public int m_ID;																		/// <summary>ID for this action.</summary>
		public bool m_Invert;																	/// <summary>Invert axis.</summary>

		#endregion
		#region Methods

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="i_Action">Action name.</param>
		public MapInfo(string i_Action) 
		{
			m_Action 	= i_Action;
			m_ID 		= 0;
			m_Invert 	= false;
		}
		/// <summary>
		/// Verifies if this action is the reference.
		/// </summary>
		/// <param name="i_ActionName">Specified action.</param>
		/// <returns>True if is right action.</returns>
		public bool IsAction(string i_ActionName)
		{
			return m_Action == i_ActionName;
		}

		#endregion
	}

#endregion
#region Fields

	[SerializeField] private MapInfo[] 			m_Mappings;													/// <summary>All mappings.</summary>

#endregion
#region Accessors

	/// <summary>
	/// Retrieves ID of controller by comparing the action name.
	/// </summary>
	/// <param name="i_ActionName">Action Name.</param>
	/// <returns>ID on controller.</returns>
	public int GetIDByAction(string i_ActionName)
	{
		for(int i = 0 ; i < m_Mappings.Length; i++)
		{
			if(m_Mappings[i].IsAction(i_ActionName))
			{
				return m_Mappings[i].m_ID;
			}
		}

		return -1;
	}
	/// <summary>
	/// Retrieves MapInfo of controller by comparing the action name.
	/// </summary>
	/// <param name="i_ActionName">Action Name.</param>
	/// <returns>MapInfo on controller.</returns>
	public MapInfo GetMapInfoByAction(string i_ActionName)
	{
		for(int i = 0 ; i < m_Mappings.Length; i++)
		{
			if(m_Mappings[i].IsAction(i_ActionName))
			{
				return m_Mappings[i];
			}
		}

		return new MapInfo();
	}
#endregion
}
