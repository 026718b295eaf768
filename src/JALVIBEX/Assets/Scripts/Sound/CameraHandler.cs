using UnityEngine;
using Cinemachine;

//Class to allow the level designer to decide what would be the initial camera focus. Class will fuck you up if more than one exists
public class CameraHandler : Singleton<CameraHandler>
{
    [SerializeField]
    private Transform m_InitialFocus;
    [SerializeField]
    private CinemachineTargetGroup m_CTGroup;

    public CinemachineTargetGroup Group { get => m_CTGroup; }

    public void RemoveInitialFocus()
    {
        CameraHelper.RemoveTarget(m_InitialFocus);
    }
}
