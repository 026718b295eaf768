/*
 * Sends a ball spawn to every client, the sender included, through one RPC. Each client then
 * applies the ball type, repositions the ball and registers it with the level manager.
 */
using Photon.Pun;
using UnityEngine;

public class SoccerBall_Online : MonoBehaviourPun
{
    private const string REMOTE_SETUP = "RemoteSetup";

    public void RemoteSpawn(int i_BallIndex, int i_SpecialType, Vector3 i_Pos, bool i_IsInitial)
	{
		base.photonView.RPC(REMOTE_SETUP, RpcTarget.All, new object[]
		{
			i_BallIndex,
			i_SpecialType,
			i_Pos,
			i_IsInitial
		});
    }

    [PunRPC]
	private void RemoteSetup(int i_BallIndex, int i_SpecialType, Vector3 i_Pos, bool i_IsInitial)
	{
        // The special type travels as an int and is cast back to SoccerBall.SpecialType.
        if (i_SpecialType == (int)SoccerBall.SpecialType.DoublePoints)
        {
            WwiseManager.Play(SoundID.ui_golden_double_appears, this.gameObject);
        }

        SoccerBall soccerBall = base.GetComponent<SoccerBall>();
		soccerBall.SetSpecialType(i_BallIndex, (SoccerBall.SpecialType)i_SpecialType);
		if (i_IsInitial)
		{
			soccerBall.Reposition(i_Pos, false, null, true);
		}
		else if (OnlineManager.IsMaster)
		{
			// Only the master passes UpdateBallInfos as the reposition callback. Other clients,
			// and initial spawns, pass null.
			soccerBall.Reposition(i_Pos, false, new System.Action(SoccerLevelManager.Instance.UpdateBallInfos), true);
		}
		else
		{
			soccerBall.Reposition(i_Pos, false, null, true);
		}
		SoccerLevelManager.Instance.RegisterBall(soccerBall);
	}
}
