// A stand-in for Photon PUN (MonoBehaviourPun and MonoBehaviourPunCallbacks), written from this project's callers.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public class MonoBehaviourPun : MonoBehaviour
    {
        private PhotonView m_PhotonView;

        public PhotonView photonView
        {
            get
            {
                if (m_PhotonView == null)
                {
                    m_PhotonView = GetComponent<PhotonView>();
                }
                return m_PhotonView;
            }
        }
    }

    // Hears the callbacks while enabled.
    public class MonoBehaviourPunCallbacks : MonoBehaviourPun, ILobbyCallbacks
    {
        public virtual void OnEnable()
        {
            PhotonNetwork.AddCallbackTarget(this);
        }

        public virtual void OnDisable()
        {
            PhotonNetwork.RemoveCallbackTarget(this);
        }

        /// <summary>
        /// Here these belong to no connection or matchmaking interface, unlike PUN, where this
        /// class also implements IConnectionCallbacks, IMatchmakingCallbacks and IInRoomCallbacks.
        /// This stub's PhotonNetwork reaches them through the class type instead.
        /// </summary>
        public virtual void OnConnectedToMaster() { }
        public virtual void OnDisconnected(DisconnectCause i_Cause) { }

        public virtual void OnJoinedLobby() { }
        public virtual void OnLeftLobby() { }
        public virtual void OnRoomListUpdate(List<RoomInfo> i_RoomList) { }
        public virtual void OnLobbyStatisticsUpdate(List<TypedLobbyInfo> i_LobbyStatistics) { }

        public virtual void OnCreatedRoom() { }
        public virtual void OnCreateRoomFailed(short i_ReturnCode, string i_Message) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRoomFailed(short i_ReturnCode, string i_Message) { }
        public virtual void OnJoinRandomFailed(short i_ReturnCode, string i_Message) { }

        public virtual void OnPlayerEnteredRoom(Player i_NewPlayer) { }
        public virtual void OnPlayerLeftRoom(Player i_OtherPlayer) { }
        public virtual void OnMasterClientSwitched(Player i_NewMasterClient) { }
        public virtual void OnRoomPropertiesUpdate(Hashtable i_PropertiesThatChanged) { }
        public virtual void OnPlayerPropertiesUpdate(Player i_TargetPlayer, Hashtable i_ChangedProps) { }
    }
}
