namespace JALVIBEX.Attributes
{
    using UnityEngine;

    public class EnumAttribute : PropertyAttribute
    {
        public readonly string[] m_Items;
        public bool m_UseFilter;
        public bool m_AutoFill;
        public string m_RemovePrefix;

        /// <summary>
        /// Create a enumeration attributes with a specific type definition
        /// </summary>
        /// <param name="type">The type of the enumeration</param>
        /// <param name="i_UseFilter">Use a filter to avoid enumeration variants already used</param>
        /// <param name="i_RemovePrefix">Prefix to remove from the variant names</param>
        /// <param name="i_AutoFill">Fill the value automatically</param>
        public EnumAttribute(System.Type type, bool i_UseFilter = true, string i_RemovePrefix = "", bool i_AutoFill = true)
        {
            m_UseFilter = i_UseFilter;
            m_AutoFill = i_AutoFill;
            m_RemovePrefix = i_RemovePrefix;

            if (type.IsSubclassOf(typeof(System.Enum)))
            {
                m_Items = System.Enum.GetNames(type);
            }
            else
            {
                m_Items = new string[] { "Assign Enumeration Type" };
            }
        }

        /// <summary>
        /// Create a enumeration attribute with specifics variants 
        /// </summary>
        /// <param name="i_UseFilter">Use a filter to avoid enumeration variants already used</param>
        /// <param name="i_RemovePrefix">Prefix to remove from the variant names</param>
        /// <param name="i_Enumerations">Every variant of the enumeration </param>
        public EnumAttribute(bool i_UseFilter = false, string i_RemovePrefix = "", params string[] i_Enumerations)
        {
            m_UseFilter = i_UseFilter;
            m_RemovePrefix = i_RemovePrefix;
            m_Items = i_Enumerations;
        }
    }

}
