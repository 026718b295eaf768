// A stand-in for Photon PUN (the game server, in-process), written from this project's callers.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    // Not part of PUN: the in-process server that PhotonNetwork talks to, and the few calls
    // through which the host or a test acts as the server or as another client
    // (open a room, let a player in or out, switch the master, drop the connection).
    // What reaches this client is sent on the next frame, as an answer from a server would be.
    public static class PhotonServer
    {
        private static readonly List<Room> m_Rooms = new List<Room>();
        private static readonly List<string> m_RemovedRooms = new List<string>();
        private static List<Action> m_Pending = new List<Action>();
        private static bool m_RoomListQueued = false;
        private static PhotonDispatcher m_Dispatcher = null;

        #region STAND_IN_API
        // Another client creates a room and stays in it as its master, with its own player properties.
        // The lobby lists the given keys of the room's properties (all of them when none are given).
        public static Room OpenRoom(string i_Name, int i_MaxPlayers, Hashtable i_Properties, Hashtable i_MasterProperties = null, string[] i_PropertiesListedInLobby = null)
        {
            if (string.IsNullOrEmpty(i_Name) || FindRoom(i_Name) != null)
            {
                return null;
            }

            string[] listed = i_PropertiesListedInLobby;
            if (listed == null)
            {
                listed = new string[i_Properties == null ? 0 : i_Properties.Count];
                int index = 0;
                if (i_Properties != null)
                {
                    foreach (object key in i_Properties.Keys)
                    {
                        listed[index++] = (string)key;
                    }
                }
            }

            Player master = new Player(0, false);
            if (i_MasterProperties != null)
            {
                Merge(master.CustomProperties, i_MasterProperties);
            }
            Room room = CreateRoom(i_Name, i_MaxPlayers, i_Properties, listed);
            room.AddPlayer(master);
            return room;
        }

        // Another client joins the room (the current one by default); null when the room is closed or full.
        public static Player AddRemotePlayer(Hashtable i_Properties = null, Room i_Room = null)
        {
            Room room = i_Room ?? PhotonNetwork.CurrentRoom;
            if (room == null || !room.IsOpen || room.IsFull || !m_Rooms.Contains(room))
            {
                return null;
            }

            Player player = new Player(0, false);
            if (i_Properties != null)
            {
                Merge(player.CustomProperties, i_Properties);
            }
            room.AddPlayer(player);
            RoomListChanged();

            Enqueue(() =>
            {
                if (PhotonNetwork.CurrentRoom == room)
                {
                    PhotonNetwork.Dispatch<MonoBehaviourPunCallbacks>((target) => target.OnPlayerEnteredRoom(player));
                }
            });
            return player;
        }

        // Another client leaves its room; the server picks the next master when it was the master.
        public static void RemoveRemotePlayer(Player i_Player)
        {
            Room room = i_Player.m_Room;
            if (room == null || i_Player.IsLocal)
            {
                return;
            }

            Player newMaster = RemovePlayer(room, i_Player);
            Enqueue(() =>
            {
                if (PhotonNetwork.CurrentRoom == room)
                {
                    PhotonNetwork.Dispatch<MonoBehaviourPunCallbacks>((target) => target.OnPlayerLeftRoom(i_Player));
                    if (newMaster != null)
                    {
                        PhotonNetwork.Dispatch<MonoBehaviourPunCallbacks>((target) => target.OnMasterClientSwitched(newMaster));
                    }
                }
            });
        }

        // The server makes another player of the room its master.
        public static void SwitchMaster(Player i_NewMaster)
        {
            Room room = i_NewMaster.m_Room;
            if (room == null || room.MasterClientId == i_NewMaster.ActorNumber)
            {
                return;
            }

            room.MasterClientId = i_NewMaster.ActorNumber;
            Enqueue(() =>
            {
                if (PhotonNetwork.CurrentRoom == room)
                {
                    PhotonNetwork.Dispatch<MonoBehaviourPunCallbacks>((target) => target.OnMasterClientSwitched(i_NewMaster));
                }
            });
        }

        // The owner of a view sends what it observes, in the order its scripts write it; this client reads it on the next frame.
        public static void SendViewState(PhotonView i_View, params object[] i_Values)
        {
            Enqueue(() =>
            {
                if (i_View == null)
                {
                    return;
                }

                foreach (IPunObservable observable in i_View.GetComponents<IPunObservable>())
                {
                    PhotonStream stream = new PhotonStream(false);
                    foreach (object value in i_Values)
                    {
                        stream.SendNext(value);
                    }
                    observable.OnPhotonSerializeView(stream, new PhotonMessageInfo());
                }
            });
        }

        // The connection of this client is lost.
        public static void DropConnection(DisconnectCause i_Cause)
        {
            Enqueue(() => PhotonNetwork.Disconnected(i_Cause));
        }

        // Sends what waits for this client; the hidden dispatcher calls it each frame.
        public static void DispatchPending()
        {
            List<Action> pending = m_Pending;
            m_Pending = new List<Action>();
            for (int i = 0; i < pending.Count; i++)
            {
                try
                {
                    pending[i]();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            }
        }
        #endregion

        internal static void Enqueue(Action i_Action)
        {
            if (m_Dispatcher == null)
            {
                GameObject go = new GameObject("PhotonDispatcher");
                UnityEngine.Object.DontDestroyOnLoad(go);
                m_Dispatcher = go.AddComponent<PhotonDispatcher>();
            }
            m_Pending.Add(i_Action);
        }

        internal static Room FindRoom(string i_Name)
        {
            return m_Rooms.Find((room) => room.Name == i_Name);
        }

        internal static Room CreateRoom(string i_Name, int i_MaxPlayers, Hashtable i_Properties, string[] i_PropertiesListedInLobby)
        {
            Room room = new Room(i_Name, i_MaxPlayers, i_Properties, i_PropertiesListedInLobby);
            m_Rooms.Add(room);
            RoomListChanged();
            return room;
        }

        internal static Room FindRandomRoom(Hashtable i_ExpectedProperties, int i_ExpectedMaxPlayers)
        {
            foreach (Room room in m_Rooms)
            {
                if (!room.IsOpen || room.IsFull || (i_ExpectedMaxPlayers > 0 && room.MaxPlayers != i_ExpectedMaxPlayers))
                {
                    continue;
                }

                bool matches = true;
                if (i_ExpectedProperties != null)
                {
                    foreach (KeyValuePair<object, object> pair in i_ExpectedProperties)
                    {
                        if (Array.IndexOf(room.PropertiesListedInLobby, pair.Key) < 0 || !Equals(room.CustomProperties[pair.Key], pair.Value))
                        {
                            matches = false;
                            break;
                        }
                    }
                }

                if (matches)
                {
                    return room;
                }
            }
            return null;
        }

        internal static Player RemovePlayer(Room i_Room, Player i_Player)
        {
            Player newMaster = i_Room.RemovePlayer(i_Player);
            if (i_Room.Players.Count == 0)
            {
                m_Rooms.Remove(i_Room);
                m_RemovedRooms.Add(i_Room.Name);
            }
            RoomListChanged();
            return newMaster;
        }

        internal static int CountOfPlayers
        {
            get
            {
                int count = PhotonNetwork.IsConnected && !PhotonNetwork.InRoom ? 1 : 0;
                foreach (Room room in m_Rooms)
                {
                    count += room.Players.Count;
                }
                return count;
            }
        }

        // Values are copied as a network would carry them; a null value removes the key.
        internal static Hashtable Merge(Hashtable i_Target, Hashtable i_Set)
        {
            Hashtable changed = new Hashtable();
            foreach (KeyValuePair<object, object> pair in i_Set)
            {
                object value = Copy(pair.Value);
                if (value == null)
                {
                    i_Target.Remove(pair.Key);
                }
                else
                {
                    i_Target[pair.Key] = value;
                }
                changed[pair.Key] = value;
            }
            return changed;
        }

        private static object Copy(object i_Value)
        {
            Array array = i_Value as Array;
            if (array != null)
            {
                return array.Clone();
            }

            Hashtable table = i_Value as Hashtable;
            if (table != null)
            {
                Hashtable copy = new Hashtable();
                Merge(copy, table);
                return copy;
            }
            return i_Value;
        }

        internal static void SendRoomPropertiesUpdate(Room i_Room, Hashtable i_Changed)
        {
            Enqueue(() =>
            {
                if (PhotonNetwork.CurrentRoom == i_Room)
                {
                    PhotonNetwork.Dispatch<MonoBehaviourPunCallbacks>((target) => target.OnRoomPropertiesUpdate(i_Changed));
                }
            });
        }

        internal static void SendPlayerPropertiesUpdate(Room i_Room, Player i_Player, Hashtable i_Changed)
        {
            Enqueue(() =>
            {
                if (PhotonNetwork.CurrentRoom == i_Room && i_Player.m_Room == i_Room)
                {
                    PhotonNetwork.Dispatch<MonoBehaviourPunCallbacks>((target) => target.OnPlayerPropertiesUpdate(i_Player, i_Changed));
                }
            });
        }

        // The lobby hears of the rooms once per frame at most: every visible room, and those gone since.
        internal static void RoomListChanged()
        {
            if (!m_RoomListQueued)
            {
                m_RoomListQueued = true;
                Enqueue(() =>
                {
                    m_RoomListQueued = false;
                    if (PhotonNetwork.InLobby)
                    {
                        SendRoomList();
                    }
                });
            }
        }

        internal static void SendRoomList()
        {
            List<RoomInfo> list = new List<RoomInfo>();
            foreach (Room room in m_Rooms)
            {
                list.Add(RoomInfo.Listed(room));
            }
            foreach (string name in m_RemovedRooms)
            {
                list.Add(RoomInfo.Removed(name));
            }
            m_RemovedRooms.Clear();

            PhotonNetwork.Dispatch<ILobbyCallbacks>((target) => target.OnRoomListUpdate(list));
        }
    }

    // Pumps the server's answers once a frame.
    internal class PhotonDispatcher : MonoBehaviour
    {
        private void Update()
        {
            PhotonServer.DispatchPending();
        }
    }
}
