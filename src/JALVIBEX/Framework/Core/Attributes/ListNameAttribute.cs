using System;
using UnityEngine;

// Shows the elements of a list by their name in the inspector.
[AttributeUsage(AttributeTargets.Field)]
public class ListNameAttribute : PropertyAttribute
{
}
