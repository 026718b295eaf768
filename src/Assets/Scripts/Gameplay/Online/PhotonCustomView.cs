using Photon.Pun;
using UnityEngine;

//Keeps a shared body's place and speed the same on every client: the owner writes them, the others follow
public class PhotonCustomView : MonoBehaviourPun, IPunObservable
{
    private Rigidbody m_Rigidbody;

    private void Awake()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.IsWriting)
        {
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
            stream.SendNext(m_Rigidbody != null ? m_Rigidbody.velocity : Vector3.zero);
        }
        else
        {
            transform.position = (Vector3)stream.ReceiveNext();
            transform.rotation = (Quaternion)stream.ReceiveNext();
            Vector3 velocity = (Vector3)stream.ReceiveNext();

            if (m_Rigidbody != null && !m_Rigidbody.isKinematic)
            {
                m_Rigidbody.velocity = velocity;
            }
        }
    }
}
