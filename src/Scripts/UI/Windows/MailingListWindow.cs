/*
 * Runs the end-of-demo screen. It shows localized thank-you and feature text and loops through
 * gameplay clips on a child VideoPlayer. Its buttons can return to game selection or the
 * tournament flow, quit the application or open the store page. Each video switch stops the
 * player, swaps the clip and starts a coroutine that waits for the player's prepareCompleted
 * callback before calling Play.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Video;

public class MailingListWindow : BaseNavigationWindow
{
    private const string WISHLIST_URL = "https://store.steampowered.com/app/1097770/Aeolis_Tournament/";

    [Header("Localization")]
    [SerializeField] private TMPro.TextMeshProUGUI m_ThankYouLabel = null;
    [SerializeField] private TMPro.TextMeshProUGUI m_BuyFullGameLabel = null;
    [SerializeField] private TMPro.TextMeshProUGUI m_FeaturesLabel = null;
    [SerializeField] private MultiText m_ReturnToGameLabels = null;
    [SerializeField] private MultiText m_WishlistUsLabels = null;

    private bool m_IsPrepared = false;
    private int m_CurrentVideoIndex = 0;
    private VideoPlayer m_VideoPlayer = null;

    /// <summary>
    /// Returns false, overriding the base window's value for this property.
    /// </summary>
    protected override bool NavigateWithMasterOnly
    {
        get { return false; }
    }

    protected override void Awake()
    {
        base.Awake();

        m_VideoPlayer = GetComponentInChildren<VideoPlayer>();
        // The handler is subscribed before the first SetVideo call, so the coroutine that call
        // starts can see the prepare flag flip.
        m_VideoPlayer.prepareCompleted += OnVideoPrepared;

        SetVideo(0);

        // Thank you window
        LocalizationManager.Localize(m_ThankYouLabel, LocID.Demo_Title);
        // The feature list is built by hand as five bulleted localized lines separated by
        // newlines, with no trailing newline after the last one.
        string featuresText = $"• {LocalizationManager.GetString(LocID.Demo_FeatureModes)}\n";
        featuresText += $"• {LocalizationManager.GetString(LocID.Demo_FeatureItems)}\n";
        featuresText += $"• {LocalizationManager.GetString(LocID.Demo_FeatureOnline)}\n";
        featuresText += $"• {LocalizationManager.GetString(LocID.Demo_FeatureProgression)}\n";
        featuresText += $"• {LocalizationManager.GetString(LocID.Demo_FeatureAchievements)}";

        LocalizationManager.LocalizeCustom(m_FeaturesLabel, featuresText);

        m_ReturnToGameLabels.Localize(LocID.Demo_ButtonExit);
        m_WishlistUsLabels.Localize(LocID.Demo_WishlistSteam);
        LocalizationManager.Localize(m_BuyFullGameLabel, LocID.Demo_BuyFullGameSteam);
    }

    public void ReturnGameSelection()
    {
        // A tournament match hands control back to the tournament flow. Any other match returns to
        // game selection through EndGameReturn.
        if (Singleton<GameManager>.Instance.IsInTournament == true)
        {
            TournamentManager.OnTournamentResultStartPressed();
        }
        else
        {
            Singleton<GameManager>.Instance.EndGameReturn(false, GameManager.GameState.GameSelection, true);
        }
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void WishlistUs()
    {
        // The analytics key records the match type and connection state. For example, an online
        // tournament sends "Tournament_Online" and an offline quick game sends "QuickGame".
        string keyValue = (Singleton<GameManager>.Instance.IsInTournament == true) ? "Tournament" : "QuickGame";
        if (OnlineManager.IsConnected == true)
        {
            keyValue += "_Online";
        }

        AnalyticsHandler.SendData(AT.AnalyticsEvent.Wishlist, keyValue);
        SteamManager.GoToProductPage();
    }

    /// <summary>
    /// Overridden with an empty body so the back button cannot leave this screen; only the window's
    /// own buttons do.
    /// </summary>
    protected override void OnBackButtonPressed(int i_ControllerID, bool i_PlaySound = true)
    {
        // Do nothing when the back button is pressed
    }

    public void PlayNextVideo()
    {
        m_CurrentVideoIndex++;
        // The wrapped index is passed to SetVideo, whose switch covers 0 to 3. Any other value
        // leaves the clip null.
        m_CurrentVideoIndex = m_CurrentVideoIndex.Wrap(0, 3);
        SetVideo(m_CurrentVideoIndex);
    }

    private IEnumerator ResetVideoPlayer()
    {
        m_VideoPlayer.Prepare();
        // Polls once per frame until OnVideoPrepared sets the flag, because Play is only called
        // after preparation has finished.
        while (m_IsPrepared == false)
        {
            yield return ProjectUtils.WaitFrame;
        }

        m_VideoPlayer.Play();
    }

    private void SetVideo(int i_Index)
    {
        // The flag is cleared before stopping and swapping the clip, so a new coroutine waits for
        // the new clip's preparation rather than an earlier one.
        m_IsPrepared = false;
        m_VideoPlayer.Stop();
        VideoClip clip = null;
        switch (i_Index)
        {
            // Each of the two modes supplies two clips: indices 0 and 2 use the second clip and 1
            // and 3 use the first, so the loop alternates clips within a mode before moving on.
            case 0: clip = Singleton<GameModeManager>.Instance.GetVideo2Clip(GameMode.Hockey); break;
            case 1: clip = Singleton<GameModeManager>.Instance.GetVideoClip(GameMode.Hockey); break;
            case 2: clip = Singleton<GameModeManager>.Instance.GetVideo2Clip(GameMode.SnowBallFight); break;
            case 3: clip = Singleton<GameModeManager>.Instance.GetVideoClip(GameMode.SnowBallFight); break;
        }
        m_VideoPlayer.clip = clip;

        StartCoroutine(ResetVideoPlayer());
    }

    private void OnVideoPrepared(VideoPlayer i_VideoPlayer)
    {
        m_IsPrepared = true;
    }
}
