using System;
using UnityEngine;

// On an FX prefab: the bone of a character it attaches to when spawned on that character.
public class FXHandler : MonoBehaviour
{
    // Where an FX spawned on a character faces: the blow's right, up and forward axes and rotation (none when left empty).
    [Serializable]
    public struct PositionInfo
    {
        public Vector3      m_Up;
        public Vector3      m_Right;
        public Vector3      m_Forward;
        public Quaternion   m_Rotation;

        public bool         IsSet { get { return m_Forward != Vector3.zero; } }

        public PositionInfo(Vector3 i_Up, Vector3 i_Right, Vector3 i_Forward, Quaternion i_Rotation)
        {
            m_Up = i_Up;
            m_Right = i_Right;
            m_Forward = i_Forward;
            m_Rotation = i_Rotation;
        }
    }

    [SerializeField]
    private BoneID m_BoneID = BoneID.Root;

    public BoneID BoneID { get { return m_BoneID; } }
}
