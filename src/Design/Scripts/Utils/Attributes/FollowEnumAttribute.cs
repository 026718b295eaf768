namespace JALVIBEX.Attributes
{
    using System.Collections.Generic;
    using UnityEngine;

    public class FollowEnumAttribute : PropertyAttribute
    {
        public readonly string[] m_Items;

        /// <summary>
        /// Create a enumeration attributes with a specific type definition
        /// </summary>
        /// <param name="type">The type of the enumeration</param>
        /// <param name="i_ToRemove">The list variants of the enumeration variants to remove</param>
        public FollowEnumAttribute(System.Type type, params string[] i_ToRemove)
        {
            if (type.IsSubclassOf(typeof(System.Enum)))
            {
                m_Items = System.Enum.GetNames(type);
                if (i_ToRemove != null && i_ToRemove.Length > 0)
                {
                    List<string> v_ToChose = new List<string>(m_Items);

                    for (int k = v_ToChose.Count - 1; k >= 0; --k)
                    {
                        for (int i = 0; i < i_ToRemove.Length; ++i)
                        {
                            if (v_ToChose[k] == i_ToRemove[i])
                            {
                                v_ToChose.RemoveAt(k);
                                break;
                            }
                        }
                    }

                    m_Items = v_ToChose.ToArray();
                }

            }
            else
            {
                m_Items = new string[] { "Assign Enumeration Type" };
            }
        }

        /// <summary>
        /// Create a enumeration attribute with specifics variants 
        /// </summary>
        /// <param name="i_Enumerations">Every variants of the enumeration </param>
        public FollowEnumAttribute(params string[] i_Enumerations)
        {
            m_Items = i_Enumerations;
        }
    }
}
