/*
 * Rebuilds the scene's NavMeshSurface, finding and caching one on first need. It does nothing when
 * none exists.
 */
using UnityEngine;
using UnityEngine.AI;

public static class NavMeshManager
{
    private static NavMeshSurface m_NavMesh = null;

    public static void BakeNavMesh()
    {
        if(m_NavMesh == null)
        {
            m_NavMesh = MonoBehaviour.FindObjectOfType<NavMeshSurface>();
        }

        if(m_NavMesh != null)
            m_NavMesh.BuildNavMesh();
    }
}
