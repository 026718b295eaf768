/*
 * Tells whether a NavMesh point of any area lies within one unit of the given point.
 */
using UnityEngine;
using UnityEngine.AI;

public static class NavMeshUtils
{
    private const float MAX_SAMPLE_DISTANCE = 1f;

    public static bool IsPointReachable(Vector3 i_Point)
    {
        NavMeshHit hit;
        return NavMesh.SamplePosition(i_Point, out hit, MAX_SAMPLE_DISTANCE, NavMesh.AllAreas);
    }
}
