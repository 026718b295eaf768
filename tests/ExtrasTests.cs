/*
 * Drives whole runs of the game through HostRun with scripted input lines and checks the printed
 * transcript. It covers the Extras menu's How to play and Credits pages, which open and close with
 * Cancel, and the title screen's demo, which starts after idling and ends either back on the title
 * or, on a button press, at the main menu. Each test opens its own run in a using block, so the
 * run is disposed even when an assertion fails. Do returns only what was printed since its
 * previous call, so each assertion reads the output of its own step.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class ExtrasTests
    {
        // Title screen to the main menu's Extras page; the Action press is the one that picks a button.
        private static readonly string[] EXTRAS = Steps(TO_MAIN_MENU, new[]
        {
            "press 0 Action", "release 0 Action", "click MainMenuWindow Extras", "wait 1",
            "press 0 Action", "release 0 Action",
        });

        /// <summary>
        /// Reads one credits asset's backer names, in file order, from the JSON in the build's
        /// Resources/Credits folder. A missing file or a missing m_BackerNames property throws,
        /// which fails the test.
        /// </summary>
        private static string[] BackerNames(string i_Asset)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Credits", i_Asset + ".json");
            // The using block disposes the parsed document, but the names are copied out by
            // ToArray before that happens.
            using (JsonDocument data = JsonDocument.Parse(File.ReadAllText(path)))
                return data.RootElement.GetProperty("m_BackerNames").EnumerateArray().Select(n => n.GetString()).ToArray();
        }

        [Fact]
        public void EachExtraOpensFromTheMenuAndCancelReturnsToIt()
        {
            using (HostRun run = new HostRun())
            {
                run.Do(EXTRAS);
                // The Extras page is already showing, so this click opens How to play, and the
                // look adds the page's text lines to the output that is checked below.
                string page = run.Do("click MainMenuWindow HowToPlay", "wait 3", "look");
                Assert.Contains("window opened: HowToPlayWindow", page);
                Assert.Contains("text: Show position / Taunt", page);
                Assert.Contains("text: Join / Drop out", page);

                // Cancel must close the page and bring the main menu back; the wait gives both
                // changes time to show in the output before it is read.
                string back = run.Do("press 0 Cancel", "release 0 Cancel", "wait 3");
                Assert.Contains("window closed: HowToPlayWindow", back);
                Assert.Contains("window opened: MainMenuWindow", back);

                // This Action press comes before the click, just as one does before each button
                // pick in the Extras steps.
                string credits = run.Do("press 0 Action", "release 0 Action", "click MainMenuWindow Credits", "wait 3", "look");
                Assert.Contains("window opened: CreditsWindow", credits);

                // Each group's title, then its own backers, in the order the window builds them.
                string[] expected = new[] { "Athletes" }.Concat(BackerNames("Athletes"))
                    .Concat(new[] { "Cheerleaders" }).Concat(BackerNames("Cheerleaders"))
                    .Concat(new[] { "Supporters" }).Concat(BackerNames("Supporters"))
                    .Concat(new[] { "Our backers" }).Concat(BackerNames("Backers")).ToArray();
                // Only the first expected.Length texts are compared, so anything the window shows
                // after the last backer list does not matter. For example, with two names in each
                // asset, the first 4 + 8 = 12 texts must match in order.
                Assert.Equal(expected, Texts(credits, "CreditsWindow").Take(expected.Length).ToArray());

                // Two right flicks of the stick, each returned to centre, move the tab selection,
                // and the selection must land on Tab_Backers.
                string tabs = run.Do("axis 0 AxisX 1", "axis 0 AxisX 0", "axis 0 AxisX 1", "axis 0 AxisX 0", "wait 1", "look");
                Assert.Contains("selected: Tab_Backers", tabs);

                back = run.Do("press 0 Cancel", "release 0 Cancel", "wait 3");
                Assert.Contains("window closed: CreditsWindow", back);
                Assert.Contains("window opened: MainMenuWindow", back);
                // Transcript is the whole run's output, so an exception logged at any earlier step
                // fails the test too.
                Assert.DoesNotContain("[Exception]", run.Transcript);
            }
        }

        [Fact]
        public void IdleOnTheTitleScreenPlaysADemoThatReturnsToTheTitleAtItsEnd()
        {
            using (HostRun run = new HostRun())
            {
                // Eight seconds of idle time from boot reach the title screen.
                string title = run.Do("wait 8");
                Assert.Contains("window opened: TitleScreen", title);

                // Ten more seconds without input start the demo: the title closes and the attract
                // window opens with its prompt.
                string demo = run.Do("wait 10", "look");
                Assert.Contains("window closed: TitleScreen", demo);
                Assert.Contains("window opened: AttractModeWindow", demo);
                Assert.Contains("text: Press any button to play", demo);
                // The pattern accepts any of the six scenes, so the test does not depend on which
                // one the demo loads.
                Assert.Matches("scene loaded: (Dodgeball|Soccer|Hockey|SnowballFight|Collector|Island01)", demo);

                // Fifty seconds cover the rest of the demo. With no input it returns to the title,
                // which is why MainMenuWindow must not appear anywhere in this output.
                string end = run.Do("wait 50");
                Assert.Contains("scene loaded: MainMenu", end);
                Assert.Contains("window closed: AttractModeWindow", end);
                Assert.Contains("window opened: TitleScreen", end);
                Assert.DoesNotContain("MainMenuWindow", end);
                Assert.DoesNotContain("[Exception]", run.Transcript);
            }
        }

        [Fact]
        public void StickMovesKeepTheTitleScreenAndLeaveTheDemoPlayingButAButtonEndsIt()
        {
            using (HostRun run = new HostRun())
            {
                run.Do("wait 8");
                // The stick counts as input on the title screen: no demo while it moves.
                string held = run.Do("axis 0 AxisX 1", "axis 0 AxisX 0", "wait 4", "axis 0 AxisY 1", "axis 0 AxisY 0", "wait 4",
                    "axis 0 AxisX -1", "axis 0 AxisX 0", "wait 4");
                // By this point about twenty seconds have passed since boot, more than the
                // eighteen after which the idle test saw the demo start, yet neither the demo nor
                // a title close shows up.
                Assert.DoesNotContain("AttractModeWindow", held);
                Assert.DoesNotContain("window closed: TitleScreen", held);

                // Twelve seconds with no input after the last move are enough for the demo to
                // start.
                string demo = run.Do("wait 12");
                Assert.Contains("window opened: AttractModeWindow", demo);

                // In the demo the stick does not count; a button ends it, straight to the main menu.
                string moved = run.Do("axis 0 AxisX 1", "wait 1", "axis 0 AxisX 0", "wait 1");
                // A stick push held for a second must leave the demo running.
                Assert.DoesNotContain("window closed: AttractModeWindow", moved);

                // Cancel counts as a button: the demo goes straight to the main menu scene and
                // window, and the title screen does not open on the way.
                string ended = run.Do("press 0 Cancel", "release 0 Cancel", "wait 6");
                Assert.Contains("window closed: AttractModeWindow", ended);
                Assert.Contains("scene loaded: MainMenu", ended);
                Assert.Contains("window opened: MainMenuWindow", ended);
                Assert.DoesNotContain("window opened: TitleScreen", ended);
                Assert.DoesNotContain("[Exception]", run.Transcript);
            }
        }
    }
}
