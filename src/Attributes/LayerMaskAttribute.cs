/*
 * Field-only marker attribute that carries no data of its own.
 */
namespace JALVIBEX.Attributes
{
	using System;
	using UnityEngine;

	[AttributeUsage(AttributeTargets.Field)]
	public class LayerMaskAttribute : PropertyAttribute
	{
	}
}
