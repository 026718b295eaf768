/*
 * Marker attribute without data, allowed at most once per field.
 */
namespace JALVIBEX.Attributes
{
	using System;
	using UnityEngine;

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public class TagAttribute : PropertyAttribute
	{
	}
}
