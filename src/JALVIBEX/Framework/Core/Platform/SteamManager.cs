using UnityEngine;

// The store platform: links are written to the log, no page is opened.
public static class SteamManager
{
    private const string DEFAULT_USER_NAME = "Player";
    private const string PRODUCT_PAGE = "steam://store";
    private const string DISCORD_LINK = "https://discord.gg";

    public static string UserName { get { return DEFAULT_USER_NAME; } }

    public static void GoToProductPage()
    {
        Debug.Log("SteamManager: " + PRODUCT_PAGE);
    }

    public static void GoToDiscordLink()
    {
        Debug.Log("SteamManager: " + DISCORD_LINK);
    }
}
