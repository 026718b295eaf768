using Photon.Pun;
using UnityEngine;

//How a velocity sent over the network is applied to the body
public enum VelocityMode : byte
{
    None = 0,
    Add = 1,
    Override = 2,
}

public enum NetUpdateFlags
{
    None = (int)VelocityMode.None,
    AddVelocity = (int)VelocityMode.Add,
    Velocity = (int)VelocityMode.Override,
}

//Routes the pushes and holds a client does on a shared object to the client that simulates it
public class OnlineDispatcher : MonoBehaviourPun
{
    private const string REMOTE_NET_UPDATE = "NetUpdate";
    private const string REMOTE_SET_STUCK = "SetStuck";

    private bool m_IsStuck;
    private Rigidbody m_Rigidbody;

    public bool IsMine => !OnlineManager.IsConnected || photonView.IsMine;

    public bool CanStuck => !m_IsStuck;

    private void Awake()
    {
        m_Rigidbody = GetComponentInChildren<Rigidbody>();
        if (m_Rigidbody == null)
        {
            m_Rigidbody = GetComponentInParent<Rigidbody>();
        }
    }

    //byUpdate: the object is put at i_Position before its velocity changes (a shot), else only pushed
    public void NetUpdateObject(int i_PlayerID, Vector3 i_Position, Vector3 i_Velocity, bool byUpdate, int i_Mode)
    {
        if (IsMine)
        {
            NetUpdate(i_PlayerID, i_Position, i_Velocity, byUpdate, i_Mode);
        }
        else
        {
            photonView.RPC(REMOTE_NET_UPDATE, RpcTarget.All, i_PlayerID, i_Position, i_Velocity, byUpdate, i_Mode);
        }
    }

    [PunRPC]
    private void NetUpdate(int i_PlayerID, Vector3 i_Position, Vector3 i_Velocity, bool byUpdate, int i_Mode)
    {
        //Only the simulating client applies it, the others get the result through the view
        if (!IsMine || m_Rigidbody == null)
        {
            return;
        }

        if (byUpdate)
        {
            m_Rigidbody.position = i_Position;
            transform.position = i_Position;
        }

        switch ((VelocityMode)i_Mode)
        {
            case VelocityMode.Add:
                m_Rigidbody.velocity += i_Velocity;
                break;
            case VelocityMode.Override:
                m_Rigidbody.velocity = i_Velocity;
                break;
        }
    }

    public void Stuck()
    {
        if (!photonView.IsMine)
        {
            photonView.RequestOwnership();
        }

        photonView.RPC(REMOTE_SET_STUCK, RpcTarget.All, true);
    }

    public void Unstuck()
    {
        photonView.RPC(REMOTE_SET_STUCK, RpcTarget.All, false);
    }

    [PunRPC]
    private void SetStuck(bool i_IsStuck)
    {
        m_IsStuck = i_IsStuck;
    }
}
