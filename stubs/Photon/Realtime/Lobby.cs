// A stand-in for Photon PUN (Realtime lobby, options and settings types), written from this project's callers.
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public class RoomOptions
    {
        public int MaxPlayers;
        public Hashtable CustomRoomProperties;
        public string[] CustomRoomPropertiesForLobby;
    }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();
    }

    public class TypedLobbyInfo : TypedLobby
    {
    }

    public interface ILobbyCallbacks
    {
        void OnJoinedLobby();
        void OnLeftLobby();
        void OnRoomListUpdate(List<RoomInfo> i_RoomList);
        void OnLobbyStatisticsUpdate(List<TypedLobbyInfo> i_LobbyStatistics);
    }

    /// <summary>
    /// Only four causes are defined here, while Photon's DisconnectCause has many more, such as
    /// server timeouts.
    /// </summary>
    public enum DisconnectCause
    {
        None,
        DisconnectByClientLogic,
        ExceptionOnConnect,
        ClientTimeout
    }

    public class AppSettings
    {
        public string AppVersion;
        public string FixedRegion;
    }
}
