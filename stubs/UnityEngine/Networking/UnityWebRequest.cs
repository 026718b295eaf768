// A stand-in for UnityEngine.Networking, written from this project's callers (they only open the namespace).
namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
    }
}
