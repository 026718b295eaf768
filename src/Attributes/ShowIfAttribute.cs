/*
 * Attribute for fields or properties storing a condition string, empty unless the constructor
 * replaces it.
 */
namespace JALVIBEX.Attributes
{
	using UnityEngine;
	using System;

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
	public class ShowIfAttribute : PropertyAttribute
	{
		public string 	m_Condition	= "";

		public ShowIfAttribute (string i_Condition)
		{
			this.m_Condition = i_Condition;
		}
	}
}
