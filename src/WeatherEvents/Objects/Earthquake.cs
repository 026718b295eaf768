/*
 * Destroys itself m_Lifetime seconds after Start. StartCrumble picks up to m_TilesToCrumble random
 * tiles that are still standing and brings them down one every m_CrumbleInterval seconds. Online,
 * only the master client picks, and the tiles fall on every client through Crumble's RPC; offline,
 * CrumbleDown is called directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//Shakes the island and brings some of its tiles down one after the other
public class Earthquake : MonoBehaviour
{
    [SerializeField] private int m_TilesToCrumble = 2;
    [SerializeField] private float m_CrumbleInterval = 0.75f;
    [SerializeField] private float m_Lifetime = 6f;

    private void Start()
    {
        Destroy(gameObject, m_Lifetime);
    }

    public void StartCrumble(List<Crumble> i_Tiles)
    {
        if (OnlineManager.IsConnected && !OnlineManager.IsMaster)
        {
            return;
        }

        List<Crumble> available = new List<Crumble>();
        for (int i = 0; i < i_Tiles.Count; i++)
        {
            if (i_Tiles[i] != null && !i_Tiles[i].m_AlreadyDown)
            {
                available.Add(i_Tiles[i]);
            }
        }

        StartCoroutine(CrumbleTiles(available));
    }

    private IEnumerator CrumbleTiles(List<Crumble> i_Available)
    {
        // With the defaults, two tiles fall 0.75 s apart. The loop stops early when no standing
        // tile is left, and ends with the object, so tiles due after m_Lifetime never fall.
        for (int i = 0; i < m_TilesToCrumble && i_Available.Count > 0; i++)
        {
            Crumble tile = JALVIBEXUtils.RandomRemove(i_Available);

            if (OnlineManager.IsConnected)
            {
                tile.RemoteCrumble();
            }
            else
            {
                tile.CrumbleDown();
            }

            yield return new WaitForSeconds(m_CrumbleInterval);
        }
    }
}
