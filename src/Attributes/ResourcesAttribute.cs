/*
 * Attribute carrying an optional System.Type and folder exception names; each constructor leaves
 * the members it does not set null.
 */
namespace JALVIBEX.Attributes
{
	using UnityEngine;

	public class ResourcesAttribute : PropertyAttribute
	{
		public string[]	m_FolderExceptions;
		public System.Type	m_Type;

		public ResourcesAttribute()
		{
			m_FolderExceptions = null;
		}

		/// <summary>
		/// Given only a type, params makes m_FolderExceptions an empty array rather than null.
		/// </summary>
		public ResourcesAttribute(System.Type i_Type, params string[] i_FolderExceptions)
		{
			m_Type = i_Type;
			m_FolderExceptions = i_FolderExceptions;
		}

		public ResourcesAttribute(params string[] i_FolderExceptions)
		{
			m_FolderExceptions = i_FolderExceptions;
		}
	}
}
