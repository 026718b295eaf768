/*
 * Sends a spawn point's setup to all clients as an RPC, which calls CollectorSpawnPoint.Setup on
 * each.
 */
using Photon.Pun;

public class CollectorSpawnPoint_Online : MonoBehaviourPun
{
    private const string REMOTE_SETUP_SP = "SetupSP";

    public void RemoteSetupSP(int i_PlayerID, int i_ColorScheme)
    {
        photonView.RPC(REMOTE_SETUP_SP, RpcTarget.All, i_PlayerID, i_ColorScheme);
    }

    [PunRPC]
    private void SetupSP(int i_PlayerID, int i_ColorScheme)
    {
        GetComponent<CollectorSpawnPoint>().Setup(i_PlayerID, i_ColorScheme);
    }
}
