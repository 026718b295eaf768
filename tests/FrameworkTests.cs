/*
 * Tests the framework, data and gameplay classes mostly in-process: the window stack, the state
 * machine, the object pool, colour and character picking, the game mode lists and power-ups. The
 * constructor resets the engine and points its save path into a fresh temporary folder. Dispose
 * unloads the character roster, resets the engine again and deletes that folder, so no test leaves
 * state for the next. Frames advances the engine in fixed sixtieth-of-a-second steps, which is how
 * fades and timers run here. WindowsOf writes window prefabs to disk and redirects the data path
 * to them before it creates a WindowManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The rules that the framework's, the data's and the gameplay's own classes hold, in-process.
    public class FrameworkTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder under the
        /// temp path.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        public FrameworkTests()
        {
            // Reset comes first so that nothing left by an earlier test reaches this one. The data
            // path then points at the build output, where the Resources folder lives.
            Engine.Reset();
            Engine.DataPath = AppContext.BaseDirectory;
            Engine.SavePath = Path.Combine(m_Folder, "save");
            Directory.CreateDirectory(Engine.SavePath);
        }

        public void Dispose()
        {
            // The roster is static, so it is unloaded here. The data path is put back because
            // WindowsOf may have moved it into the folder that the next lines delete.
            CharacterSelector.UnloadRoster();
            Engine.Reset();
            Engine.DataPath = AppContext.BaseDirectory;
            Directory.Delete(m_Folder, true);
        }

        private static void Frames(float i_Seconds)
        {
            // Steps run while t stays below the span, so Frames(0.5f) runs about 30 steps. Float
            // rounding in t can add one more.
            for (float t = 0f; t < i_Seconds; t += 1f / 60f)
                Engine.Step(1f / 60f);
        }

        // Windows of plain BaseWindow prefabs that fade in and out in half a second.
        private WindowManager WindowsOf(params WindowID[] i_IDs)
        {
            // The data path moves to the test folder so that the window prefabs are read from the
            // files written here.
            Engine.DataPath = m_Folder;
            Directory.CreateDirectory(Path.Combine(m_Folder, "Resources", "Windows"));
            // Writes one file per ID, named after the ID, under Resources/Windows.
            foreach (WindowID id in i_IDs)
                File.WriteAllText(Path.Combine(m_Folder, "Resources", "Windows", id + ".json"),
                    "{\"name\": \"" + id + "\", \"components\": [\"UnityEngine.Animator\", {\"type\": \"BaseWindow\", \"fields\": {\"m_FadeInTime\": 0.5, \"m_FadeOutTime\": 0.5}}]}");
            return new GameObject("UI").AddComponent<WindowManager>();
        }

        private static bool[] Active(WindowManager i_Manager, params WindowID[] i_IDs)
        {
            // If GetWindow returned null for an ID this line would throw, so it should only be
            // asked about windows that are open.
            return i_IDs.Select(id => i_Manager.GetWindow(id).IsActive).ToArray();
        }

        [Fact]
        public void AWindowAddedOnTopDeactivatesThoseUnderItWhenAskedAndAFixedHighOrderStaysAboveLaterWindows()
        {
            // These five IDs only name the prefabs written for this test; their roles in the game
            // play no part.
            WindowID a = WindowID.MainMenuWindow, b = WindowID.OptionsWindow, c = WindowID.QuitPopup, top = WindowID.SavingOverlayWindow, late = WindowID.MessagePopup;
            WindowManager windows = WindowsOf(a, b, c, top, late);

            windows.AddWindow(a);
            // With false as the third argument, the window under it stays active, as the next
            // assertion shows.
            windows.AddWindow(b, -1, false);
            Assert.Equal(new[] { true, true }, Active(windows, a, b));

            // A plain add deactivates every window under it, both b and a.
            windows.AddWindow(c);
            Assert.Equal(new[] { false, false, true }, Active(windows, a, b, c));

            // A later window goes under the fixed order: the one above keeps it inactive
            windows.AddWindow(top, 500);
            // late's plain add is what deactivates c, and top, with its order of 500, keeps late
            // inactive under it.
            windows.AddWindow(late);
            Assert.Equal(new[] { false, false, true }, Active(windows, c, late, top));
        }

        [Fact]
        public void ClosingTheTopWindowRemovesItAfterItsFadeAndReactivatesTheOneUnderItUnlessAskedNotTo()
        {
            WindowID under = WindowID.MainMenuWindow, popup = WindowID.QuitPopup;
            WindowManager windows = WindowsOf(under, popup);
            windows.AddWindow(under);
            windows.AddWindow(popup);
            // Right after the add, the popup is in its 0.5 s fade in. Frames(0.6f) takes it past
            // the end of the fade, and by then the window under it is inactive.
            Assert.True(windows.OneWindowInFadeIn);
            Frames(0.6f);
            Assert.False(windows.OneWindowInFadeIn);
            Assert.False(windows.GetWindow(under).IsActive);

            // After 0.25 s, halfway through the 0.5 s fade out, the popup still exists and the
            // window under it is still inactive. After 0.6 s in all, the popup is gone and the
            // window under it is active again.
            windows.CloseWindow(popup);
            Frames(0.25f);
            Assert.NotNull(windows.GetWindow(popup));
            Assert.False(windows.GetWindow(under).IsActive);
            Frames(0.35f);
            Assert.Null(windows.GetWindow(popup));
            Assert.True(windows.GetWindow(under).IsActive);

            windows.AddWindow(popup);
            Frames(0.6f);
            // With false as the second argument, the popup closes without reactivating the window
            // under it.
            windows.CloseWindow(popup, false);
            Frames(0.6f);
            Assert.Null(windows.GetWindow(popup));
            Assert.False(windows.GetWindow(under).IsActive);
        }

        [Fact]
        public void AStateChangeExitsThenEntersWithNextStateSetIgnoresTheSameStateAndUpdatesTheCurrentOne()
        {
            List<string> calls = new List<string>();
            // This JALVIBEX.StateMachine uses int state IDs. Each callback records its call, and
            // the exit callback also records NextState, which shows that the next state is already
            // set when exit runs.
            JALVIBEX.StateMachine sm = new JALVIBEX.StateMachine();
            foreach (int id in new[] { 0, 1 })
            {
                sm.AddState(id);
                sm.OnEnter(id, () => calls.Add("enter" + id));
                sm.OnUpdate(id, () => calls.Add("update" + id));
                sm.OnExit(id, () => calls.Add("exit" + id + " next" + sm.NextState));
            }

            sm.Init(0);
            sm.UpdateSM();
            sm.ChangeState(1);
            // The expected list has a single exit0 and a single enter1, so this repeated
            // ChangeState(1) does nothing.
            sm.ChangeState(1);
            sm.UpdateSM();
            Assert.Equal(new[] { "enter0", "update0", "exit0 next1", "enter1", "update1" }, calls);
            Assert.Equal(1, sm.CurrentState);
        }

        [Fact]
        public void APoolPreloadsItsCountReusesADespawnedObjectAndGrowsWhenEmpty()
        {
            // The pool manager prefab is instantiated from Resources, and InitPool builds its
            // pools before any lookup.
            JALVIBEX.PoolManager pools = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Managers/PoolManager")).GetComponent<JALVIBEX.PoolManager>();
            pools.InitPool();
            // ContainsObject is asked in lower case and Spawn in mixed case, and both find the
            // same pool.
            Assert.True(pools.ContainsObject("ui_rank_1"));
            Transform first = pools.Spawn("UI_Rank_1");
            Transform container = first.parent;
            Assert.True(first.gameObject.activeSelf);
            // After one spawn the container holds two objects, the pool's preloaded count.
            Assert.Equal(2, container.childCount);
            pools.Despawn(first);
            Assert.False(first.gameObject.activeSelf);
            // A despawned object is deactivated, and the next Spawn hands back that same object.
            Assert.Same(first, pools.Spawn("UI_Rank_1"));

            // With first handed out again, the second spawn takes the other preloaded object. The
            // third finds none free, so the pool grows to three children.
            Transform second = pools.Spawn("UI_Rank_1");
            Transform third = pools.Spawn("UI_Rank_1");
            Assert.Equal(3, new[] { first, second, third }.Distinct().Count());
            Assert.Equal(3, container.childCount);
        }

        [Fact]
        public void ColoursLockedByOnePlayerAreSkippedAndAFreshPickTakesTheFirstCharacterNoSlotHolds()
        {
            // The roster is unloaded before it is loaded so that it starts with no locks from an
            // earlier test.
            CharacterSelector.UnloadRoster();
            CharacterSelector.LoadRoster();

            // Two players asking from the same colour get different ones; going down wraps round
            Assert.Equal(0, CharacterSelector.GetNextAvailableColor(true, true, 0, false));
            // Once the first call has taken colour 0, the same request returns 1. The third call,
            // with both flags false and starting at 1, wraps down to 7 without locking it, while 1
            // stays locked.
            Assert.Equal(1, CharacterSelector.GetNextAvailableColor(true, true, 0, false));
            Assert.Equal(7, CharacterSelector.GetNextAvailableColor(false, false, 1, false));
            Assert.True(CharacterSelector.IsLocked(1));
            Assert.False(CharacterSelector.IsLocked(7));

            // A random pick locks one of the free colours
            for (int i = 2; i < 7; i++)
                CharacterSelector.SetColorAt(i, true, false);
            // Colours 0 and 1 are already locked, so locking 2 to 6 leaves 7 as the only free one.
            // The random pick must take 7, and after that no colour is free, so the search returns
            // -1.
            Assert.Equal(7, CharacterSelector.GetRandomData().m_ColorScheme);
            Assert.Equal(-1, CharacterSelector.GetNextAvailableColor(true, false, 0, false));

            // A joining player gets the first character no slot holds; freeing a slot frees its colour too
            SpawnData first = CharacterSelector.GetDataAt(0, 3);
            Assert.Equal(0, CharacterSelector.GetNextAvailableIndex(true));
            CharacterSelector.ForcePlayerIndex(0, first);
            // Once slot 0 holds character 0, the next free index is 1, and the data offered to a
            // joining player is character 1.
            Assert.Equal(1, CharacterSelector.GetNextAvailableIndex(false));
            Assert.Same(CharacterSelector.GetCharacterDataAt(1), CharacterSelector.GetInitialAvailableData().m_CharacterData);

            // Resetting slot 0 frees character 0 and its colour 3, so a joiner now gets character
            // 0 with colour 3.
            CharacterSelector.ResetIndexAt(0, first);
            Assert.Equal(0, CharacterSelector.GetNextAvailableIndex(false));
            SpawnData joining = CharacterSelector.GetInitialAvailableData();
            Assert.Same(CharacterSelector.GetCharacterDataAt(0), joining.m_CharacterData);
            Assert.Equal(3, joining.m_ColorScheme);
        }

        [Fact]
        public void TheEnabledFreeForAllAndTeamModesAreThoseOfTheGameModeData()
        {
            // The expected lists come straight from each mode's JSON data: modes with m_IsEnabled
            // false are disabled, and enabled modes are split by m_IsTeamMode. They are built in
            // enum order.
            List<GameMode> ffa = new List<GameMode>(), team = new List<GameMode>(), disabled = new List<GameMode>();
            // COUNT is left out of the modes that are checked.
            foreach (GameMode mode in Enum.GetValues(typeof(GameMode)).Cast<GameMode>().Where(m => m != GameMode.COUNT))
            {
                JsonNode data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "GameMode", mode + ".json")));
                if (!(bool)data["m_IsEnabled"])
                    disabled.Add(mode);
                else
                    ((bool)data["m_IsTeamMode"] ? team : ffa).Add(mode);
            }
            // Both lists must be non-empty, or the comparisons below could pass on nothing.
            Assert.NotEmpty(ffa);
            Assert.NotEmpty(team);

            // Through a run: whether a mode is enabled also asks the unlocks of the player's save
            using (HostRun run = new HostRun())
            {
                run.Do("wait 1");
                // GetGameModes is reached by reflection because the run's GameModeManager comes
                // from the run's own load context. The lambda passes its three flags in the order
                // enabled, free for all, team.
                MethodInfo modes = run.GameType("GameModeManager").GetMethod("GetGameModes");
                Func<bool, bool, bool, string[]> get = (enabled, isFfa, isTeam) =>
                    ((System.Collections.IEnumerable)modes.Invoke(null, new object[] { enabled, isFfa, isTeam })).Cast<object>().Select(m => m.ToString()).ToArray();
                Assert.Equal(ffa.Select(m => m.ToString()), get(true, true, false));
                Assert.Equal(team.Select(m => m.ToString()), get(true, false, true));
                // Asked for both kinds, the run returns them in enum order, so the expected list
                // sorts the two lists after joining them.
                Assert.Equal(ffa.Concat(team).OrderBy(m => m).Select(m => m.ToString()), get(true, true, true));
                // With enabled false, the disabled modes of both kinds come back.
                Assert.Equal(disabled.Select(m => m.ToString()), get(false, true, true));
            }
        }

        [Fact]
        public void APowerUpReplacesTheOneRunningAndRevertsWhenItsTimeRunsOut()
        {
            // A Wolfman prefab is instantiated outside any match, which gives the test a
            // PowerUpHandler and a Blow to work on.
            GameObject player = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Character/Wolfman/Wolfman"));
            PowerUpHandler handler = player.GetComponent<PowerUpHandler>();
            // Not set up for a game: its blow only holds the multipliers
            Blow blow = player.GetComponent<Blow>();
            blow.enabled = false;
            PowerUpData force = Resources.Load<PowerUpData>("Powerups/ForceUp");
            PowerUpData range = Resources.Load<PowerUpData>("Powerups/RangeUp");

            // ForceUp sets the force multiplier to its own value at once.
            handler.ReceivePowerUp(force);
            Assert.Equal(force.m_Multiplier, blow.ForceMultiplier);
            Frames(force.m_Duration / 2f);
            // Halfway through ForceUp, RangeUp replaces it: force goes back to 1, and range takes
            // RangeUp's multiplier.
            handler.ReceivePowerUp(range);
            Assert.False(handler.HasPowerUp(PowerUpData.PowerUpType.ForceUp));
            Assert.Equal(1f, blow.ForceMultiplier);
            Assert.Equal(range.m_Multiplier, blow.RangeMultiplier);

            // The new one lasts its own full time
            Frames(range.m_Duration - 0.5f);
            // Half a second before its full time, RangeUp is still running. One second later it is
            // gone and range is back to 1.
            Assert.True(handler.HasPowerUp(PowerUpData.PowerUpType.RangeUp));
            Frames(1f);
            Assert.False(handler.HasPowerUp(PowerUpData.PowerUpType.RangeUp));
            Assert.Equal(1f, blow.RangeMultiplier);
        }
    }
}
