/*
 * Plays quick Sportsball games end to end through a HostRun and checks team selection, the
 * in-match HUD and the team results by sending scripted controller steps and reading the window
 * texts in the output. Two further tests call the side-sharing and team-score code directly. Each
 * end-to-end test starts a fresh HostRun and finally checks the whole transcript for exceptions.
 * The direct side-sharing test fills the static PlayerManager lists itself and resets them before
 * and after.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class TeamTests
    {
        // Two controllers join the quick game and pick Sportsball for 1:00; i_FewerParticipants steps the participants down from 6
        // (once: two CPU, twice: none). It ends in the team selection.
        private static string[] ToTeamSelection(int i_FewerParticipants)
        {
            return Steps(TO_CHARACTER_SELECTION, Ready(2), PickGame(SOCCER, i_FewerParticipants), Press(0, "Action", 3));
        }

        [Fact]
        public void TwoControllersAndTwoBotsPickTheirSidesAndTheResultsShowTheTeamWithMoreGoals()
        {
            using (HostRun run = new HostRun())
            {
                // With one step down, four participants remain: P1, P2 and two CPU.
                string selection = run.Do(ToTeamSelection(1).Concat(new[] { "look" }).ToArray());
                Assert.Contains("window opened: TeamSelectionWindow", selection);
                List<string> sides = Texts(selection, "TeamSelectionWindow");
                Assert.Equal(new[] { "SELECT SIDES", "Blue Team", "P1", "P2", "CPU", "CPU", "Red Team" }, sides);

                // P1 goes to blue and P2 to red with the stick; the bots are shared out when P1 confirms
                string level = run.Do(Axis(0, "AxisX", -1).Concat(Axis(1, "AxisX", 1)).Concat(Press(0, "Action", 2))
                    .Concat(new[] { "click SelectSidesConfirmationPopup OnClickYes", "wait 12", "look" }).ToArray());
                Assert.Contains("window opened: SelectSidesConfirmationPopup", level);
                Assert.Contains("scene loaded: Soccer", level);
                List<string> hud = Texts(level, "HUDWindow");
                // The first HUD text is skipped. Each team then shows its score before its
                // members, so this 2 against 2 means each side got one bot next to its player.
                Assert.Equal(new[] { "0", "P1", "CPU", "0", "P2", "CPU" }, hud.Skip(1).Take(6));

                string results = run.Do("wait 70", "look");
                Assert.Contains("window opened: ResultWindow_Teams", results);
                List<string> table = Texts(results, "ResultWindow_Teams");
                Assert.Equal("SPORTSBALL", table[0]);
                AssertTeamWinner(table);
                int red = table.IndexOf("Red Team");
                int blueGoals = int.Parse(table[table.IndexOf("Blue Team") + 1]);
                int redGoals = int.Parse(table[red + 1]);
                // A draw shows no WIN and any other result shows exactly one. The WIN falls in the
                // blue block, before the Red Team heading, only when blue scored more (for example
                // 2 to 1).
                Assert.Equal(blueGoals == redGoals ? 0 : 1, table.Count(t => t == "WIN"));
                if (blueGoals != redGoals)
                    Assert.Equal(blueGoals > redGoals, table.IndexOf("WIN") < red);
                // Everything before the Red Team heading is blue, so this checks that the sides
                // picked with the stick are kept to the end.
                Assert.Contains("P1", table.Take(red));
                Assert.Contains("P2", table.Skip(red));

                // A win's achievement and reward popups come first
                string stats = "";
                // Capped at six rounds of presses, so a missing stats window fails the assertion
                // below instead of looping on.
                for (int i = 0; i < 6 && !stats.Contains("window opened: EndGameStatsWindow"); i++)
                    stats += run.Do(Press(0, "Action", 2));
                Assert.Contains("window opened: EndGameStatsWindow", stats);
                Assert.DoesNotContain("[Exception]", run.Transcript);
            }
        }

        [Fact]
        public void AGoallessMatchIsADrawWithNoWinningTeam()
        {
            using (HostRun run = new HostRun())
            {
                // Two steps down leave no CPU, so the HUD shows just two scores, each followed by
                // one player.
                string level = run.Do(ToTeamSelection(2).Concat(Axis(0, "AxisX", -1)).Concat(Axis(1, "AxisX", 1)).Concat(Press(0, "Action", 2))
                    .Concat(new[] { "click SelectSidesConfirmationPopup OnClickYes", "wait 12", "look" }).ToArray());
                Assert.Equal(new[] { "0", "P1", "0", "P2" }, Texts(level, "HUDWindow").Skip(1).Take(4));

                string results = run.Do("wait 70", "look");
                List<string> table = Texts(results, "ResultWindow_Teams");
                // No input is sent during the match, so both totals must read 0 and no WIN may
                // show.
                Assert.Equal("0", table[table.IndexOf("Blue Team") + 1]);
                Assert.Equal("0", table[table.IndexOf("Red Team") + 1]);
                Assert.DoesNotContain("WIN", table);
                Assert.DoesNotContain("[Exception]", run.Transcript);
            }
        }

        [Fact]
        public void SidesAreSharedOutEvenlyAroundThePlayersChoices()
        {
            PlayerManager.ResetAllPlayers();
            PlayerManager.AddPlayerReady(0, 0, default, TeamID.Blue);
            PlayerManager.AddPlayerReady(1, 1);
            for (int i = 2; i < 6; i++)
                PlayerManager.MenuCPUInfos.Add(new MenuPlayerInfo(i, -1, default, false, TeamID.NONE));

            // Six participants with one fixed choice: P1 stays blue and the other five are spread
            // so that each side has three.
            TeamLevelManager.AutoAssignTeam();
            Assert.Equal(TeamID.Blue, PlayerManager.MenuPlayerInfos[0].m_TeamID);
            Assert.Equal(3, TeamLevelManager.GetTeamPlayersCount(TeamID.Blue));
            Assert.Equal(3, TeamLevelManager.GetTeamPlayersCount(TeamID.Red));

            // Two players on the same side: the bots all go to the other one
            PlayerManager.ResetCurrentMenuInfos();
            // Dropping two bots leaves four participants. With both players on red, evening out to
            // 2 against 2 needs both bots on blue.
            PlayerManager.MenuCPUInfos.RemoveRange(2, 2);
            PlayerManager.MenuPlayerInfos[0].m_TeamID = TeamID.Red;
            PlayerManager.MenuPlayerInfos[1].m_TeamID = TeamID.Red;
            TeamLevelManager.AutoAssignTeam();
            Assert.All(PlayerManager.MenuCPUInfos, info => Assert.Equal(TeamID.Blue, info.m_TeamID));
            PlayerManager.ResetAllPlayers();
        }

        [Fact]
        public void TheTeamWithMoreGoalsWinsAndEqualScoresAreADraw()
        {
            GameObject go = new GameObject("Score");
            try
            {
                TeamScoreManager score = go.AddComponent<TeamScoreManager>();
                // A new manager has both scores at zero, which counts as a draw.
                Assert.True(score.IsDraw());

                score.AddTeamScore(TeamID.Red, 2);
                score.AddTeamScore(TeamID.Blue, 1);
                Assert.Equal(1, score.GetTeamScore(TeamID.Blue));
                Assert.Equal(2, score.GetTeamScore(TeamID.Red));
                Assert.False(score.IsDraw());
                Assert.Equal(TeamID.Red, score.WinningTeam);

                // AddTeamScore adds to a total rather than setting it, so blue goes from 1 to 2
                // and the 2 to 2 tie is a draw again.
                score.AddTeamScore(TeamID.Blue, 1);
                Assert.True(score.IsDraw());
            }
            finally
            {
                // In finally, so the object goes even when an assertion throws. DestroyImmediate
                // acts at once, not at the end of a frame.
                Object.DestroyImmediate(go);
            }
        }
    }
}
