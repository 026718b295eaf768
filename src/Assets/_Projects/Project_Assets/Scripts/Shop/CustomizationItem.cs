using UnityEngine;

/// <summary>
/// An accessory model: the bone it is worn on, its place there and its place in the shop.
/// </summary>
public class CustomizationItem : MonoBehaviour
{
    [SerializeField] private BoneID m_Bone = BoneID.Head;           /// <summary>Bone the accessory follows.</summary>
    [SerializeField] private Vector3 m_Position = Vector3.zero;     /// <summary>Local position on the bone.</summary>
    [SerializeField] private Vector3 m_Rotation = Vector3.zero;     /// <summary>Local euler angles on the bone.</summary>
    [SerializeField] private Vector3 m_Scale = Vector3.one;         /// <summary>Local scale on the bone.</summary>

    [Header("Shop")]
    [SerializeField] private Vector3 m_ShopPosition = Vector3.zero;
    [SerializeField] private Vector3 m_ShopRotation = Vector3.zero;
    [SerializeField] private Vector3 m_ShopScale = Vector3.one;

    public Vector3 ShopPosition { get { return m_ShopPosition; } }
    public Vector3 ShopRotation { get { return m_ShopRotation; } }
    public Vector3 ShopScale { get { return m_ShopScale; } }

    /// <summary>
    /// Puts the accessory on its bone of a character.
    /// </summary>
    public void AttachToBone(CharacterBones i_Bones)
    {
        transform.SetParent(i_Bones.GetBoneData(m_Bone).m_Transform, false);
        transform.localPosition = m_Position;
        transform.localRotation = Quaternion.Euler(m_Rotation);
        transform.localScale = m_Scale;
    }
}
