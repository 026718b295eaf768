/*
 * Plays a full three-game tournament, and then one with random rules, through a HostRun, driving
 * the menus with scripted controller steps and reading the window texts the run prints. In the
 * long test, each game's result window is read first and the gains expected from it are compared
 * with the progress window. The totals are carried from game to game, and the progress window must
 * show them before its meters fill. Two helpers feed scores straight into TournamentManager for a
 * third test of the points rules. That test depends on calling PlayGame in order, since each call
 * adds one game's points to the running totals.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JALVIBEX.Ranking;
using UnityEngine;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class TournamentTests
    {
        // From the start to the tournament's settings: controller 0 alone and three CPU.
        private static readonly string[] TO_TOURNAMENT = Steps(ToLocalGame("Tournament"), Ready(1));

        // The points of each place, equal scores sharing the best of their places
        private static readonly int[] SOLO_POINTS = { 10, 7, 5, 4 };

        [Fact]
        public void OneControllerAndThreeBotsPlayATournamentToItsWinnerAndBackToTheMenu()
        {
            using (HostRun run = new HostRun())
            {
                string window = run.Do(TO_TOURNAMENT.Concat(Axis(0, "AxisX", -1)).Concat(new[] { "look" }).ToArray());
                Assert.Contains("window opened: TournamentWindow", window);
                List<string> options = Texts(window, "TournamentWindow");
                Assert.Contains("1 Player + 3 CPU", options);
                // The three games shown here are what the loop below counts on.
                Assert.Equal("3", options[options.IndexOf("NUMBER OF GAMES") + 1]);

                // Chaos mode off in the advanced settings, for all the games
                string chaos = run.Do(Press(0, "Action", 1).Concat(Axis(0, "AxisY", -1, 3))
                    .Concat(Press(0, "Action", 1)).Concat(Axis(0, "AxisX", 1)).Concat(new[] { "look" }).ToArray());
                options = Texts(chaos, "TournamentWindow");
                Assert.Equal("OFF", options[options.IndexOf("CHAOS MODE") + 1]);

                List<string> scenes = new List<string>();
                List<int> totals = new List<int> { 0, 0, 0, 0 };
                // Leaves the settings and starts the first game. This output already holds that
                // game's scene load, which is why it seeds played.
                string played = run.Do(Press(0, "Action", 1).Concat(Axis(0, "AxisY", -1)).Concat(Press(0, "Action", 0)).ToArray());
                for (int game = 0; game < 3; game++)
                {
                    played += run.Do("wait 150", "look");
                    // played is replaced at the end of each round, so this sees only the current
                    // game's results.
                    bool teams = played.Contains("window opened: ResultWindow_Teams");
                    List<string> result = Texts(played, teams ? "ResultWindow_Teams" : "ResultWindow");
                    scenes.AddRange(played.Split('\n').Where(l => l.StartsWith("scene loaded: ")));

                    // Through the results, any reward shown over them and the stats, to the progress (or, after the last game, the cutscene)
                    string awaited = game == 2 ? "scene loaded: TournamentWinCutscene" : "window opened: TournamentProgressWindow";
                    string progress = "";
                    // After the last game the presses lead to the winner's cutscene instead of a
                    // progress window, so the loop waits for whichever is due, for at most ten
                    // rounds.
                    for (int i = 0; i < 10 && !progress.Contains(awaited); i++)
                        progress += run.Do(Press(0, "Action", 2));
                    if (game == 2)
                    {
                        // Keeps the cutscene output so the checks after the loop can find its
                        // scene load.
                        played = progress;
                        break;
                    }
                    progress += run.Do("look");
                    Assert.Contains("window opened: TournamentProgressWindow", progress);
                    List<string> panels = Texts(progress, "TournamentProgressWindow");
                    List<int> before = Numbers(panels);
                    List<int> gains = panels.Where(t => t.StartsWith("+")).Select(t => int.Parse(t.Substring(1))).ToList();
                    // Each participant's panel holds three texts, so P1's index divided by three
                    // is its panel, which also indexes gains.
                    int p1 = panels.IndexOf("P1") / 3;
                    // Before the meters fill, the panels still show the totals after the previous
                    // game, all zero before the first.
                    Assert.Equal(totals, before);

                    List<int> expected;
                    int p1Gains;
                    if (teams)
                    {
                        // The winners get 8, the losers 3, everyone 8 in a draw
                        bool draw = !result.Contains("WIN");
                        // P1 won when it sits on the same side of the Red Team heading as the WIN.
                        // For example, both before it means both are blue.
                        bool p1Won = result.IndexOf("P1") < result.IndexOf("Red Team") == result.IndexOf("WIN") < result.IndexOf("Red Team");
                        // Teams are two against two, so a decided game gives the two losers 3 and
                        // the two winners 8. Both lists are sorted ascending so the order of the
                        // panels does not matter.
                        expected = draw ? new List<int> { 8, 8, 8, 8 } : new List<int> { 3, 3, 8, 8 };
                        p1Gains = draw || p1Won ? 8 : 3;
                    }
                    else
                    {
                        List<int> scores = Numbers(result);
                        // GetRanking gives each score its place counted from 0, and equal scores
                        // share the best one. For example, 5, 9, 5, 1 give places 1, 0, 1, 3 and
                        // so 7, 10, 7, 4 points.
                        int[] places = RankingOrder.GetRanking(scores.ToArray());
                        expected = places.Select(place => SOLO_POINTS[place]).OrderBy(g => g).ToList();
                        // P1's score is the last number shown before its name.
                        int p1Score = Numbers(result.Take(result.IndexOf("P1"))).Last();
                        // Taking the first player with the same score is enough, because equal
                        // scores share a place.
                        p1Gains = SOLO_POINTS[places[scores.IndexOf(p1Score)]];
                    }
                    Assert.Equal(expected, gains.OrderBy(g => g));
                    Assert.Equal(p1Gains, gains[p1]);

                    // The meters fill with the gains (and the bonus of each team's most valuable player)
                    List<int> after = Numbers(Texts(run.Do("wait 10", "look"), "TournamentProgressWindow"));
                    for (int i = 0; i < 4; i++)
                        Assert.Contains(after[i] - before[i] - gains[i], teams ? new[] { 0, 3 } : new[] { 0 });
                    // The filled totals become the baseline that the next game's progress window
                    // must show.
                    totals = after;
                    played = run.Do(Press(0, "Action", 8));
                }

                // Each game is another mode than the one before, and the last one is free for all
                Assert.Equal(3, scenes.Count);
                for (int i = 1; i < scenes.Count; i++)
                    Assert.NotEqual(scenes[i - 1], scenes[i]);
                // The third game must load one of the free-for-all scenes.
                Assert.Contains(scenes[2].Substring("scene loaded: ".Length), new[] { "Island01", "SnowballFight", "Collector" });

                string final = run.Do("wait 17", "look");
                Assert.Contains("scene loaded: TournamentWinCutscene", played);
                Assert.Contains("window opened: TournamentWinnerCSOverlay", played + final);
                Assert.Contains("window opened: TournamentResultWindow", final);
                List<string> standings = Texts(final, "TournamentResultWindow");
                List<int> finalTotals = Numbers(standings);
                Assert.Equal(4, finalTotals.Count);
                Assert.Equal(finalTotals.OrderByDescending(t => t), finalTotals);
                // The winner's total also appears as the third text, after the two texts that open
                // the window.
                Assert.Equal(finalTotals[0].ToString(), standings[2]);
                // The final totals include the third game's points, which totals, last set after
                // the second game, lacks.
                Assert.True(finalTotals.Sum() > totals.Sum());

                string back = run.Do(Press(0, "Action", 3).Concat(Press(0, "Action", 6)).ToArray());
                Assert.Contains("window opened: CurrencyObtainedPopup", back);
                Assert.Contains("scene loaded: MainMenu", back);
                Assert.Contains("window opened: MainMenuWindow", back);
                Assert.DoesNotContain("[Exception]", run.Transcript);
            }
        }

        [Fact]
        public void RandomRulesSwitchBetweenATimeLimitAndAPointsLimitFromGameToGame()
        {
            // A player who already won a game of each mode, so the points limit is unlocked
            string save = NewSave();
            // Written before HostRun is created, so the run starts from this save.
            File.WriteAllText(Path.Combine(save, "Unlockables.json"), "{\"m_UnlockedGameRulesPerMode\": [1, 1, 1, 1, 1, 1, 0, 0]}");
            using (HostRun run = new HostRun(save))
            {
                string window = run.Do(TO_TOURNAMENT.Concat(Axis(0, "AxisX", -1)).Concat(Press(0, "Action", 1)).Concat(Axis(0, "AxisX", 1, 2))
                    .Concat(Axis(0, "AxisY", -1)).Concat(Axis(0, "AxisX", -1)).Concat(new[] { "look" }).ToArray());
                List<string> options = Texts(window, "TournamentWindow");
                Assert.Equal("RANDOM", options[options.IndexOf("GAME RULES") + 1]);
                Assert.Equal("SHORT", options[options.IndexOf("GAME LENGTH") + 1]);

                // Each game shows its limit where the timer stands: 1:30 for a short game on time, "First to" on points
                List<string> limits = new List<string>();
                string next = "";
                // Starts the first game from the settings.
                run.Do(Axis(0, "AxisY", -1, 4).Concat(Press(0, "Action", 0)).ToArray());
                for (int game = 0; game < 3; game++)
                {
                    // After the wait, the first HUD text is either the points target or a timer
                    // counting down from 1:30, which by then reads below it (for example 1:18).
                    limits.Add(Texts(run.Do("wait 12", "look"), "HUDWindow").First());
                    string played = "";
                    // Waits in steps of five, up to sixty times. The prefix matches both the
                    // free-for-all and the team result window.
                    for (int i = 0; i < 60 && !played.Contains("window opened: Result"); i++)
                        played += run.Do("wait 5");
                    Assert.Contains("window opened: Result", played);
                    next = "";
                    for (int i = 0; i < 10 && !next.Contains("window opened: TournamentProgressWindow") && !next.Contains("scene loaded: TournamentWinCutscene"); i++)
                        next += run.Do(Press(0, "Action", 2));
                    // Runs after every game, the last one included, to move past the progress
                    // window.
                    run.Do(new[] { "wait 8" }.Concat(Press(0, "Action", 8)).ToArray());
                }

                Assert.Contains("scene loaded: TournamentWinCutscene", next);
                Assert.All(limits, limit => Assert.True(limit.StartsWith("First to ") || limit.StartsWith("1:1") || limit.StartsWith("1:2"), limit));
                // Across three games, both kinds of limit must appear at least once, so the rules
                // really do switch.
                Assert.Contains(limits, limit => limit.StartsWith("First to "));
                Assert.Contains(limits, limit => !limit.StartsWith("First to "));
                Assert.DoesNotContain("[Exception]", run.Transcript);
            }
        }

        // One free-for-all game: its scores, by player ID
        private static void PlayGame(params int[] i_Scores)
        {
            GameObject go = new GameObject("ScoreManager");
            try
            {
                ScoreManager score = go.AddComponent<ScoreManager>();
                for (int i = 0; i < i_Scores.Length; i++)
                    score.AddScore(i, i_Scores[i]);
                // Called while the ScoreManager holding this game's scores still exists.
                TournamentManager.ProcessScores();
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(go);
            }
        }

        private static int[] Gains()
        {
            // The gains of ids 0 to 3 from the latest processed game, in player ID order.
            return Enumerable.Range(0, 4).Select(id => TournamentManager.GetParticipantGains(id)).ToArray();
        }

        [Fact]
        public void EachGameGivesThePointsOfItsRankingAndEqualTotalsShareTheFirstPlace()
        {
            GameObject go = new GameObject("GameModeManager");
            try
            {
                go.AddComponent<GameModeManager>();
                PlayerManager.ResetAllPlayers();
                PlayerManager.AddPlayerReady(0, 0);
                for (int i = 1; i < 4; i++)
                    PlayerManager.MenuCPUInfos.Add(new MenuPlayerInfo(i, -1, default, false));
                TournamentManager.SetGameModes(GameMode.Collector, GameMode.PerfectStorm);

                // 1st 10, 2nd 7, 3rd 5, 4th 4; equal scores share a place and its points
                PlayGame(5, 9, 5, 1);
                // With 5, 9, 5, 1, id 1 is first for 10 and ids 0 and 2 tie for second, each
                // getting 7. Id 3 is fourth, not third, so it gets 4.
                Assert.Equal(new[] { 7, 10, 7, 4 }, Gains());

                PlayGame(8, 3, 3, 0);
                // 8, 3, 3, 0 give 10, 7, 7, 4, which brings the totals to 17, 17, 14 and 8.
                Assert.Equal(new[] { 10, 7, 7, 4 }, Gains());

                TournamentManager.ParticipantInfo[] sorted = TournamentManager.SortedParticipantInfos;
                int[] totals = sorted.Select(info => info.m_TotalPoints).ToArray();
                Assert.Equal(new[] { 17, 17, 14, 8 }, totals);
                // Ids 0 and 1 tie on 17, so the top two are accepted in either order.
                Assert.Equal(new[] { 0, 1 }, sorted.Take(2).Select(info => info.m_PlayerID).OrderBy(id => id));
                // The tied totals share place 0 and the next total skips to place 2.
                Assert.Equal(new[] { 0, 0, 2, 3 }, RankingOrder.GetRanking(totals));
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(go);
                // Resets the static player lists even when an assertion fails.
                PlayerManager.ResetAllPlayers();
            }
        }
    }
}
