// A stand-in for UnityEngine.ScriptableObject, written from this project's callers.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Empty here, without Unity's CreateInstance.
    /// </summary>
    public class ScriptableObject : Object
    {
    }
}
