// A stand-in for Cinemachine.Utility, written from this project's callers.
namespace Cinemachine.Utility
{
    // The project opens this namespace but calls none of its extensions.
    public static class UnityVectorExtensions
    {
    }
}
