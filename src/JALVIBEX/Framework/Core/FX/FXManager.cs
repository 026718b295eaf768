using UnityEngine;

// Spawns the FX by name: from the PoolManager's pools, else from Resources (as FXAttraction does).
public class FXManager : Singleton<FXManager>
{
    public GameObject Spawn(string i_Name, Vector3 i_Position = default, Quaternion i_Rotation = default)
    {
        if (JALVIBEX.PoolManager.Exists() && JALVIBEX.PoolManager.Instance.ContainsObject(i_Name))
            return JALVIBEX.PoolManager.Instance.Spawn(i_Name, i_Position, i_Rotation).gameObject;

        GameObject prefab = Resources.Load<GameObject>(i_Name);
        if (prefab == null)
        {
            // An FX that is only art: a blank one in its place
            GameObject blank = new GameObject(i_Name);
            blank.transform.position = i_Position;
            blank.transform.rotation = IsZero(i_Rotation) ? Quaternion.identity : i_Rotation;
            return blank;
        }

        GameObject fx = Instantiate(prefab, i_Position, IsZero(i_Rotation) ? Quaternion.identity : i_Rotation);
        fx.name = prefab.name;
        return fx;
    }

    // Spawned under i_Parent, at its place.
    public GameObject Spawn(string i_Name, Transform i_Parent)
    {
        GameObject fx = Spawn(i_Name, i_Parent != null ? i_Parent.position : Vector3.zero, i_Parent != null ? i_Parent.rotation : Quaternion.identity);
        if (fx != null && i_Parent != null)
            fx.transform.SetParent(i_Parent, true);
        return fx;
    }

    // Spawned on the character's bone that the FX's FXHandler names (the root without one), facing as i_PositionInfo says.
    public GameObject Spawn(string i_Name, BaseBoneReferences i_Bones, FXHandler.PositionInfo i_PositionInfo = default)
    {
        GameObject fx = Spawn(i_Name);
        if (fx == null)
            return null;

        FXHandler handler = fx.GetComponent<FXHandler>();
        Transform bone = i_Bones.GetBoneData(handler != null ? handler.BoneID : BoneID.Root).m_Transform;
        fx.transform.SetParent(bone, false);
        fx.transform.localPosition = Vector3.zero;
        fx.transform.localRotation = Quaternion.identity;
        if (i_PositionInfo.IsSet)
            fx.transform.rotation = i_PositionInfo.m_Rotation;
        return fx;
    }

    public void Despawn(GameObject i_FX, float i_Delay = -1f)
    {
        if (i_FX == null)
            return;

        if (JALVIBEX.PoolManager.Exists())
            JALVIBEX.PoolManager.Instance.Despawn(i_FX, i_Delay);
        else if (i_Delay > 0f)
            Destroy(i_FX, i_Delay);
        else
            Destroy(i_FX);
    }

    private static bool IsZero(Quaternion i_Rotation)
    {
        return i_Rotation.x == 0f && i_Rotation.y == 0f && i_Rotation.z == 0f && i_Rotation.w == 0f;
    }
}
