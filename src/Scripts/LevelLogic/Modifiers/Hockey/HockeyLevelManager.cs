/*
 * Runs the soccer level flow for hockey. Every next ball comes from index 0, and its type is
 * Normal on the first request, then 0 or 1 at random. Ball info updates and ball list filling do
 * nothing.
 */
using UnityEngine;

public class HockeyLevelManager : SoccerLevelManager
{
    [Header("NAP")]
    [SerializeField] private MeshRenderer m_CenterCircleRenderer;
    [SerializeField] private Material m_CenterCircleMaterialNAP;

    public new static HockeyLevelManager Instance
    {
        get
        {
            // The "as" cast yields null when the scene's level manager is not a
            // HockeyLevelManager.
            return SceneSingleton<LevelManager>.m_Instance as HockeyLevelManager;
        }
    }

    protected override int GetNextBallIndex
    {
        get
        {
            return 0;
        }
    }

    protected override SoccerBall.SpecialType GetNextBallType
    {
        get
        {
            if (m_IsInitial)
            {
                // Reading this property clears the flag, so only the first read returns Normal.
                m_IsInitial = false;
                return SoccerBall.SpecialType.Normal;
            }

            // The integer Random.Range excludes its maximum, so this returns 0 or 1.
            return (SoccerBall.SpecialType)Random.Range(0, 2);
        }
    }

    private bool m_IsInitial = true;

    public override void UpdateBallInfos()
    {

    }

    protected override void FillBallsList(bool i_IsInitial = false)
    {

    }

    protected override void Awake()
    {
        base.Awake();
    }
}
