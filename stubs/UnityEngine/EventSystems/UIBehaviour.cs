// A stand-in for UnityEngine.EventSystems.UIBehaviour, written from this project's callers.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Empty here, without Unity's IsActive and virtual Awake or OnEnable.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
