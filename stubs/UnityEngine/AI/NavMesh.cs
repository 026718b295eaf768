// A stand-in for UnityEngine.AI.NavMesh, written from this project's callers.
namespace UnityEngine.AI
{
    // The ground is walkable: a point samples onto the nearest point of its top, and a path goes straight to its end.
    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // The walkable surface is the top of the ground: the nearest point of it within maxDistance.
            hit = new NavMeshHit();
            float nearest = float.PositiveInfinity;
            foreach (Collider ground in Physics.OverlapSphere(sourcePosition, maxDistance, 1 << LayerMask.NameToLayer("Ground"), QueryTriggerInteraction.Ignore))
            {
                Bounds box = ground.bounds;
                Vector3 top = new Vector3(Mathf.Clamp(sourcePosition.x, box.min.x, box.max.x), box.max.y, Mathf.Clamp(sourcePosition.z, box.min.z, box.max.z));
                float distance = Vector3.Distance(top, sourcePosition);
                if (distance <= maxDistance && distance < nearest)
                {
                    hit.position = top;
                    nearest = distance;
                }
            }
            return nearest <= maxDistance;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.m_Corners = new Vector3[] { sourcePosition, targetPosition };
            return true;
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];

        public Vector3[] corners
        {
            get { return (Vector3[])m_Corners.Clone(); }
        }
    }
}
