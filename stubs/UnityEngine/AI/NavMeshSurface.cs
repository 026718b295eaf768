// A stand-in for UnityEngine.AI.NavMeshSurface, written from this project's callers.
namespace UnityEngine.AI
{
    public class NavMeshSurface : MonoBehaviour
    {
        // NavMesh treats the whole world as walkable, so there is nothing to bake.
        public void BuildNavMesh()
        {
        }
    }
}
