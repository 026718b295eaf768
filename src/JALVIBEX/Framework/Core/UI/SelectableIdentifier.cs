using UnityEngine;

// The id of a selectable among its window's options.
public class SelectableIdentifier : MonoBehaviour
{
    public int m_ID;
}
