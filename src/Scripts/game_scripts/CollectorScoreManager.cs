using UnityEngine;

//The orb points of each player in Marble Thief, shown over the base that took the orb
public class CollectorScoreManager : ScoreManager
{
    private const float BASE_FEEDBACK_HEIGHT = 2f;

    public static new CollectorScoreManager Instance => SceneSingleton<ScoreManager>.Instance as CollectorScoreManager;

    protected override Vector3 GetFeedbackPosition(int i_PlayerID, out bool i_Found)
    {
        CollectorSpawnPoint spawnPoint = CollectorLevelManager.Instance != null ? CollectorLevelManager.Instance.GetSpawnPointByID(i_PlayerID) : null;
        if (spawnPoint == null)
        {
            return base.GetFeedbackPosition(i_PlayerID, out i_Found);
        }

        i_Found = true;
        return spawnPoint.transform.position + Vector3.up * BASE_FEEDBACK_HEIGHT;
    }
}
