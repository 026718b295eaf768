using System;
using UnityEngine;

// A reference to an asset by its Resources path.
[Serializable]
public class ResourcesObject
{
    public string m_Name;

    public T Load<T>() where T : UnityEngine.Object
    {
        return Resources.Load<T>(m_Name);
    }
}
