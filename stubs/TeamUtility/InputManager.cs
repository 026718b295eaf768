// A stand-in for TeamUtility.IO.InputManager, written from this project's callers.
namespace TeamUtility.IO
{
    // The project opens this namespace but reads nothing from it: its controllers go through Rewired.
    public static class InputManager
    {
    }
}
