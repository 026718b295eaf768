/*
 * Attribute holding options for listing asset bundles: a prefix flag, an optional display-only
 * string and names to ignore.
 */
namespace JALVIBEX.Attributes
{
	using UnityEngine;

	public class ListAssetBundleAttribute : PropertyAttribute
	{
		public bool m_IsPrefix;
		public string m_DisplayOnly;
		public string[] m_Ignore;

		public ListAssetBundleAttribute() 
		{ 
			m_IsPrefix = false;
			m_DisplayOnly = null;
			m_Ignore = null;
		}

		/// <summary>
		/// m_IsPrefix keeps its default false and m_Ignore stays null here.
		/// </summary>
		public ListAssetBundleAttribute(string i_DisplayOnly) 
		{ 
			m_DisplayOnly = i_DisplayOnly;
		}

		public ListAssetBundleAttribute(bool i_IsPrefix, params string[] i_Ignore)
		{
			m_IsPrefix = i_IsPrefix;
			m_Ignore = i_Ignore;
		}
	}
}
