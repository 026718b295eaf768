/*
 * Analytics event kinds, each pinned to an explicit integer from 0 to 13, so adding a member
 * shifts no existing value.
 */
namespace AT
{
    public enum AnalyticsEvent // Please do not change these values 
    {
        GameMode = 0,
        Character = 1,
        Color = 2,
        NbOfPlayers = 3,
        NbOfParticipants = 4,
        LocalOrOnline = 5,
        CPUDifficulty = 6,
        QuickGameStart = 7,
        IsRematch = 8,
        TournamentStart = 9,
        NbOfGames = 10,
        TournamentEnd = 11,
        GameEnd = 12,
        Wishlist = 13
    }
}
