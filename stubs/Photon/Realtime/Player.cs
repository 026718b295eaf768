// A stand-in for Photon PUN (Realtime Player), written from this project's callers.
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
    /// <summary>
    /// Photon's Player also has NickName, UserId and other members; this stub keeps only the actor
    /// number, whether the player is local, and custom properties.
    /// </summary>
    public class Player
    {
        private int m_ActorNumber;
        private readonly bool m_IsLocal;
        private readonly Hashtable m_CustomProperties = new Hashtable();
        internal Room m_Room;

        internal Player(int i_ActorNumber, bool i_IsLocal)
        {
            m_ActorNumber = i_ActorNumber;
            m_IsLocal = i_IsLocal;
        }

        public int ActorNumber
        {
            get { return m_ActorNumber; }
            internal set { m_ActorNumber = value; }
        }

        public bool IsLocal { get { return m_IsLocal; } }

        public bool IsMasterClient { get { return m_Room != null && m_Room.MasterClientId == m_ActorNumber; } }

        public Hashtable CustomProperties { get { return m_CustomProperties; } }

        // Kept at once; the players of the room hear of it on the next frame.
        public bool SetCustomProperties(Hashtable i_PropertiesToSet)
        {
            if (i_PropertiesToSet == null)
            {
                return false;
            }

            Hashtable changed = PhotonServer.Merge(m_CustomProperties, i_PropertiesToSet);
            if (m_Room != null)
            {
                PhotonServer.SendPlayerPropertiesUpdate(m_Room, this, changed);
            }
            return true;
        }

        public override string ToString()
        {
            return "#" + m_ActorNumber;
        }
    }
}
