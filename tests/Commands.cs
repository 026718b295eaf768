using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    // What a player does through the host, as command lines, and what the tests read back from a look.
    public static class Commands
    {
        // Steps right from the first mode of the game selection (Perfect Storm) to each mode.
        public const int PERFECT_STORM = 0;
        public const int SOCCER = 1;
        public const int DODGEBALL = 2;
        public const int SNOWBALL = 3;
        public const int COLLECTOR = 4;
        public const int HOCKEY = 5;

        // From the start to the main menu: the title screen, then a button.
        public static readonly string[] TO_MAIN_MENU = { "wait 10", "press 0 Action", "release 0 Action", "wait 3" };

        // From the start to the quick game's character selection, controller 0 at the menu.
        public static readonly string[] TO_CHARACTER_SELECTION = ToLocalGame("QuickGame");

        // Controllers 0 and 1 join and ready up, Dodgeball for 1:00 with two CPU, sides drawn (one human on each), up to the level.
        public static readonly string[] TO_MATCH = ToMatch(2, DODGEBALL, true);

        /// <summary>
        /// Joins the parts in order. The fields above are set in text order, each from those above
        /// it; one moved below a user is still null when read, and the joining throws.
        /// </summary>
        public static string[] Steps(params IEnumerable<string>[] i_Parts)
        {
            return i_Parts.SelectMany(p => p).ToArray();
        }

        public static string[] Press(int i_Controller, string i_Action, float i_Wait)
        {
            // Invariant culture keeps 0.5f as "wait 0.5", never "wait 0,5". A zero wait still
            // gives "wait 0".
            return new[] { "press " + i_Controller + " " + i_Action, "release " + i_Controller + " " + i_Action, "wait " + i_Wait.ToString(CultureInfo.InvariantCulture) };
        }

        // The stick pushed i_Times to i_Value and let go.
        public static string[] Axis(int i_Controller, string i_Axis, int i_Value, int i_Times = 1)
        {
            List<string> lines = new List<string>();
            // Each push goes back to 0 before the next, so i_Times pushes are i_Times steps; zero
            // times gives no lines, as PickGame's default difficulty does.
            for (int i = 0; i < i_Times; i++)
            {
                lines.Add("axis " + i_Controller + " " + i_Axis + " " + i_Value);
                lines.Add("axis " + i_Controller + " " + i_Axis + " 0");
                lines.Add("wait 0.3");
            }
            return lines.ToArray();
        }

        // From the start to the local game i_Game (QuickGame, Tournament) of the main menu.
        public static string[] ToLocalGame(string i_Game)
        {
            // Action goes just before the first click, the press that picks the clicked button.
            return Steps(TO_MAIN_MENU, Press(0, "Action", 0), new[] { "click MainMenuWindow PlayLocal", "wait 1", "click MainMenuWindow " + i_Game, "wait 3" });
        }

        // At the character selection, controller 0 alone (or controller 1 joining it) picks, readies up and confirms.
        public static string[] Ready(int i_Controllers)
        {
            // Any count but 1 takes the two-controller steps.
            IEnumerable<string> ready = i_Controllers == 1
                ? Press(0, "Action", 0.5f).Concat(Press(0, "Action", 2))
                : Press(1, "Action", 0.5f).Concat(Press(0, "Action", 0.5f)).Concat(Press(0, "Action", 0)).Concat(Press(1, "Action", 0.5f)).Concat(Press(1, "Action", 2));
            return Steps(ready, new[] { "click SelectSidesConfirmationPopup OnClickYes", "wait 3" });
        }

        // At the game selection: the mode, a one minute time limit, i_FewerParticipants steps down from the participants offered,
        // the CPU difficulty stepped from medium; it ends on the start.
        public static string[] PickGame(int i_ModeSteps, int i_FewerParticipants = 1, int i_DifficultySteps = 0)
        {
            // Negative difficulty steps push left, positive right: -2 gives two left pushes, 0
            // none. PickGame(DODGEBALL) starts with two right pushes.
            return Steps(Axis(0, "AxisX", 1, i_ModeSteps), Press(0, "Action", 1),
                Axis(0, "AxisX", -1, 2), Axis(0, "AxisY", -1), Axis(0, "AxisX", -1, i_FewerParticipants),
                Axis(0, "AxisY", -1), Axis(0, "AxisX", Math.Sign(i_DifficultySteps), Math.Abs(i_DifficultySteps)), Axis(0, "AxisY", -1, 3));
        }

        // From the start to a started match of the quick game: one or two controllers, the mode picked as above (four participants);
        // the team modes draw the sides.
        public static string[] ToMatch(int i_Controllers, int i_ModeSteps, bool i_IsTeamMode, int i_DifficultySteps = 0)
        {
            // The second Action press draws the sides; modes without teams skip it.
            return Steps(TO_CHARACTER_SELECTION, Ready(i_Controllers), PickGame(i_ModeSteps, 1, i_DifficultySteps),
                Press(0, "Action", 2), i_IsTeamMode ? Press(0, "Action", 2) : new string[0],
                new[] { "click SelectSidesConfirmationPopup OnClickYes", "wait 12" });
        }

        // The same match in points, the mode's points unlocked: its first limit, six participants.
        public static string[] ToPointsMatch(int i_ModeSteps)
        {
            // Only controller 0 joins here (Ready(1)).
            return Steps(TO_CHARACTER_SELECTION, Ready(1), Axis(0, "AxisX", 1, i_ModeSteps), Press(0, "Action", 1), Axis(0, "AxisX", -1), Axis(0, "AxisY", -1, 2),
                Axis(0, "AxisY", -1, 4), Press(0, "Action", 2), new[] { "click SelectSidesConfirmationPopup OnClickYes", "wait 12" });
        }

        // The texts a look shows for that window.
        public static List<string> Texts(string i_Look, string i_Window)
        {
            // Example: "window CreditsWindow (inactive)" then "  text: Athletes" gives
            // ["Athletes"]. Any other "window " line ends the section; "\r" is trimmed so CRLF
            // output reads the same.
            List<string> texts = new List<string>();
            bool inWindow = false;
            foreach (string line in i_Look.Split('\n').Select(l => l.TrimEnd('\r')))
            {
                if (line.StartsWith("window "))
                    inWindow = line == "window " + i_Window || line == "window " + i_Window + " (inactive)";
                else if (inWindow && line.StartsWith("  text: "))
                    texts.Add(line.Substring("  text: ".Length));
            }
            return texts;
        }

        // The results of a team game: points were scored, and the team with more is named the winner (none on a draw).
        public static void AssertTeamWinner(List<string> i_Results)
        {
            // Read as each team's name, its score next, and "WIN" right after the score of the
            // winner. Example: Blue Team, 3, WIN, Red Team, 1 gives Blue.
            int blue = i_Results.IndexOf("Blue Team");
            int red = i_Results.IndexOf("Red Team");
            int blueScore = int.Parse(i_Results[blue + 1]);
            int redScore = int.Parse(i_Results[red + 1]);
            string winner = i_Results[blue + 2] == "WIN" ? "Blue" : i_Results[red + 2] == "WIN" ? "Red" : "NONE";
            Assert.True(blueScore + redScore > 0, "no team scored");
            Assert.Equal(blueScore > redScore ? "Blue" : redScore > blueScore ? "Red" : "NONE", winner);
        }

        public static bool IsNumber(string i_Text)
        {
            return int.TryParse(i_Text, out _);
        }

        // The numbers among the texts, gains ("+3") left out.
        public static List<int> Numbers(IEnumerable<string> i_Texts)
        {
            // int.TryParse takes a leading sign, so "+3" would count as 3 without the "+" check;
            // "-2" still counts.
            return i_Texts.Where(t => !t.StartsWith("+") && IsNumber(t)).Select(int.Parse).ToList();
        }

        // A new, empty save folder.
        public static string NewSave()
        {
            // A fresh folder on each call, so no two runs share a save; it is not removed here.
            string path = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
