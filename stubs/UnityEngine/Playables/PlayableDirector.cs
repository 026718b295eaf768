// A stand-in for UnityEngine.Playables, written from this project's callers (they only open the namespace).
namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
    }
}
