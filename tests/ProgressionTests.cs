/*
 * Drives the game through HostRun command scripts and checks the JSON it saves in a fresh save
 * folder, to test the shop, achievements, unlocked content and per-player stats. Most tests seed
 * Achievements.json, Shop.json or Unlockables.json with SeedCoins and Achievement before a run
 * starts. They script menu navigation with the shared step arrays, assert on the text of each
 * step's returned transcript, and read the files back with Read once the run is disposed. Two runs
 * on one folder check that progress survives a restart. The stats test instead builds a
 * StatsManager directly and sets its private configuration through SetField.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    // Shop, customization, achievements, unlockables and stats, kept across runs in the save folder.
    public class ProgressionTests
    {
        /// <summary>
        /// Player 0's Action press, used to confirm menus, popups and purchases. It must stay above
        /// TO_MENU, because static field initializers run in textual order and TO_MENU would
        /// otherwise read it as null.
        /// </summary>
        private static readonly string[] ACCEPT = Press(0, "Action", 1);
        // At the main menu, a button pressed there first.
        private static readonly string[] TO_MENU = Steps(TO_MAIN_MENU, ACCEPT);
        /// <summary>
        /// Opens the shop from the main menu; callers run TO_MENU first.
        /// </summary>
        private static readonly string[] TO_SHOP = ToProgression("Shop");

        // At the main menu: Extras, Progression, then that page's button.
        private static string[] ToProgression(string i_Button)
        {
            // Each click is followed by a wait so the next window exists before it is clicked; the
            // final three seconds let the page open before a caller's "look".
            return new[] { "click MainMenuWindow Extras", "wait 1", "click MainMenuWindow AchievementsSubMenu", "wait 1", "click MainMenuWindow " + i_Button, "wait 3" };
        }

        // One human on each side: any game but a draw is won by one of them; after a draw, a rematch.
        private static string WinAQuickGame(HostRun i_Run)
        {
            // Seventy seconds covers a whole quick game from the start of the match; "look" adds
            // the screen to the returned transcript.
            string match = i_Run.Do(Steps(TO_MATCH, new[] { "wait 70", "look" }));
            // Plays at most four games, the first and up to three rematches, and stops as soon as
            // the transcript reports the win achievement. If all four are draws, the last
            // transcript is returned without it and the callers' asserts fail.
            for (int i = 0; i < 3 && !match.Contains("Achievement Unlocked: General_WinQuickGame"); i++)
            {
                // A game that did not bring the win achievement must still have reached the team
                // results; otherwise the test stops here instead of clicking through screens that
                // are not open.
                Assert.Contains("window opened: ResultWindow_Teams", match);
                // Two confirmations lead to the continue popup, and the 82-second wait covers the
                // rematch's load as well as its game.
                match = i_Run.Do(Steps(ACCEPT, new[] { "wait 4" }, ACCEPT, new[] { "wait 2", "click ContinuePopup Rematch", "wait 82", "look" }));
            }
            return match;
        }

        /// <summary>
        /// Replaces Achievements.json in the save folder with a coin count and the given
        /// achievement entries; with none, the list is written empty.
        /// </summary>
        private static void SeedCoins(string i_Save, int i_Coins, params JsonObject[] i_Achievements)
        {
            JsonObject save = new JsonObject { ["m_Coins"] = i_Coins, ["m_AchievementSaveInfos"] = new JsonArray(i_Achievements) };
            File.WriteAllText(Path.Combine(i_Save, "Achievements.json"), save.ToJsonString());
        }

        /// <summary>
        /// One achievement entry in the saved shape; the id must be a name the game knows, and
        /// i_Current is its progress, 0 unless given.
        /// </summary>
        private static JsonObject Achievement(string i_ID, bool i_IsUnlocked, float i_Current = 0)
        {
            return new JsonObject { ["m_IsUnlocked"] = i_IsUnlocked, ["m_ID"] = i_ID, ["m_Current"] = i_Current };
        }

        /// <summary>
        /// Parses &lt;key&gt;.json from the save folder; a missing file makes File.ReadAllText
        /// throw, which fails the test.
        /// </summary>
        private static JsonNode Read(string i_Save, string i_Key)
        {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(i_Save, i_Key + ".json")));
        }

        private static int Coins(string i_Save)
        {
            // The saved coin balance, not what the shop displays.
            return (int)Read(i_Save, "Achievements")["m_Coins"];
        }

        private static List<int> BoughtAccessories(string i_Save)
        {
            // Accessory ids in the order the file lists them, which matters where Assert.Equal
            // compares whole lists.
            return Read(i_Save, "Shop")["m_BoughtAccessories"].AsArray().Select(n => (int)n).ToList();
        }

        [Fact]
        public void AnAccessoryBoughtWithTheSavedCoinsIsKeptAcrossRunsAndWornInCharacterSelection()
        {
            string save = NewSave();
            // 500 coins and no achievements; the shop shows the balance padded to four digits as
            // 0500.
            SeedCoins(save, 500);

            using (HostRun run = new HostRun(save))
            {
                run.Do(TO_MENU);
                string shop = run.Do(Steps(TO_SHOP, new[] { "look" }));
                Assert.Contains("window opened: AchievementsRewardsShopWindow", shop);
                Assert.Contains("text: 0500", shop);
                // Two of the eleven items are owned before anything is bought.
                Assert.Contains("text: 2/11", shop);

                // Accessories, then the Winter hat next to the free Backer cap
                string bought = run.Do(Steps(Axis(0, "AxisY", -1), Axis(0, "AxisX", 1), ACCEPT, new[] { "look" }));
                // 500 − 300 for the hat leaves 200, and the owned count goes from 2/11 to 3/11.
                Assert.Contains("text: 0200", bought);
                Assert.Contains("text: 3/11", bought);
                Assert.DoesNotContain("[Exception]", run.Transcript);
            }

            // Read once the first run is disposed, so these check what it left on disk: 200 coins,
            // and accessory 10 among those bought.
            Assert.Equal(200, Coins(save));
            Assert.Contains(10, BoughtAccessories(save));

            // A second run on the same folder starts from the saved files, so the shop must still
            // show 200 coins and 3/11.
            using (HostRun run = new HostRun(save))
            {
                run.Do(TO_MENU);
                string shop = run.Do(Steps(TO_SHOP, new[] { "look" }));
                Assert.Contains("text: 0200", shop);
                Assert.Contains("text: 3/11", shop);

                // In character selection the set is there after no accessory, the colour and the free set
                run.Do("press 0 Cancel", "release 0 Cancel", "wait 3", "press 0 Cancel", "release 0 Cancel", "wait 1", "press 0 Action", "release 0 Action", "wait 1", "click MainMenuWindow PlayLocal", "wait 1", "click MainMenuWindow QuickGame", "wait 3");
                string worn = run.Do(Steps(ACCEPT, Axis(0, "AxisX", 1, 3), new[] { "look" }));
                Assert.Contains("text: Winter set", worn);
                Assert.DoesNotContain("[Exception]", run.Transcript);
            }
        }

        [Fact]
        public void TheShopRefusesWhatCostsMoreThanTheCoinsOrIsAlreadyOwned()
        {
            string save = NewSave();
            // Same 500-coin start as above, with no Shop.json written.
            SeedCoins(save, 500);

            using (HostRun run = new HostRun(save))
            {
                run.Do(TO_MENU);
                run.Do(TO_SHOP);

                // The gem colour costs 600
                string colour = run.Do(Steps(Axis(0, "AxisX", 1), ACCEPT, new[] { "look" }));
                Assert.Contains("Too expensive: 1", colour);
                Assert.Contains("text: 0500", colour);

                // The Backer cap is free and owned from the start
                string owned = run.Do(Steps(Axis(0, "AxisY", -1), ACCEPT));
                Assert.Contains("already been bought: 0", owned);

                // 300 then 250 with 500: the second is refused
                run.Do(Steps(Axis(0, "AxisX", 1), ACCEPT));
                // Right again to the scarf at 250: 250 > 200, so it is refused and 0200 stays.
                string second = run.Do(Steps(Axis(0, "AxisX", 1), ACCEPT, new[] { "look" }));
                Assert.Contains("Too expensive: WinterScarf", second);
                Assert.Contains("text: 0200", second);
            }

            Assert.Equal(200, Coins(save));
            // On disk: accessories 0 then 10, the free cap followed by the hat, and only colour 0.
            Assert.Equal(new List<int> { 0, 10 }, BoughtAccessories(save));
            Assert.Equal(new List<int> { 0 }, Read(save, "Shop")["m_BoughtColors"].AsArray().Select(n => (int)n).ToList());
        }

        [Fact]
        public void TheAchievementsWindowListsEachCategoryWithTheSavedProgress()
        {
            string save = NewSave();
            // One unlocked General achievement, one General achievement at 12 of 30 and one
            // PERFECT STORM achievement at 40 of 500, with 250 coins.
            SeedCoins(save, 250, Achievement("General_WinQuickGame", true), Achievement("General_Play30Games", false, 12), Achievement("PS_500KOs", false, 40));

            using (HostRun run = new HostRun(save))
            {
                run.Do(TO_MENU);
                string general = run.Do(Steps(ToProgression("Achievements"), new[] { "look" }));
                Assert.Contains("window opened: AchievementsWindow", general);
                Assert.Contains("text: General achievements", general);
                Assert.Contains("text: Quick winner", general);
                // Progress shows as m_Current over the target: 12/30 from the seeded 12.
                Assert.Contains("text: 12/30", general);
                // The single unlocked entry is the numerator of both counts, 1/14 and 1/50.
                Assert.Contains("text: 1/14", general);
                Assert.Contains("text: 1/50", general);
                Assert.Contains("text: 0250", general);

                // One step right moves to the next category, PERFECT STORM, where the seeded 40
                // shows as 40/500.
                string storm = run.Do(Steps(Axis(0, "AxisX", 1), new[] { "look" }));
                Assert.Contains("text: PERFECT STORM", storm);
                Assert.Contains("text: Get 500 KOs in PERFECT STORM.", storm);
                Assert.Contains("text: 40/500", storm);
                Assert.DoesNotContain("[Exception]", run.Transcript);
            }
        }

        [Fact]
        public void TheUnlockedContentWindowShowsTheSavedUnlocksPlaytimeAndGames()
        {
            string save = NewSave();
            // One of seven per-mode rule flags set, 3720 seconds played, three games and one
            // recorded unlock.
            JsonObject unlockables = new JsonObject
            {
                ["m_UnlockedGameRulesPerMode"] = new JsonArray(0, 0, 1, 0, 0, 0, 0),
                ["m_TotalPlaytime"] = 3720f,
                ["m_TotalGamesPlayed"] = 3,
                ["m_UnlockOrder"] = new JsonArray(2),
            };
            File.WriteAllText(Path.Combine(save, "Unlockables.json"), unlockables.ToJsonString());

            using (HostRun run = new HostRun(save))
            {
                run.Do(TO_MENU);
                string content = run.Do(Steps(ToProgression("Content"), new[] { "look" }));
                Assert.Contains("window opened: AchievementsUnlockedContentWindow", content);
                Assert.Contains("text: Points limit unlocked for DODGEBALL!", content);
                // 3720 seconds is 62 minutes, shown as 1:02.
                Assert.Contains("text: 1:02", content);
                Assert.Contains("text: 3", content);
                // One of the seven per-mode flags is set, giving 1/7.
                Assert.Contains("text: 1/7", content);
                Assert.DoesNotContain("[Exception]", run.Transcript);
            }
        }

        [Fact]
        public void StatsAddUpPerPlayerAndTypeAndTheBestAtAStatFollowsItsDirection()
        {
            Engine.Reset();
            // A bare StatsManager made in the test, without a run; its private lists are set below
            // before any player is added.
            StatsManager stats = new GameObject("Stats").AddComponent<StatsManager>();
            // Only these three types are tracked, and in this order, which is also the index order
            // GetStatAt uses below.
            SetField(stats, "m_NeededStats", new List<StatsManager.StatsType> { StatsManager.StatsType.Kill, StatsManager.StatsType.Death, StatsManager.StatsType.TimeAlive });
            // Kills weigh 3 in the MVP value and time alive 0.1; deaths are inverse, so fewer is
            // better.
            SetField(stats, "m_DisplayNames", new List<StatsManager.StatsExtraData>
            {
                new StatsManager.StatsExtraData { m_Type = StatsManager.StatsType.Kill, m_MVPValue = 3f },
                new StatsManager.StatsExtraData { m_Type = StatsManager.StatsType.Death, m_Inverse = true },
                new StatsManager.StatsExtraData { m_Type = StatsManager.StatsType.TimeAlive, m_DisplayType = StatsManager.DisplayType.Time, m_MVPValue = 0.1f },
            });
            // Two Blue players, 0 and 2, and one Red, 1.
            stats.AddPlayer(0, TeamID.Blue);
            stats.AddPlayer(1, TeamID.Red);
            stats.AddPlayer(2, TeamID.Blue);

            // Totals: player 0 has 2 kills and 22.5 seconds alive, player 2 has 2 kills, and
            // player 1 has 1 death.
            stats.AddToStat(0, StatsManager.StatsType.Kill, 1);
            stats.AddToStat(0, StatsManager.StatsType.Kill, 1);
            stats.AddToStat(2, StatsManager.StatsType.Kill, 2);
            stats.AddToStat(1, StatsManager.StatsType.Death, 1);
            stats.AddToStat(0, StatsManager.StatsType.TimeAlive, 12.5f);
            stats.AddToStat(0, StatsManager.StatsType.TimeAlive, 10f);
            // Goal is not tracked: player 1 still has three stats afterwards.
            stats.AddToStat(1, StatsManager.StatsType.Goal, 1);

            StatsManager.StatsInfo first = stats.GetStatsInfosByIndex(0);
            Assert.Equal(2, (int)first.GetStatAt(0).Value);
            Assert.Equal(22.5f, (float)first.GetStatAt(2).Value);
            Assert.Equal(3, stats.GetStatsInfosByIndex(1).m_Stats.Count);
            Assert.Equal(2, stats.GetStatsInfosByTeam(TeamID.Blue).Count);

            // Most kills, fewest deaths (inverse), and a time counts from one second
            Assert.Equal(new List<int> { 0, 2 }, stats.GetPlayersBestAtStat(0));
            Assert.Equal(new List<int> { 0, 2 }, stats.GetPlayersBestAtStat(1));
            Assert.Equal(new List<int> { 0 }, stats.GetPlayersBestAtStat(2));

            first.ProcessMVPValue();
            StatsManager.StatsInfo second = stats.GetStatsInfosByIndex(1);
            second.ProcessMVPValue();
            // 2 kills × 3 + 22.5 seconds × 0.1 = 6 + 2.25 = 8.25, compared to three decimal
            // places.
            Assert.Equal(2 * 3f + 22.5f * 0.1f, first.m_MVPValue, 3);
            // Player 1's only stat is a death, an inverse stat with no MVP weight; the value is -1
            // and m_OneStatUp stays false.
            Assert.Equal(-1f, second.m_MVPValue);
            Assert.False(second.m_OneStatUp);
            Engine.Reset();
        }

        [Fact]
        public void BuyingTheLastItemUnlocksItsAchievementWhoseCoinsReachTheNextAndAllOfThemUnlockExtremeChaos()
        {
            string save = NewSave();
            // Every achievement is unlocked but two: BuyAllRewards, and Earn10kCoins at 9800
            // earned coins.
            List<JsonObject> achievements = Enum.GetNames(typeof(AchievementID))
                .Select(id => Achievement(id, id != "General_BuyAllRewards" && id != "General_Earn10kCoins", id == "General_Earn10kCoins" ? 9800 : 0)).ToList();
            SeedCoins(save, 300, achievements.ToArray());
            // Every colour and accessory is owned except the eye patch.
            JsonObject shop = new JsonObject { ["m_BoughtColors"] = new JsonArray(0, 1, 2, 3), ["m_BoughtAccessories"] = new JsonArray(0, 10, 11, 20, 21, 40) };
            File.WriteAllText(Path.Combine(save, "Shop.json"), shop.ToJsonString());

            using (HostRun run = new HostRun(save))
            {
                run.Do(TO_MENU);
                run.Do(TO_SHOP);

                // The eye patch (250), left of the Backer cap, is the last item: +250 coins bring the earned coins past 10000 (+500)
                string bought = run.Do(Steps(Axis(0, "AxisY", -1), Axis(0, "AxisX", -1), ACCEPT, new[] { "look" }));
                Assert.Contains("Achievement Unlocked: General_BuyAllRewards", bought);
                Assert.Contains("Achievement Unlocked: General_Earn10kCoins", bought);
                Assert.Contains("window opened: AchievementUnlockedPopup", bought);
                Assert.Contains("text: +250 Aeolis Coins", bought);
                Assert.Contains("window opened: RewardUnlockedPopup", bought);
                Assert.Contains("text: Extreme chaos mode", bought);
                // 300 − 250 for the patch + 250 + 500 from the two achievements = 800.
                Assert.Contains("text: 0800", bought);

                // The second achievement shows once the first is gone
                string next = run.Do("wait 5", "look");
                Assert.Contains("text: +500 Aeolis Coins", next);
                Assert.DoesNotContain("text: +250 Aeolis Coins", next);
                Assert.DoesNotContain("[Exception]", run.Transcript);
            }

            Assert.Equal(800, Coins(save));
            // Earn10kCoins counts 9800 + the 250 from BuyAllRewards = 10050; the 500 it pays
            // itself is not added to it.
            Assert.Equal(10050, (float)Read(save, "Achievements")["m_AchievementSaveInfos"].AsArray().First(a => (string)a["m_ID"] == "General_Earn10kCoins")["m_Current"]);
            // With every achievement now unlocked, Extreme chaos is saved as unlocked and is the
            // only entry in the unlock order.
            Assert.True((bool)Read(save, "Unlockables")["m_IsChaosExtremeUnlocked"]);
            Assert.Equal(new List<int> { 7 }, Read(save, "Unlockables")["m_UnlockOrder"].AsArray().Select(n => (int)n).ToList());
        }

        [Fact]
        public void AWonQuickGameUnlocksTheAchievementsWhoseConditionsItMeetsAndItsCoinsAndRewardStayAfterShoppingAndARestart()
        {
            string save = NewSave();
            // 0 coins, one game short of 30 played and 9600 coins earned, so a single won game can
            // complete all three.
            SeedCoins(save, 0, Achievement("General_Play30Games", false, 29), Achievement("General_Earn10kCoins", false, 9600));

            using (HostRun run = new HostRun(save))
            {
                string match = WinAQuickGame(run);
                Assert.Contains("window opened: ResultWindow_Teams", match);
                Assert.Contains("Achievement Unlocked: General_WinQuickGame", match);
                Assert.Contains("window opened: AchievementUnlockedPopup", match);
                Assert.Contains("window RewardUnlockedPopup", match);
                Assert.Contains("text: Points limit unlocked for DODGEBALL!", match);

                // Two confirmations close the achievement and reward popups, then the stats window
                // opens.
                string stats = run.Do(Steps(ACCEPT, ACCEPT, new[] { "wait 4", "look" }));
                Assert.Contains("window closed: RewardUnlockedPopup", stats);
                Assert.Contains("window opened: EndGameStatsWindow", stats);
                Assert.Contains("text: KOs", stats);

                // Through the stats to the continue popup, back to the main menu, and the
                // confirmation that TO_MENU would press.
                run.Do(Steps(ACCEPT, new[] { "wait 2", "click ContinuePopup ReturnToMainMenu", "wait 6" }, ACCEPT));
                string shop = run.Do(Steps(TO_SHOP, new[] { "look" }));
                // The 0 seeded coins became 1500 from the achievements the game unlocked.
                Assert.Contains("text: 1500", shop);
                string bought = run.Do(Steps(Axis(0, "AxisY", -1), Axis(0, "AxisX", 1), ACCEPT, new[] { "look" }));
                // 1500 − 300 for the hat.
                Assert.Contains("text: 1200", bought);
                Assert.DoesNotContain("[Exception]", run.Transcript);
            }

            using (HostRun run = new HostRun(save))
            {
                run.Do(TO_MENU);
                string achievements = run.Do(Steps(ToProgression("Achievements"), new[] { "look" }));
                Assert.Contains("text: Quick winner", achievements);
                // The second run reads the unlocks and the 1200 coins from disk.
                Assert.Contains("text: 4/14", achievements);
                Assert.Contains("text: 1200", achievements);
                Assert.DoesNotContain("[Exception]", run.Transcript);
            }

            Assert.Contains(10, BoughtAccessories(save));
            JsonArray infos = Read(save, "Achievements")["m_AchievementSaveInfos"].AsArray();
            // First throws when no entry has the id, so the lookups below also require the game to
            // have saved entries for achievements that were never seeded.
            Func<string, bool> unlocked = id => (bool)infos.First(a => (string)a["m_ID"] == id)["m_IsUnlocked"];
            // A won game, the 30th game, and the coins of both past 10000
            Assert.True(unlocked("General_WinQuickGame"));
            Assert.True(unlocked("General_Play30Games"));
            Assert.True(unlocked("General_Earn10kCoins"));
            // A human lost, but not alone against 7 CPU; the winners are not 8 humans; not a free-for-all against humans
            Assert.False(unlocked("General_LoseAgainstAI"));
            Assert.False(unlocked("General_WinTeamHumans"));
            Assert.False(unlocked("General_WinFreeForAllHumans"));
            // Medium CPU: a win in each mode counts only against hard ones or humans only
            Assert.Equal(0f, (float)infos.First(a => (string)a["m_ID"] == "General_WinEachMode")["m_Current"]);
            // Only the Dodgeball points rules were unlocked, so they are the only entry in the
            // order.
            Assert.Equal(new List<int> { (int)UnlockableManager.UnlockType.Points_Dodgeball }, Read(save, "Unlockables")["m_UnlockOrder"].AsArray().Select(n => (int)n).ToList());
        }

        [Fact]
        public void AWinThatAddsToAnUnlockedAchievementNeitherUnlocksNorPaysItAgain()
        {
            string save = NewSave();
            // A win in each mode but Marble Thief, unlocked all the same
            SeedCoins(save, 0, Achievement("General_WinEachMode", true, (1 << 6) - 1 - (1 << (int)GameMode.Collector)));

            using (HostRun run = new HostRun(save))
            {
                // Marble Thief against three hard CPU, everyone held still and the human ahead
                run.Do(ToMatch(1, COLLECTOR, false, 1));
                // The game's types are reached through the run by name and used by reflection.
                Type players = run.GameType("PlayerManager");
                // Invoked with a null target, so LockPlayers is static; true holds every player
                // still.
                players.GetMethod("LockPlayers").Invoke(null, new object[] { true });
                // Entry 0 of MenuPlayerInfos is the human.
                object human = ((System.Collections.IList)players.GetProperty("MenuPlayerInfos").GetValue(null))[0];
                // FlattenHierarchy lets GetProperty find a public static Instance even when it is
                // declared on a base class.
                object scores = run.GameType("ScoreManager").GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null);
                // Twenty points to the human's PlayerID put them ahead of the held CPU before the
                // game ends.
                scores.GetType().GetMethod("AddScore").Invoke(scores, new[] { human.GetType().GetProperty("PlayerID").GetValue(human), 20, false });

                string match = run.Do("wait 70");
                Assert.Contains("Achievement Unlocked: General_WinQuickGame", match);
                // The Collector win completes the mask, but the achievement was already unlocked,
                // so no second unlock is reported.
                Assert.DoesNotContain("Achievement Unlocked: General_WinEachMode", match);
                Assert.DoesNotContain("[Exception]", run.Transcript);
            }
        }

        [Fact]
        public void RewardsAreKeptInTheOrderTheyAreEarnedAndShownOneAfterTheOther()
        {
            string save = NewSave();
            // Every achievement is unlocked but WinQuickGame, so winning one game completes them
            // all.
            SeedCoins(save, 0, Enum.GetNames(typeof(AchievementID)).Select(id => Achievement(id, id != "General_WinQuickGame")).ToArray());

            using (HostRun run = new HostRun(save))
            {
                // The won game unlocks Dodgeball's points rules, then its achievement is the last one: extreme chaos
                string match = WinAQuickGame(run);
                Assert.Contains("text: Points limit unlocked for DODGEBALL!", match);
                // Only the first reward is shown at first.
                Assert.DoesNotContain("text: Extreme chaos mode", match);

                // After one confirmation the second reward popup appears.
                string next = run.Do(Steps(ACCEPT, new[] { "wait 2", "look" }));
                Assert.Contains("window RewardUnlockedPopup", next);
                Assert.Contains("text: Extreme chaos mode", next);
                Assert.Contains("text: EXTREME: ON!", next);
                Assert.DoesNotContain("[Exception]", run.Transcript);
            }

            // The saved order follows the order of earning: Dodgeball points, then extreme chaos.
            Assert.Equal(new List<int> { (int)UnlockableManager.UnlockType.Points_Dodgeball, (int)UnlockableManager.UnlockType.ExtremeChaos },
                Read(save, "Unlockables")["m_UnlockOrder"].AsArray().Select(n => (int)n).ToList());
        }

        /// <summary>
        /// Sets a non-public instance field found on the object's runtime type; a wrong name makes
        /// GetField return null and SetValue throw, which fails the test.
        /// </summary>
        private static void SetField(object i_Target, string i_Name, object i_Value)
        {
            i_Target.GetType().GetField(i_Name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(i_Target, i_Value);
        }
    }
}
