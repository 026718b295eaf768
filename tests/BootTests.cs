using Xunit;

namespace Game.Tests
{
    public class BootTests
    {
        [Fact]
        public void BootReachesTheMainMenuAfterAButtonOnTheTitleScreen()
        {
            using (HostRun run = new HostRun())
            {
                string boot = run.Do("wait 10");
                Assert.Contains("scene loaded: Preloader", boot);
                Assert.Contains("window opened: BootScreenJALVIBEX", boot);
                Assert.Contains("window opened: TitleScreen", boot);
                Assert.DoesNotContain("MainMenuWindow", boot);

                string menu = run.Do("press 0 Action", "release 0 Action", "wait 3", "look");
                Assert.Contains("window opened: MainMenuWindow", menu);
                Assert.Contains("window closed: TitleScreen", menu);
                Assert.Contains("window MainMenuWindow", menu);
                Assert.Contains("text: LOCAL GAME", menu);
                Assert.Contains("text: ONLINE GAME", menu);
                Assert.Contains("text: EXTRAS", menu);
                Assert.DoesNotContain("[Exception]", run.Transcript);
            }
        }
    }
}
