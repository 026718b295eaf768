using System.Collections;
using Photon.Pun;
using UnityEngine;

namespace JALVIBEX
{
    // Creates and destroys the objects of a game, through the room when in one.
    public static class Spawner
    {
        // A network object owned by this client, from its Resources path; its instantiation data goes to every client.
        public static GameObject Spawn(string i_PrefabPath, Vector3 i_Position, Quaternion i_Rotation, params object[] i_Data)
        {
            return PhotonNetwork.Instantiate(i_PrefabPath, i_Position, IsZero(i_Rotation) ? Quaternion.identity : i_Rotation, 0, i_Data);
        }

        public static GameObject Spawn(GameObject i_Prefab, Vector3 i_Position)
        {
            return Object.Instantiate(i_Prefab, i_Position, i_Prefab.transform.rotation);
        }

        // A network object owned by the room (it stays when its creator leaves), made by the master client.
        public static GameObject SpawnSceneObject(string i_PrefabPath)
        {
            return PhotonNetwork.InstantiateRoomObject(i_PrefabPath, Vector3.zero, Quaternion.identity);
        }

        // In a room, an object of this client's goes from every client; isPoolable sends it back to its pool instead.
        public static void Destroy(GameObject i_Object, float i_Delay = -1f, bool isPoolable = false)
        {
            if (i_Object == null)
                return;

            if (isPoolable && PoolManager.Exists() && PoolManager.Instance.ContainsObject(i_Object.name))
            {
                PoolManager.Instance.Despawn(i_Object, i_Delay);
                return;
            }

            PhotonView view = i_Object.GetComponent<PhotonView>();
            if (PhotonNetwork.InRoom && view != null && view.IsMine)
            {
                if (i_Delay > 0f)
                    view.StartCoroutine(NetworkDestroyLater(i_Object, i_Delay));
                else
                    PhotonNetwork.Destroy(i_Object);
                return;
            }

            if (i_Delay > 0f)
                Object.Destroy(i_Object, i_Delay);
            else
                Object.Destroy(i_Object);
        }

        private static IEnumerator NetworkDestroyLater(GameObject i_Object, float i_Delay)
        {
            yield return new WaitForSeconds(i_Delay);
            PhotonNetwork.Destroy(i_Object);
        }

        private static bool IsZero(Quaternion i_Rotation)
        {
            return i_Rotation.x == 0f && i_Rotation.y == 0f && i_Rotation.z == 0f && i_Rotation.w == 0f;
        }
    }
}
