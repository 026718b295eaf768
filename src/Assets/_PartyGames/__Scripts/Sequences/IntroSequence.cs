/*
 * Runs a match's opening as one coroutine on a throwaway GameObject: players are shown, then an
 * optional team reveal, the tutorial window, the countdown and the HUD, before m_OnIntroDone
 * fires. Only one instance is tracked in m_Current; Play replaces it, and Skip only raises
 * m_IsSkipped, which Sequence, WaitTutorial and Countdown poll. Online, the master sends the
 * tutorial's end through OnlineManager, and EndTutorial hands off to ReadyForCountdown instead of
 * counting at once. EndTutorial, GoToCountdown and Finish are guarded so repeat calls do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JALVIBEX.Input;
using UnityEngine;

//The start of a match: the players appear, the mode's tutorial (skipped with Action), the countdown, then the HUD and the game
public class IntroSequence : MonoBehaviour
{
    private const float DEFAULT_TUTORIAL_TIME = 5f;
    private const float DEFAULT_COUNTDOWN_STEP = 1f;
    private const int DEFAULT_COUNTDOWN_FROM = 3;
    private const string INDICATOR_POOL = "Indicator";
    private const float TEAMS_INITIAL_DELAY = 0.5f;
    private const float TEAMS_DONE_DELAY = 1f;

    private static IntroSequence m_Current;

    private bool m_IsSkipped;
    private bool m_IsTutorialOver;
    private bool m_IsCountdownStarted;
    private bool m_IsDone;
    private bool m_TeamsShown;
    private Action m_OnTutorialDone;
    private Action m_OnIntroDone;
    private GameIntroWindow m_Window;

    /// <summary>
    /// This is null without a LevelManager; every reader then falls back to the DEFAULT_ constants.
    /// </summary>
    private static IntroSequenceData Data => SceneSingleton<LevelManager>.Exists() ? SceneSingleton<LevelManager>.Instance.IntroData : null;

    public static void Play(Action i_OnTutorialDone, Action i_OnIntroDone)
    {
        if (m_Current != null)
        {
            // Destroy takes effect later, but the old instance's OnDestroy clears m_Current only
            // if it still points to itself, so the new instance stays registered.
            Destroy(m_Current.gameObject);
        }

        m_Current = new GameObject("IntroSequence").AddComponent<IntroSequence>();
        m_Current.m_OnTutorialDone = i_OnTutorialDone;
        m_Current.m_OnIntroDone = i_OnIntroDone;
        m_Current.StartCoroutine(m_Current.Sequence());
    }

    //Straight to the game: no tutorial, no countdown
    public static void Skip()
    {
        if (m_Current != null)
        {
            m_Current.m_IsSkipped = true;
        }
    }

    private void OnDestroy()
    {
        if (PlayerManager.Exists())
        {
            PlayerManager.Instance.UnregisterOnPlayersCreated(OnPlayersCreated);
        }

        if (m_Current == this)
        {
            m_Current = null;
        }
    }

    private IEnumerator Sequence()
    {
        //Let the level's managers start first
        yield return null;

        PlayerManager.Instance.RegisterOnPlayersCreated(OnPlayersCreated);
        // A side that may change the game starts player creation itself; otherwise, if players
        // exist and all are spawned, the callback runs at once.
        if (OnlineManager.IsModifiable)
        {
            PlayerManager.Instance.StartPlayerCreation();
        }
        else if (PlayerManager.InGamePlayers.Count > 0 && PlayerManager.AreAllPlayersSpawned())
        {
            OnPlayersCreated();
        }

        if (m_IsSkipped)
        {
            //The HUD starts while the mode's data is still loaded: the game's start unloads it
            ShowHUD();
            yield return null;

            // With m_IsSkipped set, EndTutorial calls GoToCountdown, whose Countdown skips the
            // numbers and runs Finish before its first yield. The Finish call below then returns
            // on m_IsDone.
            EndTutorial();
            Finish();
            yield break;
        }

        Singleton<WindowManager>.Instance.AddWindow(WindowID.GameIntroWindow, -1);
        m_Window = Singleton<WindowManager>.Instance.GetWindow(WindowID.GameIntroWindow) as GameIntroWindow;

        if (Singleton<GameManager>.Instance.IsInTournament && Singleton<GameModeManager>.Instance.IsTeamMode && TeamLevelManager.TournamentParticipants != null)
        {
            m_Window.ShowTeamSelectionSequence(OnTeamsShown, TEAMS_INITIAL_DELAY, TEAMS_DONE_DELAY);
            // This waits until the window reports the reveal done through OnTeamsShown, or until a
            // skip.
            while (!m_TeamsShown && !m_IsSkipped)
            {
                yield return null;
            }
        }

        GameModeManager modes = Singleton<GameModeManager>.Instance;
        m_Window.ShowTutorial(modes.GameplayVideoClip);
        m_Window.SetHasSecondObjective(modes.HasSecondary);
        if (modes.HasSecondary)
        {
            m_Window.SetSecondObjectiveText(modes.GameObjectivePart2);
        }

        if (OnlineManager.IsConnected && !OnlineManager.IsMaster)
        {
            // WaitTutorial ignores input on a client that is not master, so the skip hint is
            // hidden there.
            m_Window.HideSkipLegend();
        }

        // Two Action presses are needed when there is a second objective page, and one otherwise.
        yield return StartCoroutine(WaitTutorial(modes.HasSecondary ? 2 : 1));

        // A client that is not master does nothing here; its tutorial ends only when the public
        // EndTutorial is called from outside this coroutine.
        if (!OnlineManager.IsConnected || m_IsSkipped)
        {
            EndTutorial();
        }
        else if (OnlineManager.IsMaster)
        {
            OnlineManager.SendEndTutorial();
        }
    }

    //Each press of Action by a local player shows the next page; the last one (or the time) ends it
    private IEnumerator WaitTutorial(int i_Steps)
    {
        float timer = Data != null ? Data.m_TutorialDuration : DEFAULT_TUTORIAL_TIME;
        int step = 0;

        while (!m_IsTutorialOver && !m_IsSkipped && timer > 0f)
        {
            yield return null;

            // A pause, or being a client that is not master, freezes the timer and ignores
            // presses; the loop still ends once m_IsTutorialOver is set.
            if (Singleton<GameManager>.Instance.IsPaused || (OnlineManager.IsConnected && !OnlineManager.IsMaster))
            {
                continue;
            }

            timer -= Time.deltaTime;

            if (AnyLocalActionDown())
            {
                step++;
                // With 2 steps, the first press calls NextTuto and the second breaks. Breaking
                // does not set m_IsTutorialOver; Sequence handles that next.
                if (step >= i_Steps)
                {
                    break;
                }

                m_Window.NextTuto();
            }
        }
    }

    private static bool AnyLocalActionDown()
    {
        List<MenuPlayerInfo> humans = PlayerManager.MenuPlayerInfos;
        for (int i = 0; i < humans.Count; i++)
        {
            // Only players owned by this side count, each read on its own controller.
            if (humans[i].IsMine && InputHelper.GetActionDown(humans[i].ControllerID))
            {
                return true;
            }
        }

        return false;
    }

    private void OnTeamsShown()
    {
        m_TeamsShown = true;
    }

    private void OnPlayersCreated()
    {
        List<InGamePlayerInfo> players = PlayerManager.InGamePlayers;
        for (int i = 0; i < players.Count; i++)
        {
            JALVIBEX.Player player = players[i].m_Player;
            // The indicator is spawned only when the pool holds an INDICATOR_POOL entry.
            if (JALVIBEX.PoolManager.Exists() && JALVIBEX.PoolManager.Instance.ContainsObject(INDICATOR_POOL))
            {
                player.SpawnIndicator();
            }

            player.SetVisibility(true, false, false);
        }
    }

    public void EndTutorial()
    {
        // The method runs once; later calls return here.
        if (m_IsTutorialOver)
        {
            return;
        }

        m_IsTutorialOver = true;

        if (m_Window != null)
        {
            m_Window.PlayTutoOut();
        }

        if (m_OnTutorialDone != null)
        {
            m_OnTutorialDone();
        }

        // Online and not skipped, the countdown waits on OnlineManager.ReadyForCountdown; offline
        // or skipped, it starts here.
        if (OnlineManager.IsConnected && !m_IsSkipped)
        {
            OnlineManager.ReadyForCountdown();
        }
        else
        {
            GoToCountdown();
        }
    }

    public void GoToCountdown()
    {
        if (m_IsCountdownStarted)
        {
            return;
        }

        // The flag is set before the coroutine starts, so a repeat call cannot start a second
        // countdown.
        m_IsCountdownStarted = true;
        StartCoroutine(Countdown());
    }

    private IEnumerator Countdown()
    {
        // ShowHUD adds the HUD only when it is absent, so the several calls in this class leave a
        // single HUD.
        ShowHUD();

        if (!m_IsSkipped && m_Window != null)
        {
            m_Window.ShowCountdown(true);

            // Each number from count down to 0 is held for step seconds, so count 3 with step 1
            // lasts 4 seconds.
            float step = Data != null ? Data.m_CountdownStepDuration : DEFAULT_COUNTDOWN_STEP;
            int count = Data != null ? Data.m_CountdownFrom : DEFAULT_COUNTDOWN_FROM;

            //3, 2, 1, then GO
            for (int i = count; i >= 0 && !m_IsSkipped; i--)
            {
                WwiseManager.Play(GetCountdownSound(i));

                float timer = step;
                while (timer > 0f && !m_IsSkipped)
                {
                    yield return null;
                    timer -= Time.deltaTime;
                }
            }
        }

        Finish();
    }

    private static void ShowHUD()
    {
        if (Singleton<WindowManager>.Instance.GetWindow(WindowID.HUDWindow) == null)
        {
            Singleton<WindowManager>.Instance.AddWindow(WindowID.HUDWindow, -1);
        }
    }

    private static SoundID GetCountdownSound(int i_Number)
    {
        switch (i_Number)
        {
            case 0: return SoundID.ui_gameplay_countdown_go;
            case 1: return SoundID.ui_gameplay_countdown_1;
            case 2: return SoundID.ui_gameplay_countdown_2;
            // Any number above 2 plays the 3 sound.
            default: return SoundID.ui_gameplay_countdown_3;
        }
    }

    private void Finish()
    {
        // Both the skip path and Countdown reach here; only the first call acts.
        if (m_IsDone)
        {
            return;
        }

        m_IsDone = true;

        if (m_Window != null)
        {
            Singleton<WindowManager>.Instance.RemoveWindow(WindowID.GameIntroWindow);
            m_Window = null;
        }

        ShowHUD();

        if (m_OnIntroDone != null)
        {
            m_OnIntroDone();
        }

        // Destroying the host runs OnDestroy, which clears m_Current and unregisters the
        // players-created callback.
        Destroy(gameObject);
    }
}
