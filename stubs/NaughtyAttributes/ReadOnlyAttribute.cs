// A stand-in for NaughtyAttributes, written from this project's callers.
using UnityEngine;

namespace NaughtyAttributes
{
    // The project opens this namespace but puts none of its attributes on a field.
    public class ReadOnlyAttribute : PropertyAttribute
    {
    }
}
