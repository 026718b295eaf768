/*
 * Shared names and numbers for physics and coroutines: tags as strings, layer indices, masks built
 * by shifting those indices, cached yield instructions, and the naming of rank art and rank text
 * by a zero-based ranking.
 */
using UnityEngine;

// Tags, physics layers and layer masks of the project.
public static class ProjectUtils
{
    // Tags
    public const string UNTAGGED                = "Untagged";
    public const string PLAYER_TAG              = "Player";
    public const string BALL_TAG                = "Ball";
    public const string BASE_TAG                = "Base";
    public const string BOARD_TAG               = "Board";
    public const string BOMB_TAG                = "Bomb";
    public const string ICE_TAG                 = "Ice";
    public const string ORB_TAG                 = "Orb";
    public const string AIR_GUN_TAG             = "AirGun";
    public const string SNOWBALL_TAG            = "Snowball";
    public const string SNOWBALL_WALLS_TAG      = "SnowballWalls";
    public const string SPECIFIC_FORCE_ZONE_TAG = "SpecificForceZone";

    // Layers
    public const int GROUND_VALUE               = 8;
    public const int ENVIRONMENT_VALUE          = 9;
    public const int INTERACTABLE_VALUE         = 10;
    public const int OBSTACLE_VALUE             = 11;
    public const int PLAYER_VALUE               = 12;
    public const int PLAYER_BLUE_VALUE          = 13;
    public const int PLAYER_RED_VALUE           = 14;
    public const int PLAYER_PASS_THROUGH_VALUE  = 15;
    public const int FORCE_ZONE_VALUE           = 16;
    public const int ASPIRE_ZONE_VALUE          = 17;
    public const int POWERUP_VALUE              = 18;
    public const int PLAYER_BLUE_WALL_VALUE     = 19;
    public const int PLAYER_RED_WALL_VALUE      = 20;
    public const int UI_3D                      = 21;

    // Layer masks
    public const int GROUND                     = 1 << GROUND_VALUE;
    public const int ENVIRONMENT                = 1 << ENVIRONMENT_VALUE;
    public const int INTERACTABLE               = 1 << INTERACTABLE_VALUE;
    public const int OBSTACLE                   = 1 << OBSTACLE_VALUE;
    public const int POWERUP                    = 1 << POWERUP_VALUE;
    public const int PLAYER_BLUE_WALL           = 1 << PLAYER_BLUE_WALL_VALUE;
    public const int PLAYER_RED_WALL            = 1 << PLAYER_RED_WALL_VALUE;
    /// <summary>
    /// Worked: (1 &lt;&lt; 13) | (1 &lt;&lt; 14) is 8192 + 16384 = 24576; ALL_PLAYERS adds 1
    /// &lt;&lt; 12 = 4096 for 28672.
    /// </summary>
    public const int PLAYER_BLUE_AND_RED        = (1 << PLAYER_BLUE_VALUE) | (1 << PLAYER_RED_VALUE);
    public const int ALL_PLAYERS                = (1 << PLAYER_VALUE) | PLAYER_BLUE_AND_RED;
    public const int PLAYER_CHECK               = ALL_PLAYERS;
    /// <summary>
    /// 256 | 512 | 2048 = 2816: the ground, environment and obstacle layers.
    /// </summary>
    public const int BLOCKING_ELEMENTS          = GROUND | ENVIRONMENT | OBSTACLE;

    private const string RANK_POOL_PREFIX       = "UI_Rank_";
    private const int RANKS_WITH_OWN_ART        = 3;

    /// <summary>
    /// One instance each, so coroutines can yield them again and again without allocating a new one
    /// each time.
    /// </summary>
    public static readonly WaitForEndOfFrame    WaitFrame = new WaitForEndOfFrame();
    public static readonly WaitForFixedUpdate   WaitFixedUpdate = new WaitForFixedUpdate();

    public static bool IsLayerMatching(int i_Layer, int i_LayerMask)
    {
        // Worked: layer 13 against PLAYER_BLUE_AND_RED gives 8192 & 24576, which is not zero, so
        // true.
        return (i_LayerMask & (1 << i_Layer)) != 0;
    }

    // Ranking is 0 for the first; the first three have their own art, the others share one and show GetRankLocID.
    public static string GetRankPoolName(int i_Ranking)
    {
        // 0 gives UI_Rank_1, 2 gives UI_Rank_3, and 3 or more give UI_Rank_Other.
        return i_Ranking < RANKS_WITH_OWN_ART ? RANK_POOL_PREFIX + (i_Ranking + 1) : RANK_POOL_PREFIX + "Other";
    }

    public static LocID GetRankLocID(int i_Ranking)
    {
        // Relies on the LocID values of the ranks following UI_Rank_1st one by one: ranking 2
        // gives the value two past it, with no cap at the three ranks that have their own art.
        return (LocID)((int)LocID.UI_Rank_1st + i_Ranking);
    }
}
