/*
 * Drives the game through a HostRun, which takes command lines and returns the text that batch
 * produced, from the first boot to the end of the program. The boot output must reach the title
 * screen without the main menu. One Action press and release then opens the main menu with its
 * three entries. Going back with Cancel and clicking Quit on the popup must end the program.
 */
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class BootTests
    {
        [Fact]
        public void BootReachesTheMainMenuAfterAButtonOnTheTitleScreenAndTheQuitPopupEndsTheProgram()
        {
            using (HostRun run = new HostRun())
            {
                string boot = run.Do("wait 10");
                Assert.Contains("scene loaded: Preloader", boot);
                Assert.Contains("window opened: BootScreenJALVIBEX", boot);
                Assert.Contains("window opened: TitleScreen", boot);
                // Shows that the main menu waits for a button and does not open on a timer during
                // boot.
                Assert.DoesNotContain("MainMenuWindow", boot);

                // The closing "look" lists the open windows and their texts, which the "window
                // MainMenuWindow" and "text:" checks below read.
                string menu = run.Do("press 0 Action", "release 0 Action", "wait 3", "look");
                Assert.Contains("window opened: MainMenuWindow", menu);
                Assert.Contains("window closed: TitleScreen", menu);
                Assert.Contains("window MainMenuWindow", menu);
                Assert.Contains("text: LOCAL GAME", menu);
                Assert.Contains("text: ONLINE GAME", menu);
                Assert.Contains("text: EXTRAS", menu);

                // Back to the title screen, where Cancel asks to quit: Yes ends the program
                string quit = run.Do(Steps(Press(0, "Cancel", 3), Press(0, "Cancel", 2), Press(0, "Action", 0), new[] { "click QuitPopup Quit", "wait 1" }));
                Assert.Contains("window opened: QuitPopup", quit);
                // The end of the program is read from the run itself, not from the text this batch
                // returned.
                Assert.True(run.HasQuit);
                // Transcript holds the output of every step of the run, so an exception logged
                // during boot or in the menus also fails the test here.
                Assert.DoesNotContain("[Exception]", run.Transcript);
            }
        }
    }
}
