/*
 * Each helper names its event and passes the current game mode's name to SendData, which logs
 * "Analytics GameEnd: " followed by that name, for example.
 */
using UnityEngine;

// Game analytics: each event is written to the log, nothing leaves the machine.
public static class AnalyticsHandler
{
    public static void SendData(AT.AnalyticsEvent i_Event, string i_Value)
    {
        Debug.Log("Analytics " + i_Event + ": " + i_Value);
    }

    public static void SendGameStart()
    {
        // Game starts of every mode share the QuickGameStart event; only the mode name tells them
        // apart.
        SendData(AT.AnalyticsEvent.QuickGameStart, GameModeManager.CurrentGameMode.ToString());
    }

    public static void SendGameEnd()
    {
        SendData(AT.AnalyticsEvent.GameEnd, GameModeManager.CurrentGameMode.ToString());
    }

    public static void SendTournamentEnd()
    {
        SendData(AT.AnalyticsEvent.TournamentEnd, GameModeManager.CurrentGameMode.ToString());
    }
}
