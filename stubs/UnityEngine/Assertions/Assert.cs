// A stand-in for UnityEngine.Assertions, written from this project's callers (they only open the namespace).
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
