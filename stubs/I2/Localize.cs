// A stand-in for I2.Loc, written from this project's callers.
using UnityEngine;

namespace I2.Loc
{
    // The project opens this namespace but reads nothing from it: its texts go through its own LocalizationManager.
    public class Localize : MonoBehaviour
    {
    }
}
