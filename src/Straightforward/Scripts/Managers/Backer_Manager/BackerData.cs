/*
 * Serialized asset that holds one group's list of backer names for the credits panels.
 */
using UnityEngine;

public class BackerData : ScriptableObject
{
    [SerializeField]
    private string[] m_BackerNames;

    public string[] BackerNames { get { return m_BackerNames; } }
}
