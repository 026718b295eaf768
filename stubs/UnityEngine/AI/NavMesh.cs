// A stand-in for UnityEngine.AI.NavMesh, written from this project's callers.
namespace UnityEngine.AI
{
    // The ground is walkable: a point samples onto the ground under or over it, and a path goes straight to its end.
    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // The walkable surface is the top of the ground: the point is sampled onto the ground under or over it.
            hit = new NavMeshHit();
            RaycastHit ground;
            if (!Physics.Raycast(sourcePosition + Vector3.up * maxDistance, Vector3.down, out ground, 2f * maxDistance, 1 << LayerMask.NameToLayer("Ground"), QueryTriggerInteraction.Ignore))
            {
                return false;
            }
            hit.position = ground.point;
            hit.distance = Mathf.Abs(ground.point.y - sourcePosition.y);
            hit.hit = true;
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.m_Corners = new Vector3[] { sourcePosition, targetPosition };
            path.m_Status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public float distance { get; set; }
        public bool hit { get; set; }
    }

    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2,
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];
        internal NavMeshPathStatus m_Status = NavMeshPathStatus.PathInvalid;

        public Vector3[] corners
        {
            get { return (Vector3[])m_Corners.Clone(); }
        }

        public NavMeshPathStatus status
        {
            get { return m_Status; }
        }
    }
}
