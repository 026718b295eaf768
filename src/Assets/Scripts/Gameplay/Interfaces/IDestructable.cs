using UnityEngine;

//An arena object that breaks apart when hit hard enough
public interface IDestructable
{
    void Shatter(int i_PlayerID, Vector3 i_RelativeVelocity, bool i_ForceDestroy = false);

    void RemoteShatter(int i_PlayerID, Vector3 i_RelativeVelocity, bool i_ForceDestroy = false);
}
