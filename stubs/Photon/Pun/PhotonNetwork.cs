// A stand-in for Photon PUN (PhotonNetwork), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon.Pun
{
    /// <summary>
    /// Only ErrorsOnly exists here, unlike PUN's PunLogLevel, which also has Informational and
    /// Full.
    /// </summary>
    public enum PunLogLevel
    {
        ErrorsOnly
    }

    public class ServerSettings
    {
        public AppSettings AppSettings = new AppSettings();
    }

    // The client side of the in-process server (PhotonServer): operations are answered on a later frame.
    public static class PhotonNetwork
    {
        private const short k_GameDoesNotExist = 32758;
        private const short k_NoRandomMatchFound = 32760;
        private const short k_GameClosed = 32764;
        private const short k_GameFull = 32765;
        private const short k_GameIdAlreadyExists = 32766;

        private enum ClientState
        {
            Disconnected,
            Connecting,
            ConnectedToMaster,
            Disconnecting
        }

        private static ClientState m_State = ClientState.Disconnected;
        private static bool m_InLobby = false;
        private static bool m_OperationPending = false;
        private static Room m_CurrentRoom = null;
        private static string m_CloudRegion = null;
        private static readonly Player m_LocalPlayer = new Player(-1, true);
        private static readonly List<object> m_CallbackTargets = new List<object>();
        private static readonly List<GameObject> m_Instantiated = new List<GameObject>();
        private static readonly ServerSettings m_ServerSettings = new ServerSettings();

        public static ServerSettings PhotonServerSettings { get { return m_ServerSettings; } }
        public static string GameVersion { get; set; }
        public static bool AutomaticallySyncScene { get; set; }
        public static PunLogLevel LogLevel { get; set; }

        public static bool IsConnected { get { return m_State != ClientState.Disconnected; } }
        public static bool InRoom { get { return m_CurrentRoom != null; } }
        internal static bool InLobby { get { return m_InLobby; } }
        public static string CloudRegion { get { return IsConnected ? m_CloudRegion : null; } }
        public static Room CurrentRoom { get { return m_CurrentRoom; } }
        public static Player LocalPlayer { get { return m_LocalPlayer; } }
        public static bool IsMasterClient { get { return m_CurrentRoom != null && m_LocalPlayer.IsMasterClient; } }
        public static int CountOfPlayers { get { return PhotonServer.CountOfPlayers; } }

        public static Player MasterClient
        {
            get
            {
                Player master = null;
                if (m_CurrentRoom != null)
                {
                    m_CurrentRoom.Players.TryGetValue(m_CurrentRoom.MasterClientId, out master);
                }
                return master;
            }
        }

        public static Player[] PlayerList
        {
            get
            {
                if (m_CurrentRoom == null)
                {
                    return new Player[0];
                }
                return m_CurrentRoom.Players.Values.OrderBy((player) => player.ActorNumber).ToArray();
            }
        }

        // The server runs in this process.
        public static int GetPing()
        {
            // Always 0 here, unlike PUN, which returns the measured round-trip time to the server
            // in milliseconds.
            return 0;
        }

        #region CONNECTION
        public static bool ConnectUsingSettings()
        {
            if (m_State != ClientState.Disconnected)
            {
                Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while disconnected. Current state: " + m_State);
                return false;
            }

            m_State = ClientState.Connecting;
            m_CloudRegion = m_ServerSettings.AppSettings.FixedRegion;
            PhotonServer.Enqueue(() =>
            {
                if (m_State == ClientState.Connecting)
                {
                    m_State = ClientState.ConnectedToMaster;
                    Dispatch<MonoBehaviourPunCallbacks>((target) => target.OnConnectedToMaster());
                }
            });
            return true;
        }

        public static void Disconnect()
        {
            if (m_State == ClientState.Disconnected || m_State == ClientState.Disconnecting)
            {
                return;
            }

            m_State = ClientState.Disconnecting;
            PhotonServer.Enqueue(() =>
            {
                if (m_State == ClientState.Disconnecting)
                {
                    Disconnected(DisconnectCause.DisconnectByClientLogic);
                }
            });
        }

        internal static void Disconnected(DisconnectCause i_Cause)
        {
            if (m_State == ClientState.Disconnected)
            {
                return;
            }

            LeaveCurrentRoom();
            m_InLobby = false;
            m_OperationPending = false;
            m_State = ClientState.Disconnected;
            Dispatch<MonoBehaviourPunCallbacks>((target) => target.OnDisconnected(i_Cause));
        }
        #endregion

        #region LOBBY
        public static bool JoinLobby(TypedLobby i_TypedLobby = null)
        {
            if (!CanOperate("JoinLobby"))
            {
                return false;
            }

            PhotonServer.Enqueue(() =>
            {
                if (m_State == ClientState.ConnectedToMaster && m_CurrentRoom == null)
                {
                    m_InLobby = true;
                    Dispatch<ILobbyCallbacks>((target) => target.OnJoinedLobby());
                    PhotonServer.SendRoomList();
                }
            });
            return true;
        }

        public static bool LeaveLobby()
        {
            if (!m_InLobby)
            {
                return false;
            }

            PhotonServer.Enqueue(() =>
            {
                if (m_InLobby)
                {
                    m_InLobby = false;
                    Dispatch<ILobbyCallbacks>((target) => target.OnLeftLobby());
                }
            });
            return true;
        }
        #endregion

        #region ROOMS
        /// <summary>
        /// Only MaxPlayers and the two custom property settings of the options reach the room here,
        /// and the lobby and expected users are ignored. PUN sends them all, so settings such as
        /// IsVisible or IsOpen have no effect at creation in this stub.
        /// </summary>
        public static bool CreateRoom(string i_RoomName, RoomOptions i_RoomOptions = null, TypedLobby i_TypedLobby = null, string[] i_ExpectedUsers = null)
        {
            if (!CanOperate("CreateRoom"))
            {
                return false;
            }

            RoomOptions options = i_RoomOptions ?? new RoomOptions();
            Hashtable properties = new Hashtable();
            if (options.CustomRoomProperties != null)
            {
                PhotonServer.Merge(properties, options.CustomRoomProperties);
            }

            m_OperationPending = true;
            PhotonServer.Enqueue(() =>
            {
                m_OperationPending = false;
                if (m_State != ClientState.ConnectedToMaster)
                {
                    return;
                }

                string name = string.IsNullOrEmpty(i_RoomName) ? Guid.NewGuid().ToString() : i_RoomName;
                if (PhotonServer.FindRoom(name) != null)
                {
                    Dispatch<MonoBehaviourPunCallbacks>((target) => target.OnCreateRoomFailed(k_GameIdAlreadyExists, "A game with the specified id already exist."));
                    return;
                }

                Room room = PhotonServer.CreateRoom(name, options.MaxPlayers, properties, options.CustomRoomPropertiesForLobby);
                EnterRoom(room);
                Dispatch<MonoBehaviourPunCallbacks>((target) => target.OnCreatedRoom());
                Dispatch<MonoBehaviourPunCallbacks>((target) => target.OnJoinedRoom());
            });
            return true;
        }

        public static bool JoinRoom(string i_RoomName)
        {
            if (string.IsNullOrEmpty(i_RoomName) || !CanOperate("JoinRoom"))
            {
                return false;
            }

            m_OperationPending = true;
            PhotonServer.Enqueue(() =>
            {
                m_OperationPending = false;
                if (m_State != ClientState.ConnectedToMaster)
                {
                    return;
                }

                Room room = PhotonServer.FindRoom(i_RoomName);
                if (room == null)
                {
                    Dispatch<MonoBehaviourPunCallbacks>((target) => target.OnJoinRoomFailed(k_GameDoesNotExist, "Game does not exist"));
                }
                else if (!room.IsOpen)
                {
                    Dispatch<MonoBehaviourPunCallbacks>((target) => target.OnJoinRoomFailed(k_GameClosed, "Game closed"));
                }
                else if (room.IsFull)
                {
                    Dispatch<MonoBehaviourPunCallbacks>((target) => target.OnJoinRoomFailed(k_GameFull, "Game full"));
                }
                else
                {
                    EnterRoom(room);
                    Dispatch<MonoBehaviourPunCallbacks>((target) => target.OnJoinedRoom());
                }
            });
            return true;
        }

        public static bool JoinRandomRoom(Hashtable i_ExpectedCustomRoomProperties, int i_ExpectedMaxPlayers)
        {
            if (!CanOperate("JoinRandomRoom"))
            {
                return false;
            }

            Hashtable expected = new Hashtable();
            if (i_ExpectedCustomRoomProperties != null)
            {
                PhotonServer.Merge(expected, i_ExpectedCustomRoomProperties);
            }

            m_OperationPending = true;
            PhotonServer.Enqueue(() =>
            {
                m_OperationPending = false;
                if (m_State != ClientState.ConnectedToMaster)
                {
                    return;
                }

                Room room = PhotonServer.FindRandomRoom(expected, i_ExpectedMaxPlayers);
                if (room == null)
                {
                    Dispatch<MonoBehaviourPunCallbacks>((target) => target.OnJoinRandomFailed(k_NoRandomMatchFound, "No match found"));
                }
                else
                {
                    EnterRoom(room);
                    Dispatch<MonoBehaviourPunCallbacks>((target) => target.OnJoinedRoom());
                }
            });
            return true;
        }

        /// <summary>
        /// i_BecomeInactive is ignored and no OnLeftRoom is sent here, unlike PUN, which can leave
        /// the player inactive in the room and calls OnLeftRoom before OnConnectedToMaster.
        /// </summary>
        public static bool LeaveRoom(bool i_BecomeInactive = true)
        {
            if (m_CurrentRoom == null)
            {
                Debug.LogWarning("PhotonNetwork.LeaveRoom() failed. Not in a room.");
                return false;
            }

            Room room = m_CurrentRoom;
            m_OperationPending = true;
            PhotonServer.Enqueue(() =>
            {
                m_OperationPending = false;
                if (m_CurrentRoom != room)
                {
                    return;
                }

                LeaveCurrentRoom();
                if (m_State == ClientState.ConnectedToMaster)
                {
                    Dispatch<MonoBehaviourPunCallbacks>((target) => target.OnConnectedToMaster());
                }
            });
            return true;
        }

        // No events are kept for clients joining later: the other clients are not played here.
        public static void OpRemoveCompleteCache()
        {
        }

        /// <summary>
        /// Does nothing here, unlike PUN, which removes the buffered RPCs sent by that player from
        /// the server.
        /// </summary>
        public static void RemoveRPCs(Player i_Player)
        {
        }

        private static bool CanOperate(string i_Operation)
        {
            if (m_State != ClientState.ConnectedToMaster || m_CurrentRoom != null || m_OperationPending)
            {
                Debug.LogError(i_Operation + " failed. Client is not on the master server or not ready for operations. State: " + m_State);
                return false;
            }
            return true;
        }

        private static void EnterRoom(Room i_Room)
        {
            m_InLobby = false;
            i_Room.AddPlayer(m_LocalPlayer);
            m_CurrentRoom = i_Room;
            PhotonServer.RoomListChanged();
        }

        private static void LeaveCurrentRoom()
        {
            if (m_CurrentRoom != null)
            {
                PhotonServer.RemovePlayer(m_CurrentRoom, m_LocalPlayer);
                m_CurrentRoom = null;
                m_LocalPlayer.ActorNumber = -1;
            }
        }
        #endregion

        #region SCENES_AND_OBJECTS
        /// <summary>
        /// Only starts an async scene load here, unlike PUN, which also pauses the message queue.
        /// With AutomaticallySyncScene set, PUN also has the master client's scene loaded by the
        /// other clients in the room.
        /// </summary>
        public static void LoadLevel(string i_LevelName)
        {
            SceneManager.LoadSceneAsync(i_LevelName);
        }

        /// <summary>
        /// i_Group is ignored here, unlike PUN, which places the object's views in that interest
        /// group.
        /// </summary>
        public static GameObject Instantiate(string i_PrefabName, Vector3 i_Position, Quaternion i_Rotation, byte i_Group = 0, object[] i_Data = null)
        {
            return NetworkInstantiate(i_PrefabName, i_Position, i_Rotation, i_Data, m_LocalPlayer);
        }

        public static GameObject InstantiateRoomObject(string i_PrefabName, Vector3 i_Position, Quaternion i_Rotation, byte i_Group = 0, object[] i_Data = null)
        {
            if (!IsMasterClient)
            {
                Debug.LogError("Failed to InstantiateRoomObject prefab: " + i_PrefabName + ". Client is not the master client.");
                return null;
            }
            return NetworkInstantiate(i_PrefabName, i_Position, i_Rotation, i_Data, null);
        }

        /// <summary>
        /// Destroys any object locally here, with no ownership check or network event. PUN refuses
        /// objects this client does not control and removes the object on every client.
        /// </summary>
        public static void Destroy(GameObject i_TargetGo)
        {
            m_Instantiated.Remove(i_TargetGo);
            UnityEngine.Object.Destroy(i_TargetGo);
        }

        /// <summary>
        /// Destroys only this client's instances, with no master check here. PUN allows this only
        /// on the master client and removes the objects on every client.
        /// </summary>
        public static void DestroyAll()
        {
            foreach (GameObject go in m_Instantiated)
            {
                if (go != null)
                {
                    UnityEngine.Object.Destroy(go);
                }
            }
            m_Instantiated.Clear();
        }

        // The prefab is cloned inactive so that its views have their id and owner before Awake, as a network instance would.
        private static GameObject NetworkInstantiate(string i_PrefabName, Vector3 i_Position, Quaternion i_Rotation, object[] i_Data, Player i_Owner)
        {
            if (m_CurrentRoom == null)
            {
                Debug.LogError("Failed to Instantiate prefab: " + i_PrefabName + ". Client should be in a room.");
                return null;
            }

            GameObject prefab = Resources.Load<GameObject>(i_PrefabName);
            if (prefab == null)
            {
                Debug.LogError("Failed to Instantiate prefab: " + i_PrefabName + ". Verify the Prefab is in a Resources folder.");
                return null;
            }

            bool wasActive = prefab.activeSelf;
            prefab.SetActive(false);
            GameObject instance = UnityEngine.Object.Instantiate(prefab, i_Position, i_Rotation);
            prefab.SetActive(wasActive);

            PhotonView[] views = instance.GetComponentsInChildren<PhotonView>(true);
            foreach (PhotonView view in views)
            {
                view.SetupInstance(i_Owner, i_Data);
            }
            instance.SetActive(wasActive);
            m_Instantiated.Add(instance);

            // A default PhotonMessageInfo here, with no sender or timestamp, unlike PUN, which
            // fills both from the instantiation event.
            PhotonMessageInfo info = new PhotonMessageInfo();
            foreach (Component component in instance.GetComponents<Component>())
            {
                IPunInstantiateMagicCallback callback = component as IPunInstantiateMagicCallback;
                if (callback != null)
                {
                    callback.OnPhotonInstantiate(info);
                }
            }
            return instance;
        }
        #endregion

        #region CALLBACKS
        public static void AddCallbackTarget(object i_Target)
        {
            if (!m_CallbackTargets.Contains(i_Target))
            {
                m_CallbackTargets.Add(i_Target);
            }
        }

        public static void RemoveCallbackTarget(object i_Target)
        {
            m_CallbackTargets.Remove(i_Target);
        }

        internal static void Dispatch<T>(Action<T> i_Call) where T : class
        {
            object[] targets = m_CallbackTargets.ToArray();
            foreach (object target in targets)
            {
                UnityEngine.Object unityObject = target as UnityEngine.Object;
                if (!ReferenceEquals(unityObject, null) && unityObject == null)
                {
                    m_CallbackTargets.Remove(target);
                    continue;
                }

                T callbacks = target as T;
                if (callbacks != null)
                {
                    i_Call(callbacks);
                }
            }
        }
        #endregion
    }
}
