// A stand-in for Photon PUN (ExitGames Hashtable), written from this project's callers.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        // A missing key reads as null.
        public new object this[object i_Key]
        {
            get
            {
                object value;
                TryGetValue(i_Key, out value);
                return value;
            }
            set
            {
                base[i_Key] = value;
            }
        }
    }
}
