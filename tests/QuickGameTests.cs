/*
 * Plays quick games through HostRun scripts, checks the transcript of each step, and also
 * unit-tests SettingsManager's options and ScoreManager's ranking directly. The run-based tests go
 * from the main menu through character selection, game options, the match, results, stats and the
 * continue popup, pausing and losing focus along the way. They read the screen with Texts, which
 * gives a window's texts as a list. The two direct tests need no run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class QuickGameTests
    {
        /// <summary>
        /// The HUD clock is the first HUDWindow text containing a colon, such as 0:54; First throws
        /// if none does.
        /// </summary>
        private static string Timer(string i_Look)
        {
            return Texts(i_Look, "HUDWindow").First(t => t.Contains(":"));
        }

        [Fact]
        public void QuickGameRunsFromTheMainMenuToItsResultsAndBack()
        {
            using (HostRun run = new HostRun())
            {
                // Player 1 presses Action in character selection to join beside player 0.
                string selection = run.Do(TO_CHARACTER_SELECTION.Concat(Press(1, "Action", 0.5f)).Concat(new[] { "look" }).ToArray());
                Assert.Contains("window opened: CharacterSelectionWindow", selection);
                List<string> joined = Texts(selection, "CharacterSelectionWindow");
                // The text after each slot label shows that slot's state: P2's no longer shows the
                // prompt once joined, while P3, which nobody joined, still does.
                Assert.NotEqual("Are all players ready?", joined[joined.IndexOf("P2") + 1]);
                Assert.Equal("Are all players ready?", joined[joined.IndexOf("P3") + 1]);

                string changed = run.Do(Axis(0, "AxisX", 1).Concat(new[] { "look" }).ToArray());
                // Read at the index taken before the move, which assumes the labels keep their
                // places; player 0 moving right changes the text after P1.
                Assert.NotEqual(joined[joined.IndexOf("P1") + 1], Texts(changed, "CharacterSelectionWindow")[joined.IndexOf("P1") + 1]);

                // Both players make their choice and confirm, which opens the sides popup.
                string ready = run.Do(Axis(0, "AxisY", 1).Concat(Press(0, "Action", 0.5f)).Concat(Press(0, "Action", 0))
                    .Concat(Press(1, "Action", 0.5f)).Concat(Press(1, "Action", 2)).ToArray());
                Assert.Contains("window opened: SelectSidesConfirmationPopup", ready);

                string options = run.Do(Steps(new[] { "click SelectSidesConfirmationPopup OnClickYes", "wait 3" }, PickGame(DODGEBALL), new[] { "look" }));
                List<string> chosen = Texts(options, "GameSelectionWindow");
                Assert.Contains("DODGEBALL", chosen);
                Assert.Contains("1:00", chosen);
                // Two humans joined, and CPU fill the other two places.
                Assert.Contains("2 human players + 2 CPU", chosen);

                string level = run.Do(Press(0, "Action", 2).Concat(Press(0, "Action", 2))
                    .Concat(new[] { "click SelectSidesConfirmationPopup OnClickYes", "wait 12", "look" }).ToArray());
                Assert.Contains("window opened: TeamSelectionWindow", level);
                Assert.Contains("scene loaded: Dodgeball", level);
                Assert.Contains("window opened: GameIntroWindow", level);
                Assert.Contains("window opened: HUDWindow", level);
                // The limit is 1:00, so after the intro the countdown reads 0:5x.
                Assert.StartsWith("0:5", Timer(level));

                // Seventy seconds outlasts the one-minute game.
                string results = run.Do("wait 70", "look");
                Assert.Contains("window closed: HUDWindow", results);
                Assert.Contains("window opened: ResultWindow_Teams", results);
                List<string> result = Texts(results, "ResultWindow_Teams");
                Assert.Equal("DODGEBALL", result[0]);
                AssertTeamWinner(result);

                string stats = run.Do(Press(0, "Action", 1).Concat(Press(0, "Action", 5)).Concat(new[] { "look" }).ToArray());
                Assert.Contains("window closed: ResultWindow_Teams", stats);
                Assert.Contains("window opened: EndGameStatsWindow", stats);

                // Each fall scores a point for the other side: the team scores are what the match's falls gave
                List<string> table = Texts(stats, "EndGameStatsWindow");
                int blueScore = int.Parse(table[table.IndexOf("Blue Team") + 1]);
                int redScore = int.Parse(table[table.IndexOf("Red Team") + 1]);
                int blueFalls = 0;
                int redFalls = 0;
                // red becomes true at the "Red Team" label and stays true, so each Falls row
                // before it counts for Blue and each after it for Red; this relies on Blue being
                // listed first.
                bool red = false;
                // Stopping one short keeps table[i + 1], the number after each label, in range.
                for (int i = 0; i < table.Count - 1; i++)
                {
                    red |= table[i] == "Red Team";
                    if (table[i] == "Falls")
                    {
                        if (red)
                            redFalls += int.Parse(table[i + 1]);
                        else
                            blueFalls += int.Parse(table[i + 1]);
                    }
                }
                // Four rows, one per player.
                Assert.Equal(4, table.Count(t => t == "Falls"));
                Assert.True(blueScore + redScore > 0);
                // For example, Red players falling 1 and 2 times give Blue 3.
                Assert.Equal(redFalls, blueScore);
                Assert.Equal(blueFalls, redScore);

                string next = run.Do(Press(0, "Action", 3).Concat(new[] { "look" }).ToArray());
                Assert.Contains("window opened: ContinuePopup", next);
                Assert.Contains("Rematch", Texts(next, "ContinuePopup"));

                string rematch = run.Do("click ContinuePopup Rematch", "wait 12", "look");
                Assert.Contains("scene loaded: Dodgeball", rematch);
                Assert.Contains("window opened: HUDWindow", rematch);
                Assert.StartsWith("0:5", Timer(rematch));

                // To the results again, through them, then back to the main menu
                List<string> through = new List<string> { "wait 70" };
                // Five confirmations with 3-second waits get through the results and stats to the
                // continue popup.
                for (int i = 0; i < 5; i++)
                    through.AddRange(Press(0, "Action", 3));
                through.AddRange(new[] { "click ContinuePopup ReturnToMainMenu", "wait 6", "look" });
                string menu = run.Do(through.ToArray());
                Assert.Contains("window opened: ResultWindow_Teams", menu);
                Assert.Contains("window opened: ContinuePopup", menu);
                Assert.Contains("scene loaded: MainMenu", menu);
                Assert.Contains("window opened: MainMenuWindow", menu);
                Assert.DoesNotContain("[Exception]", run.Transcript);
            }
        }

        [Fact]
        public void PauseFreezesTheGameTimerUntilResumeAndQuitReturnsToTheGameSelection()
        {
            using (HostRun run = new HostRun())
            {
                string playing = run.Do(TO_MATCH.Concat(new[] { "wait 3", "look" }).ToArray());
                string before = Timer(playing);

                // Player 1's Start also pauses; five seconds later the clock still reads what it
                // did before.
                string paused = run.Do(Press(1, "Start", 5).Concat(new[] { "look" }).ToArray());
                Assert.Contains("window opened: PauseMenuWindow", paused);
                Assert.Contains("PAUSED", Texts(paused, "PauseMenuWindow"));
                Assert.Equal(before, Timer(paused));

                string resumed = run.Do(Press(1, "Start", 3).Concat(new[] { "look" }).ToArray());
                Assert.Contains("window closed: PauseMenuWindow", resumed);
                // Both strings have the 0:ss form, so an ordinal comparison orders them by time; a
                // smaller one, such as 0:49 against 0:55, means the clock ran again.
                Assert.True(string.CompareOrdinal(Timer(resumed), before) < 0);

                string lost = run.Do("focus lost", "wait 3", "look");
                Assert.Contains("window opened: FocusLostWindow", lost);
                // Losing focus freezes the clock too.
                Assert.Equal(Timer(resumed), Timer(lost));
                Assert.Contains("window closed: FocusLostWindow", run.Do("focus back", "wait 1"));

                // Quit from the pause menu returns to game selection, not to the main menu window.
                string quit = run.Do(Press(0, "Start", 1).Concat(new[] { "click PauseMenuWindow Quit", "wait 6" }).ToArray());
                Assert.Contains("window closed: HUDWindow", quit);
                Assert.Contains("scene loaded: MainMenu", quit);
                Assert.Contains("window opened: GameSelectionWindow", quit);

                // The picks survive the way back: the same players start the next game
                string again = run.Do(Press(0, "Action", 1).Concat(Axis(0, "AxisY", -1, 5)).Concat(Press(0, "Action", 2)).Concat(Press(0, "Action", 2))
                    .Concat(new[] { "click SelectSidesConfirmationPopup OnClickYes", "wait 12", "look" }).ToArray());
                Assert.Contains("scene loaded: Dodgeball", again);
                Assert.Contains("window opened: HUDWindow", again);
                Assert.Contains(Texts(again, "HUDWindow"), t => t == "P1");
                Assert.DoesNotContain("[Exception]", run.Transcript);
                Assert.DoesNotContain("Force Fade OUT", run.Transcript);
            }
        }

        [Fact]
        public void TimeLimitAndRulesOptionsWrapAtTheirEnds()
        {
            // SettingsManager is static, so these calls change the options for later tests too;
            // the last two lines leave Time rules and 120 seconds.
            SettingsManager.SetGameRules(SettingsManager.GameRules.Time);
            // Forward from Time reaches Points, then Time again; UpdateGameRules(false, true) from
            // Time reaches Random, which IsTimeBased counts as time-based.
            SettingsManager.UpdateGameRules(true);
            Assert.Equal(SettingsManager.GameRules.Points, SettingsManager.DisplayedGameType);
            Assert.True(SettingsManager.IsPointsBased);
            SettingsManager.UpdateGameRules(true);
            Assert.Equal(SettingsManager.GameRules.Time, SettingsManager.DisplayedGameType);
            SettingsManager.UpdateGameRules(false, true);
            Assert.Equal(SettingsManager.GameRules.Random, SettingsManager.DisplayedGameType);
            Assert.True(SettingsManager.IsTimeBased);

            // The menu steps the time limit by 30 seconds: below 1:00 it goes round to 5:00 and back
            SettingsManager.SetGameTime(60f - 30f);
            Assert.Equal(300f, SettingsManager.GameTimeOption);
            SettingsManager.SetGameTime(300f + 30f);
            Assert.Equal(60f, SettingsManager.GameTimeOption);

            SettingsManager.SetGameLength(SettingsManager.GameLength.Short);
            // Stepping down from Short wraps to Long, and stepping up from Long wraps back to
            // Short.
            SettingsManager.IncrementGameLength(false);
            Assert.Equal(SettingsManager.GameLength.Long, SettingsManager.GetGameLength);
            SettingsManager.IncrementGameLength(true);
            Assert.Equal(SettingsManager.GameLength.Short, SettingsManager.GetGameLength);

            SettingsManager.SetGameRules(SettingsManager.GameRules.Time);
            SettingsManager.SetGameTime(120f);
        }

        [Fact]
        public void EqualScoresShareTheirPlaceAndTheNextPlaceCountsThem()
        {
            GameObject go = new GameObject("Scores");
            // A bare ScoreManager on a new GameObject, destroyed in finally even when an assert
            // fails.
            ScoreManager scores = go.AddComponent<ScoreManager>();
            try
            {
                foreach (int id in new[] { 0, 1, 2, 3 })
                    scores.AddScore(id, 0);
                // With every score still 0, the ranking lookup gives -1.
                Assert.Equal(-1, scores.GetRankingByPlayerID(2));

                // AddScore adds to a player's total: the later +2 takes player 0 from 3 to 5.
                scores.AddScore(0, 3);
                scores.AddScore(1, 5);
                scores.AddScore(2, 3);
                scores.AddScore(3, 1);

                // Ranks in score order: 5 gets 0, the two 3s share 1, and 1 gets 3, since three
                // players are ahead of it.
                Assert.Equal(new[] { 0, 1, 1, 3 }, scores.OrderByRanking(false));
                // Infos sorted highest first; the tied players 0 and 2 keep the order in which
                // they were added.
                Assert.Equal(new[] { 1, 0, 2, 3 }, scores.AllScoreInfos.Select(info => info.m_PlayerID).ToArray());
                Assert.Equal(1, scores.GetRankingByPlayerID(0));
                Assert.Equal(1, scores.GetRankingByPlayerID(2));
                Assert.Equal(3, scores.GetRankingByPlayerID(3));

                // A tie at the top is a draw: the results show no single winner
                scores.AddScore(0, 2);
                int[] ranking = scores.OrderByRanking(false);
                Assert.Equal(ranking[0], ranking[1]);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(go);
            }
        }
    }
}
