using UnityEngine;

//An object that merges with the one a player already holds when aspired into it
public interface ICombinable
{
    void Combine(int i_PlayerID, Rigidbody i_CurrentStuck);
}
