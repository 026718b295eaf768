/*
 * Attribute holding the field names of a mask, given directly or taken from an enum's member
 * names.
 */
namespace JALVIBEX.Attributes
{
	using System;
	using UnityEngine;

	[AttributeUsage(AttributeTargets.Field)]
	public class IntMaskAttribute : PropertyAttribute
	{
		public string[] m_Fields;

		public IntMaskAttribute(string[] i_Fields) 
		{
			m_Fields = i_Fields;
		}

		/// <summary>
		/// Enum.GetNames throws ArgumentException when i_Type is not an enum.
		/// </summary>
		public IntMaskAttribute(Type i_Type)
			: this(Enum.GetNames( i_Type )) 
		{ }
	}
}
