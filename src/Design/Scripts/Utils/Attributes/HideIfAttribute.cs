/*
 * Marks a field or property with a condition string, kept in m_Condition; the attribute itself
 * only stores that string.
 */
namespace JALVIBEX.Attributes
{
    using UnityEngine;
    using System;

    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property, Inherited = true)]
    public class HideIfAttribute : PropertyAttribute
    {
        public string m_Condition = "";
        public HideIfAttribute(string i_Condition)
        {
            m_Condition = i_Condition;
        }

    }
}
