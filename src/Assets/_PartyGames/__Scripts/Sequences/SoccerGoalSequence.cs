/*
 * After a goal, makes every living player of the scoring team taunt and, offline only, runs a
 * short slow motion on the level's coroutine host.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//After a goal: a moment of slow motion, and the team that scored celebrates
public static class SoccerGoalSequence
{
    public static void Play()
    {
        SoccerLevelManager level = SoccerLevelManager.Instance;
        if (level == null)
        {
            return;
        }

        List<JALVIBEX.Player> scorers = level.GetPlayersByTeam(level.LastTeamScored);
        for (int i = 0; i < scorers.Count; i++)
        {
            if (scorers[i] != null && scorers[i].IsAlive)
            {
                // The last argument is true only for the player who scored.
                scorers[i].PlayTaunt(true, true, scorers[i].PlayerID == level.LastPlayerScored);
            }
        }

        SoccerGoalSequenceData data = level.SGSData;
        if (data != null && data.m_SlowMotionDuration > 0f && !OnlineManager.IsConnected)
        {
            level.StartCoroutine(SlowMotion(data.m_SlowMotionTimeScale, data.m_SlowMotionDuration));
        }
    }

    private static IEnumerator SlowMotion(float i_TimeScale, float i_Duration)
    {
        Time.timeScale = i_TimeScale;

        // A real-time wait keeps the length in real seconds: at scale 0.3, a scaled 1-second wait
        // would last about 3.3 seconds.
        yield return new WaitForSecondsRealtime(i_Duration);

        //A pause taken meanwhile keeps its own time scale
        if (Time.timeScale == i_TimeScale)
        {
            Time.timeScale = 1f;
        }
    }
}
