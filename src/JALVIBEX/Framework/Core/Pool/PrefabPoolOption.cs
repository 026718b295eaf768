using System;
using UnityEngine;

namespace JALVIBEX
{
    // A prefab of an asset bundle to pool, and how many instances to make ahead ({"m_PrefabName": "fxPlayer_Dash", "m_PreloadCount": 2}).
    [Serializable]
    public class PrefabPoolOption
    {
        [SerializeField]
        private string  m_PrefabName;
        /// <summary>
        /// New entries preload one instance until set otherwise.
        /// </summary>
        [SerializeField]
        private int     m_PreloadCount = 1;

        public string   PrefabName { get { return m_PrefabName; } }
        public int      PreloadCount { get { return m_PreloadCount; } }
    }
}
