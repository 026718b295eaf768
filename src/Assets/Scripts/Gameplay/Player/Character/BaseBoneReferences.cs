/*
 * Holds a serialized list of bone IDs with their transforms and resolves a bone by ID. When an ID
 * is not listed yet, it searches by name and adds the result to the list.
 */
using System;
using System.Collections.Generic;
using JALVIBEX.CharacterSystem;
using UnityEngine;

namespace JALVIBEX.CharacterSystem
{
    [Serializable]
    public class BoneData
    {
        public BoneID m_ID;
        public Transform m_Transform;

        public BoneData(BoneID i_ID, Transform i_Transform)
        {
            m_ID = i_ID;
            m_Transform = i_Transform;
        }
    }
}

public class BaseBoneReferences : MonoBehaviour
{
    [SerializeField]
    protected List<BoneData> m_Bones = new List<BoneData>();

    //Bone by ID; a bone missing from the list is looked up by name under the character, else the character's root stands for it
    public virtual BoneData GetBoneData(BoneID i_BoneID)
    {
        for (int i = 0; i < m_Bones.Count; i++)
        {
            // Entries with a null transform are passed over. A listed but broken bone therefore
            // falls through to the name search, and a second entry for that ID is appended.
            if (m_Bones[i] != null && m_Bones[i].m_ID == i_BoneID && m_Bones[i].m_Transform != null)
            {
                return m_Bones[i];
            }
        }

        // A bone ID is matched by its enum name exactly as written.
        Transform bone = FindChild(transform, i_BoneID.ToString());
        BoneData data = new BoneData(i_BoneID, bone != null ? bone : transform);
        // Caching the result means even the root fallback is returned on later calls without a new
        // search.
        m_Bones.Add(data);

        return data;
    }

    /// <summary>
    /// Depth-first: each child is tested, then its whole subtree, before the next sibling.
    /// </summary>
    private static Transform FindChild(Transform i_Parent, string i_Name)
    {
        for (int i = 0; i < i_Parent.childCount; i++)
        {
            Transform child = i_Parent.GetChild(i);
            if (child.name == i_Name)
            {
                return child;
            }

            Transform found = FindChild(child, i_Name);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }
}
