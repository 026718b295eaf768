// A stand-in for Photon PUN (Realtime RoomInfo and Room), written from this project's callers.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
    // What the lobby lists of a room: a copy taken when the list was sent.
    public class RoomInfo
    {
        /// <summary>
        /// Photon's RoomInfo also reports PlayerCount, MaxPlayers and IsVisible. A listed copy here
        /// keeps only the name, the open flag and the properties listed for the lobby.
        /// </summary>
        protected string m_Name;
        protected bool m_IsOpen = true;
        protected Hashtable m_CustomProperties = new Hashtable();
        protected bool m_RemovedFromList;

        internal RoomInfo(string i_Name)
        {
            m_Name = i_Name;
        }

        public string Name { get { return m_Name; } }
        public bool IsOpen { get { return m_IsOpen; } }
        public Hashtable CustomProperties { get { return m_CustomProperties; } }
        public bool RemovedFromList { get { return m_RemovedFromList; } }

        internal static RoomInfo Listed(Room i_Room)
        {
            RoomInfo info = new RoomInfo(i_Room.Name);
            info.m_IsOpen = i_Room.IsOpen;
            foreach (string key in i_Room.PropertiesListedInLobby)
            {
                if (i_Room.CustomProperties.ContainsKey(key))
                {
                    info.m_CustomProperties[key] = i_Room.CustomProperties[key];
                }
            }
            return info;
        }

        internal static RoomInfo Removed(string i_Name)
        {
            RoomInfo info = new RoomInfo(i_Name);
            info.m_IsOpen = false;
            info.m_RemovedFromList = true;
            return info;
        }
    }

    // The room itself, as the in-process server holds it.
    public class Room : RoomInfo
    {
        private readonly int m_MaxPlayers;
        private readonly string[] m_PropertiesListedInLobby;
        private readonly Dictionary<int, Player> m_Players = new Dictionary<int, Player>();
        private int m_MasterClientId;
        private int m_NextActorNumber = 1;

        internal Room(string i_Name, int i_MaxPlayers, Hashtable i_Properties, string[] i_PropertiesListedInLobby) : base(i_Name)
        {
            m_MaxPlayers = i_MaxPlayers;
            m_PropertiesListedInLobby = i_PropertiesListedInLobby ?? new string[0];
            if (i_Properties != null)
            {
                PhotonServer.Merge(m_CustomProperties, i_Properties);
            }
        }

        /// <summary>
        /// In this stub the setter only changes the flag and asks for the lobby list to refresh.
        /// Photon's setter also sends the change through the server to the room's players.
        /// </summary>
        public new bool IsOpen
        {
            get { return m_IsOpen; }
            set
            {
                if (m_IsOpen != value)
                {
                    m_IsOpen = value;
                    PhotonServer.RoomListChanged();
                }
            }
        }

        public Dictionary<int, Player> Players { get { return m_Players; } }
        public int MasterClientId { get { return m_MasterClientId; } internal set { m_MasterClientId = value; } }
        /// <summary>
        /// This property is internal and read-only here. Photon's Room exposes a public MaxPlayers
        /// that can also be set.
        /// </summary>
        internal int MaxPlayers { get { return m_MaxPlayers; } }
        internal string[] PropertiesListedInLobby { get { return m_PropertiesListedInLobby; } }
        internal bool IsFull { get { return m_MaxPlayers > 0 && m_Players.Count >= m_MaxPlayers; } }

        // Kept at once; the players of the room hear of it on the next frame.
        public bool SetCustomProperties(Hashtable i_PropertiesToSet)
        {
            if (i_PropertiesToSet == null)
            {
                return false;
            }

            Hashtable changed = PhotonServer.Merge(m_CustomProperties, i_PropertiesToSet);
            PhotonServer.SendRoomPropertiesUpdate(this, changed);

            foreach (string key in m_PropertiesListedInLobby)
            {
                if (changed.ContainsKey(key))
                {
                    PhotonServer.RoomListChanged();
                    break;
                }
            }
            return true;
        }

        internal void AddPlayer(Player i_Player)
        {
            i_Player.ActorNumber = m_NextActorNumber++;
            i_Player.m_Room = this;
            m_Players[i_Player.ActorNumber] = i_Player;
            if (m_MasterClientId == 0)
            {
                m_MasterClientId = i_Player.ActorNumber;
            }
        }

        // Returns the new master client when the one leaving was it.
        internal Player RemovePlayer(Player i_Player)
        {
            m_Players.Remove(i_Player.ActorNumber);
            i_Player.m_Room = null;
            if (m_MasterClientId != i_Player.ActorNumber)
            {
                return null;
            }

            m_MasterClientId = 0;
            Player next = null;
            foreach (Player player in m_Players.Values)
            {
                if (next == null || player.ActorNumber < next.ActorNumber)
                {
                    next = player;
                }
            }
            if (next != null)
            {
                m_MasterClientId = next.ActorNumber;
            }
            return next;
        }
    }
}
