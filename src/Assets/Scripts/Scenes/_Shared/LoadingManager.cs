/*
 * Drives scene changes. The first call loads synchronously with no transition. Later calls fade
 * in, load asynchronously in a coroutine, clear leftover feedback, pools and most windows, notify
 * listeners and then fade out. LoadScene stores the pending load's settings in fields that the
 * coroutine reads, so a new call replaces them. Game-scene listeners added through
 * RegisterOnGameSceneLoaded fire only for loads flagged as game loads, and they fire before the
 * per-call callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingManager : Singleton<LoadingManager>
{
    private bool m_IsInitialLoading = true;
    private bool m_IsLoadingGame;
    public bool IsLoadingGame => m_IsLoadingGame;
    private bool m_CloseOnFadeOut;
    private bool m_NeedInterruption;
    private string m_SceneToLoad;
    private Coroutine m_LoadCoroutine;
    private Action m_OnSceneLoaded;
    /// <summary>
    /// A value of zero or below means no extra wait between the callbacks and the fade-out.
    /// </summary>
    private float m_OutDelay = -1f;
    private Action<string> m_OnGameSceneLoaded;

    /// <summary>
    /// Ignored unless a game load is pending. The coroutine checks the flag every frame while
    /// loading and exits early, skipping cleanup, callbacks and FadeOut.
    /// </summary>
    public void Interrupt()
    {
        if (m_IsLoadingGame)
        {
            m_NeedInterruption = true;
        }
    }

    public void LoadScene(SceneID i_SceneID, bool i_IsLoadingGame = false, Action i_OnSceneLoaded = null, bool i_CloseOnFadeOut = false, float i_AddOutDelay = -1f)
    {
        LoadScene(i_SceneID.ToString(), i_IsLoadingGame, i_OnSceneLoaded, i_CloseOnFadeOut, i_AddOutDelay);
    }
    public void LoadScene(string i_SceneName, bool i_IsLoadingGame = false, Action i_OnSceneLoaded = null, bool i_CloseOnFadeOut = false, float i_AddOutDelay = -1f)
    {
        m_SceneToLoad = i_SceneName;
        m_IsLoadingGame = i_IsLoadingGame;
        m_OnSceneLoaded = i_OnSceneLoaded;
        m_CloseOnFadeOut = i_CloseOnFadeOut;
        m_OutDelay = i_AddOutDelay;
        // Clears a stale interrupt request so it cannot cancel this new load.
        m_NeedInterruption = false;

        // Only the very first load takes this path. It replaces the scene synchronously and
        // notifies straight away, with no fade and none of the coroutine's cleanup.
        if (m_IsInitialLoading)
        {
            m_IsInitialLoading = false;
            SceneManager.LoadScene(i_SceneName);
            OnSceneLoaded(i_SceneName);
            return;
        }

        // StartAsyncLoad runs as the fade-in's completion callback, so the load begins only once
        // the screen is covered.
        JALVIBEX.Transition.FadeIn(false, StartAsyncLoad);
    }

    private void StartAsyncLoad()
    {
        // Stops a coroutine still running from an earlier load, so only one load reaches the
        // fade-out.
        if (m_LoadCoroutine != null)
            StopCoroutine(m_LoadCoroutine);

        m_LoadCoroutine = StartCoroutine(LoadSceneAsync(m_SceneToLoad));
    }

    private void OnSceneLoaded(string i_SceneName)
    {
        // Centralized code for notifications of Game Scene (teams, reset references, etc)
        if (m_IsLoadingGame)
        {
            m_OnGameSceneLoaded?.Invoke(i_SceneName);
        }

        m_OnSceneLoaded?.Invoke();
    }

    private IEnumerator LoadSceneAsync(string i_SceneName)
    {
        var loading = SceneManager.LoadSceneAsync(i_SceneName);
        while (!loading.isDone)
        {
            if (m_NeedInterruption)
            {
                m_NeedInterruption = false;
                yield break;
            }
            yield return null;
        }

        // QOL Check for leftover feedback
        var feedbacks = FindObjectsOfType<FeedbackMessage>();
        for (int i = 0; i < feedbacks.Length; i++)
        {
            if (feedbacks[i] != null) Destroy(feedbacks[i].gameObject);
        }

        // Cleanup happens after the new scene is active but before OnSceneLoaded. Listeners
        // therefore see reset pools and only the four listed windows.
        Singleton<JALVIBEX.PoolManager>.Instance.ResetGlobalPools();
        Singleton<WindowManager>.Instance.RemoveAllExcept(WindowID.TransitionWindow, WindowID.FocusLostWindow, WindowID.AchievementUnlockedPopup, WindowID.MessagePopup);
        OnSceneLoaded(i_SceneName);

        // Keeps the screen covered for the extra seconds before fading out.
        if (m_OutDelay > 0f) yield return new WaitForSeconds(m_OutDelay);

        m_LoadCoroutine = null;
        JALVIBEX.Transition.FadeOut(m_CloseOnFadeOut);
    }

    public void RegisterOnGameSceneLoaded(Action<string> i_OnGameSceneLoaded)
    {
        m_OnGameSceneLoaded += i_OnGameSceneLoaded;
    }
    public void UnregisterOnGameSceneLoaded(Action<string> i_OnGameSceneLoaded)
    {
        m_OnGameSceneLoaded -= i_OnGameSceneLoaded;
    }
}
