// A stand-in for UnityEngine.Profiling, written from this project's callers (they only open the namespace).
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
    }
}
