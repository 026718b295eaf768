/*
 * Plays whole matches through HostRun for each mode, then reaches into a run's own objects by
 * reflection to set up single events and check how each mode scores. The helpers play a free for
 * all or a team match to its results and read the points and end game stats from the printed
 * texts. The Game class and the Find, Member, Get, Set and Call helpers reach fields, properties
 * and methods by name, because the run's types come from its own load context and cannot be named
 * at compile time. The rule tests freeze the players first, then place a ball, orb, snowball or
 * player and check the score change after a short wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    // Each mode played to its winner by one controller and three bots, and the rules the modes rest on.
    public class ModeTests
    {
        #region Helpers
        // The results of a free for all: the players' points, best first (between the names, the human's label and place;
        // the winners of a tie are shown again after them).
        private static List<int> FreeForAllScores(string i_Look, int i_Players)
        {
            // The first text is skipped, and only the first i_Players numbers are kept, which
            // leaves out the tie winners repeated at the end.
            return Numbers(Texts(i_Look, "ResultWindow").Skip(1)).Take(i_Players).ToList();
        }

        // The end game stats of a free for all: each player's place and stats, by the stats' names.
        private static List<Dictionary<string, int>> FreeForAllStats(string i_Look)
        {
            // texts[0] is skipped. Each text such as 1st or 4th starts a player, and the pairs
            // after it, a name that is not a number followed by a number, become that player's
            // stats until a text breaks the pattern. For example, 2nd, Hits, 5, KOs, 1 gives place
            // 2, Hits 5 and KOs 1.
            List<string> texts = Texts(i_Look, "EndGameStatsWindow");
            List<Dictionary<string, int>> players = new List<Dictionary<string, int>>();
            for (int i = 1; i < texts.Count; i++)
            {
                Match place = Regex.Match(texts[i], @"^(\d+)(st|nd|rd|th)$");
                if (!place.Success)
                    continue;

                Dictionary<string, int> stats = new Dictionary<string, int> { { "place", int.Parse(place.Groups[1].Value) } };
                // The j + 1 bound stops the loop before a final name that has no value after it.
                for (int j = i + 1; j + 1 < texts.Count && !IsNumber(texts[j]) && IsNumber(texts[j + 1]); j += 2)
                    stats[texts[j]] = int.Parse(texts[j + 1]);
                players.Add(stats);
            }
            return players;
        }

        // A match of a free for all mode to its results and stats; in points (unlocked in the save), to its limit with six players.
        private static void PlayFreeForAll(int i_ModeSteps, out List<int> o_Scores, out List<Dictionary<string, int>> o_Stats, out string o_Transcript, bool i_Points = false)
        {
            // Six players when the points rules are unlocked, four otherwise, matching the match
            // that each path sets up.
            int players = i_Points ? 6 : 4;
            string save = NewSave();
            if (i_Points)
                File.WriteAllText(Path.Combine(save, "Unlockables.json"), "{\"m_UnlockedGameRulesPerMode\": [" + string.Join(", ", Enumerable.Range(0, 7).Select(m => m == i_ModeSteps ? 1 : 0)) + "]}");
            using (HostRun run = new HostRun(save))
            {
                string match = run.Do(i_Points ? ToPointsMatch(i_ModeSteps) : ToMatch(1, i_ModeSteps, false));
                Assert.Contains("window opened: HUDWindow", match);

                // After 80 s the results may not be up yet, so up to 30 more waits of 10 s each,
                // 300 s in all, are tried before the assertion fails.
                string results = run.Do("wait 80");
                for (int i = 0; i < 30 && !results.Contains("window opened: ResultWindow"); i++)
                    results += run.Do("wait 10");
                results += run.Do("look");
                Assert.Contains("window opened: ResultWindow", results);
                o_Scores = FreeForAllScores(results, players);

                // Action presses step from the results on to the end game stats, and the look
                // prints them.
                string stats = run.Do(Press(0, "Action", 1).Concat(Press(0, "Action", 5)).Concat(new[] { "look" }).ToArray());
                Assert.Contains("window opened: EndGameStatsWindow", stats);
                o_Stats = FreeForAllStats(stats);
                o_Transcript = run.Transcript;
            }

            // These checks run after the run is disposed: there must be one score and one stats
            // entry per player, and the scores must already be sorted best first.
            Assert.Equal(players, o_Scores.Count);
            Assert.Equal(o_Scores.OrderByDescending(s => s), o_Scores);
            Assert.Equal(players, o_Stats.Count);
            Assert.DoesNotContain("[Exception]", o_Transcript);
        }

        // A match of a team mode to its results, under that mode's title: the texts of the results.
        private static List<string> PlayTeams(int i_ModeSteps, string i_Title)
        {
            // A team match runs on a fresh default save, and its results must be up after a single
            // 80 s wait, with no retry loop.
            using (HostRun run = new HostRun())
            {
                string match = run.Do(ToMatch(1, i_ModeSteps, true));
                Assert.Contains("window opened: TeamSelectionWindow", match);
                Assert.Contains("window opened: HUDWindow", match);

                string results = run.Do("wait 80", "look");
                Assert.Contains("window opened: ResultWindow_Teams", results);
                List<string> texts = Texts(results, "ResultWindow_Teams");
                // The first text of the team results must be the mode title that the caller
                // passes.
                Assert.Equal(i_Title, texts[0]);
                Assert.DoesNotContain("[Exception]", run.Transcript);
                return texts;
            }
        }
        #endregion

        #region Reflection into a run
        // A run's game lives in its own load context: its objects are reached through their members' names.
        private sealed class Game
        {
            private readonly HostRun m_Run;

            public Game(HostRun i_Run)
            {
                m_Run = i_Run;
            }

            public Type Type(string i_Name)
            {
                return m_Run.GameType(i_Name);
            }

            public object Static(string i_Type, string i_Member)
            {
                // Static members are read with a null target.
                return Member(Type(i_Type), null, i_Member);
            }

            public object CallStatic(string i_Type, string i_Method, params object[] i_Args)
            {
                // This calls the first static method, public or not, with the given name and
                // argument count; overloads with the same count are not told apart.
                return Type(i_Type).GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
                    .First(m => m.Name == i_Method && m.GetParameters().Length == i_Args.Length).Invoke(null, i_Args);
            }

            public object[] All(string i_Type)
            {
                // FindObjectsOfType is taken as its parameterless generic overload and closed over
                // the run's own type, which no compile-time type argument can name.
                MethodInfo find = Type("UnityEngine.Object").GetMethods().First(m => m.Name == "FindObjectsOfType" && m.IsGenericMethod && m.GetParameters().Length == 0);
                return ((Array)find.MakeGenericMethod(Type(i_Type)).Invoke(null, null)).Cast<object>().ToArray();
            }

            public object Enum(string i_Type, string i_Value)
            {
                return System.Enum.Parse(Type(i_Type), i_Value);
            }

            public object Vector(float i_X, float i_Y, float i_Z)
            {
                // The vector is built from the run's own Vector3 type; the test's own Vector3
                // would be a different type inside the run.
                return Activator.CreateInstance(Type("UnityEngine.Vector3"), i_X, i_Y, i_Z);
            }

            public float[] Position(object i_Component)
            {
                // Reads transform.position and unpacks its x, y and z fields.
                object position = Get(Get(i_Component, "transform"), "position");
                return new[] { (float)Get(position, "x"), (float)Get(position, "y"), (float)Get(position, "z") };
            }

            public void Place(object i_Component, float i_X, float i_Y, float i_Z)
            {
                Set(Get(i_Component, "transform"), "position", Vector(i_X, i_Y, i_Z));
            }

            public void Push(object i_Component, float i_X, float i_Y, float i_Z)
            {
                // Fetches the Rigidbody through a generic GetComponent closed over the run's type,
                // then sets its velocity.
                MethodInfo get = Type("UnityEngine.Component").GetMethods().First(m => m.Name == "GetComponent" && m.IsGenericMethod && m.GetParameters().Length == 0);
                Set(get.MakeGenericMethod(Type("UnityEngine.Rigidbody")).Invoke(i_Component, null), "velocity", Vector(i_X, i_Y, i_Z));
            }

            // The players of the match, by their player ID.
            public Dictionary<int, object> Players()
            {
                // Players are keyed by PlayerID, so a player listed twice keeps only its last
                // entry.
                Dictionary<int, object> players = new Dictionary<int, object>();
                foreach (object info in (IEnumerable)Static("PlayerManager", "InGamePlayers"))
                {
                    object player = Get(info, "m_Player");
                    players[(int)Get(player, "PlayerID")] = player;
                }
                return players;
            }

            public int Score(int i_PlayerID)
            {
                object scores = Static("ScoreManager", "Instance");
                foreach (object info in (IEnumerable)Get(scores, "AllScoreInfos"))
                {
                    if ((int)Get(info, "m_PlayerID") == i_PlayerID)
                        return (int)Get(info, "m_Score");
                }
                // A player with no score entry reads as 0, the same as a real score of 0.
                return 0;
            }

            // Nobody moves or blows, and no weather event comes: only what the test does happens, once all stand still in the arena.
            public void Freeze()
            {
                // For up to 40 rounds of a quarter second, 10 s in all, each player's movement is
                // stopped until every player is alive, on the ground and slower than 0.01. If they
                // never settle, Freeze returns anyway and the test goes on.
                CallStatic("PlayerManager", "LockPlayers", true);
                // ChaosType is a nested enum, which is why its reflection name has a plus sign.
                CallStatic("SettingsManager", "SetChaosType", Enum("SettingsManager+ChaosType", "Off"));
                for (int i = 0; i < 40; i++)
                {
                    foreach (object player in Players().Values)
                        Call(player, "StopMovement");
                    m_Run.Do("wait 0.25");
                    if (Players().Values.All(p => (bool)Get(p, "IsAlive") && (bool)Get(p, "IsTouchingGround") && (float)Get(p, "Velocity") < 0.01f))
                        break;
                }
            }
        }

        private static MemberInfo Find(Type i_Type, string i_Name)
        {
            // Walks up from the type through its bases and asks each for a field or property it
            // declares itself, so private members of base classes are found too. The nearest
            // declaration wins.
            for (Type type = i_Type; type != null; type = type.BaseType)
            {
                MemberInfo member = type.GetMember(i_Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m is FieldInfo || m is PropertyInfo);
                if (member != null)
                    return member;
            }
            // A name found on no type fails the test with MissingMemberException.
            throw new MissingMemberException(i_Type.Name, i_Name);
        }

        private static object Member(Type i_Type, object i_Object, string i_Name)
        {
            MemberInfo member = Find(i_Type, i_Name);
            // A field is read if there is one, otherwise the property; a null i_Object reads a
            // static member.
            return member is FieldInfo field ? field.GetValue(i_Object) : ((PropertyInfo)member).GetValue(i_Object);
        }

        private static object Get(object i_Object, string i_Name)
        {
            // Uses the object's runtime type, so members of its actual class are found, not only
            // those of the declared type.
            return Member(i_Object.GetType(), i_Object, i_Name);
        }

        private static void Set(object i_Object, string i_Name, object i_Value)
        {
            MemberInfo member = Find(i_Object.GetType(), i_Name);
            if (member is FieldInfo field)
                field.SetValue(i_Object, i_Value);
            else
                ((PropertyInfo)member).SetValue(i_Object, i_Value);
        }

        private static object Call(object i_Object, string i_Method, params object[] i_Args)
        {
            // Walks the types like Find does, but for methods: it takes the first non-generic
            // method on the nearest type whose parameter count matches and whose parameters each
            // accept their argument or get null. A boxed int is accepted by an int parameter but
            // not by a float one, so number arguments must match the parameter's type exactly.
            for (Type type = i_Object.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == i_Method && !m.IsGenericMethod && m.GetParameters().Length == i_Args.Length
                        && m.GetParameters().Select((p, i) => i_Args[i] == null || p.ParameterType.IsInstanceOfType(i_Args[i])).All(ok => ok));
                if (method != null)
                    return method.Invoke(i_Object, i_Args);
            }
            throw new MissingMethodException(i_Object.GetType().Name, i_Method);
        }
        #endregion

        #region Matches
        // Soccer and Dodgeball are played to their winners in TeamTests and QuickGameTests.
        [Fact]
        public void HockeyGoalsGiveTheWin()
        {
            // The team results must carry the AIR HOCKEY title and show a winner.
            AssertTeamWinner(PlayTeams(HOCKEY, "AIR HOCKEY"));
        }

        [Fact]
        public void SnowballFightHitsGiveTheWin()
        {
            // The transcript is not needed here, so it is discarded.
            PlayFreeForAll(SNOWBALL, out List<int> scores, out List<Dictionary<string, int>> stats, out _);

            // A hit is worth the snowball's size: the points are the hits, and the first place has the most
            Assert.True(scores[0] > 0);
            // Summed over all players, points equal hits. The top score must equal the highest
            // hits among the players placed first, which allows for a tie.
            Assert.Equal(scores.Sum(), stats.Sum(s => s["Hits"]));
            Assert.Equal(scores[0], stats.Where(s => s["place"] == 1).Max(s => s["Hits"]));
        }

        [Fact]
        public void CollectorOrbsGiveTheWin()
        {
            // Played with the points rules unlocked, so six players go to the 15 point limit.
            PlayFreeForAll(COLLECTOR, out List<int> scores, out List<Dictionary<string, int>> stats, out _, true);

            // The orbs a base took, small and big, are its owner's points, up to the first to 15
            Assert.True(scores[0] >= 15);
            // Each player's points are Points plus Big marbles in the stats.
            Assert.Equal(scores.Sum(), stats.Sum(s => s["Points"] + s["Big marbles"]));
            Assert.Equal(scores[0], stats.Where(s => s["place"] == 1).Max(s => s["Points"] + s["Big marbles"]));
        }

        [Fact]
        public void PerfectStormKnockOutsGiveTheWin()
        {
            PlayFreeForAll(PERFECT_STORM, out List<int> scores, out List<Dictionary<string, int>> stats, out _);

            // Each knock-out is worth 100 points or more (a streak adds to it)
            Assert.True(scores[0] >= 100);
            Dictionary<string, int> first = stats.First(s => s["place"] == 1);
            Assert.True(first["KOs"] > 0);
            // For example, 3 knock-outs need at least 300 points.
            Assert.True(scores[0] >= 100 * first["KOs"]);
        }
        #endregion

        #region Rules
        // The level's ball once it is in play (a new one shows up a few seconds after a goal).
        private static object Reachable(HostRun i_Run, object i_Level)
        {
            // Waits up to 20 times half a second, 10 s in all, for a ball that exists and is
            // reachable; if none comes, the test fails.
            for (int i = 0; i < 20; i++)
            {
                object ball = Get(i_Level, "CurrentBall");
                if (ball != null && (bool)Get(ball, "IsReachable"))
                    return ball;
                i_Run.Do("wait 0.5");
            }
            throw new Xunit.Sdk.XunitException("the ball never came into play");
        }

        [Fact]
        public void ABallInANetScoresForTheOtherTeamAndAGoldenOneScoresTwo()
        {
            using (HostRun run = new HostRun())
            {
                // The match HUD must be up before anything is reached by reflection.
                Assert.Contains("window opened: HUDWindow", run.Do(ToMatch(1, SOCCER, true)));
                Game game = new Game(run);
                game.Freeze();
                run.Do("wait 3");

                object level = game.Static("SoccerLevelManager", "Instance");
                object scores = game.Static("TeamScoreManager", "Instance");
                object blue = game.Enum("TeamID", "Blue");
                object red = game.Enum("TeamID", "Red");
                // A local function that reads a team's score from the run's TeamScoreManager.
                int Score(object i_Team) => (int)Call(scores, "GetTeamScore", i_Team);

                // The scores are taken as baselines, so the assertions count only the goals the
                // test makes.
                int blueBefore = Score(blue);
                int redBefore = Score(red);
                object normal = game.Enum("SoccerBall+SpecialType", "Normal");
                object golden = game.Enum("SoccerBall+SpecialType", "DoublePoints");

                // Into the red net: a goal for blue
                object ball = Reachable(run, level);
                Call(ball, "SetSpecialType", 3, normal);
                float[] redNet = game.Position(Call(level, "GetGuardingNet", red));
                // The ball is placed 1 unit up at the x and z of the net that red guards.
                game.Place(ball, redNet[0], 1f, redNet[2]);
                run.Do("wait 0.5");
                // Half a second is enough for the goal to count: blue gains one and red none.
                Assert.Equal(blueBefore + 1, Score(blue));
                Assert.Equal(redBefore, Score(red));

                // The next ball comes back to the field; made golden and put into the blue net, it is worth two to red
                ball = Reachable(run, level);
                Call(ball, "SetSpecialType", 3, golden);
                float[] blueNet = game.Position(Call(level, "GetGuardingNet", blue));
                game.Place(ball, blueNet[0], 1f, blueNet[2]);
                string after = run.Do("wait 0.5", "look");
                // The golden goal gives red two, and blue's earlier goal still stands.
                Assert.Equal(blueBefore + 1, Score(blue));
                Assert.Equal(redBefore + 2, Score(red));
                // The HUD's numeric texts must be exactly blue's score, then red's.
                Assert.Equal(new[] { Score(blue).ToString(), Score(red).ToString() }, Texts(after, "HUDWindow").Where(IsNumber).ToArray());
            }
        }

        [Fact]
        public void AFallAfterAPushIsAKnockOutForThePusherAndTheFallenRespawns()
        {
            using (HostRun run = new HostRun())
            {
                Assert.Contains("window opened: HUDWindow", run.Do(ToMatch(1, PERFECT_STORM, false)));
                Game game = new Game(run);
                game.Freeze();

                Dictionary<int, object> players = game.Players();
                // The IDs are sorted so the roles are fixed: the second lowest pushes, the third
                // falls, and the fourth falls alone. The lowest serves only as a score that must
                // not change.
                int[] ids = players.Keys.OrderBy(id => id).ToArray();
                object pusher = players[ids[1]];
                object fallen = players[ids[2]];
                object alone = players[ids[3]];
                int knockOuts = (int)Get(Get(pusher, "GameScore"), "m_KOs");
                int[] before = ids.Select(game.Score).ToArray();

                // Pushed, then into the water: the pusher scores the knock-out, 100 points or more on a streak
                Call(Get(fallen, "GameScore"), "SetLastPlayer", ids[1], true);
                game.Place(fallen, 0f, -5f, 0f);
                run.Do("wait 0.5");
                Assert.False((bool)Get(fallen, "IsAlive"));
                Assert.Equal(knockOuts + 1, (int)Get(Get(pusher, "GameScore"), "m_KOs"));
                int gained = game.Score(ids[1]) - before[1];
                // For example, a gain of 150 passes, and a gain of 250 fails.
                Assert.InRange(gained, 100, 200);

                // Back on the island where it started, shielded for a while
                run.Do("wait 2");
                Assert.True((bool)Get(fallen, "IsAlive"));
                Assert.True((bool)Get(fallen, "IsInvulnerable"));
                float[] start = game.Position(fallen);
                object startPosition = Get(fallen, "StartPosition");
                // Compared on x and z to two decimals; y is left out.
                Assert.Equal((float)Get(startPosition, "x"), start[0], 2);
                Assert.Equal((float)Get(startPosition, "z"), start[2], 2);

                // A fall that nobody caused scores for nobody
                Call(Get(alone, "GameScore"), "ResetLastBlower");
                game.Place(alone, 0f, -5f, 0f);
                run.Do("wait 0.5");
                // Only the pusher's earlier gain shows in the final scores, and alone's own score
                // stays at its baseline.
                Assert.Equal(new[] { before[0], before[1] + gained, before[2], before[3] }, ids.Select(game.Score).ToArray());
                Assert.DoesNotContain("[Exception]", run.Transcript);
            }
        }

        [Fact]
        public void AThrownSnowballScoresItsSizeForItsThrower()
        {
            using (HostRun run = new HostRun())
            {
                Assert.Contains("window opened: HUDWindow", run.Do(ToMatch(1, SNOWBALL, false)));
                Game game = new Game(run);
                game.Freeze();

                Dictionary<int, object> players = game.Players();
                int[] ids = players.Keys.OrderBy(id => id).ToArray();
                object target = players[ids[2]];
                int targetBefore = game.Score(ids[2]);

                // Thrown by the second player at the third, from two metres away: worth one more than its times grown
                void Throw(object i_Snowball)
                {
                    // A snowball's value is its CombineLevel plus one: level 0 is worth 1, level 1
                    // is worth 2, and level 2 is worth 3.
                    int before = game.Score(ids[1]);
                    int value = (int)Get(i_Snowball, "CombineLevel") + 1;
                    float[] at = game.Position(target);
                    // The snowball is given to the second player and switched to physics, placed
                    // two units along x from the target at height 1, and pushed toward the target
                    // at -20 along x. Half a second later the thrower's score must have gone up by
                    // the value.
                    Call(i_Snowball, "AssignPlayer", ids[1], true);
                    Call(i_Snowball, "SetPhysics", true);
                    game.Place(i_Snowball, at[0] + 2f, 1f, at[2]);
                    game.Push(i_Snowball, -20f, 0f, 0f);
                    run.Do("wait 0.5");
                    Assert.Equal(before + value, game.Score(ids[1]));
                }

                object Free()
                {
                    // A free snowball is one that is available and not grown; the test waits up to
                    // 20 times half a second for one to show up.
                    for (int i = 0; i < 20; i++)
                    {
                        object free = game.All("Snowball").FirstOrDefault(ball => (bool)Get(ball, "IsAvailable") && (int)Get(ball, "CombineLevel") == 0);
                        if (free != null)
                            return free;
                        run.Do("wait 0.5");
                    }
                    throw new Xunit.Sdk.XunitException("no free snowball");
                }
                Throw(Free());

                // Grown once, a snowball is worth two; twice, three
                object big = Free();
                // IncreaseCombine(0) grows a level 0 ball once, so it is worth two.
                Call(big, "IncreaseCombine", 0);
                Throw(big);
                object bigger = Free();
                Call(bigger, "IncreaseCombine", 1);
                // After IncreaseCombine(1) the new ball must be at level 2, worth three.
                Assert.Equal(2, (int)Get(bigger, "CombineLevel"));
                Throw(bigger);
                // Being hit three times leaves the target's own score unchanged.
                Assert.Equal(targetBefore, game.Score(ids[2]));
                Assert.DoesNotContain("[Exception]", run.Transcript);
            }
        }

        [Fact]
        public void AnOrbInABaseScoresItsValueForTheBaseOwner()
        {
            using (HostRun run = new HostRun())
            {
                Assert.Contains("window opened: HUDWindow", run.Do(ToMatch(1, COLLECTOR, false)));
                Game game = new Game(run);
                game.Freeze();
                run.Do("wait 1");

                object level = game.Static("CollectorLevelManager", "Instance");
                // The owner is the player with the highest ID.
                int owner = game.Players().Keys.Max();
                foreach (object orb in game.All("CollectorOrb"))
                    game.CallStatic("UnityEngine.Object", "DestroyImmediate", Get(orb, "gameObject"));
                // The owner's base is found as the level's spawn point with the owner's ID.
                float[] hole = game.Position(Call(level, "GetSpawnPointByID", owner));

                // A small orb, then a big one, dropped into the owner's base
                foreach (bool big in new[] { false, true })
                {
                    object[] known = game.All("CollectorOrb");
                    Call(level, "SpawnOrb", big);
                    // The orb that SpawnOrb makes is the one orb that was not in the list taken
                    // before the call.
                    object orb = game.All("CollectorOrb").Except(known).Single();
                    int value = (int)Get(orb, "OrbValue");
                    Assert.Equal(!big, (bool)Get(orb, "IsSmall"));
                    // The allowed values are 1 or 2 for a small orb and 3 or 6 for a big one.
                    Assert.Contains(value, big ? new[] { 3, 6 } : new[] { 1, 2 });

                    int before = game.Score(owner);
                    game.Place(orb, hole[0], 1f, hole[2]);
                    // Eight seconds for the orb to drop into the base and count.
                    run.Do("wait 8");
                    Assert.Equal(before + value, game.Score(owner));
                }
                Assert.DoesNotContain("[Exception]", run.Transcript);
            }
        }

        [Fact]
        public void TheStormsWavesComeInTurnAsTheGameTimeGoesBy()
        {
            using (HostRun run = new HostRun())
            {
                Assert.Contains("window opened: HUDWindow", run.Do(ToMatch(1, PERFECT_STORM, false)));
                Game game = new Game(run);
                object waves = game.Static("WaveManager", "Instance");
                int Wave() => (int)Get(waves, "m_CurrentWaveIndex");
                // Tiles down are 25 minus the Crumble tiles not yet marked down.
                int Down() => 25 - game.All("Crumble").Count(tile => !(bool)Get(tile, "m_AlreadyDown"));

                // The storm's waves end at 15%, 35%, 55% and 80% of the game time; the third and the fourth bring an earthquake
                float[] ends = { 0.15f, 0.35f, 0.55f, 0.8f };
                List<int> seen = new List<int>();
                for (int i = 0; i < 30; i++)
                {
                    run.Do("wait 2");
                    float time = (float)game.Static("GameManager", "NormalizedGameTime");
                    // Samples past the game's end, or within 0.03 of a wave's end, are skipped,
                    // because the wave could change between reading the time and reading the wave.
                    if (time > 1f || ends.Any(end => Math.Abs(end - time) < 0.03f))
                        continue;

                    // The wave index equals the number of wave ends already passed. For example,
                    // at time 0.4 the ends 0.15 and 0.35 are behind, so the wave is 2.
                    Assert.Equal(ends.Count(end => end <= time), Wave());
                    // Between 0.45 and 0.58 the tile check is skipped. Outside that span, tiles
                    // are down only after 0.58, past the third wave's end.
                    if (time < 0.45f || time > 0.58f)
                        Assert.Equal(time > 0.58f, Down() > 0);
                    seen.Add(Wave());
                }
                // Distinct keeps the order in which values were first seen, so the waves must also
                // appear in order from 0 to 4.
                Assert.Equal(new[] { 0, 1, 2, 3, 4 }, seen.Distinct());
                // By the end, at least two tiles must be down.
                Assert.True(Down() >= 2);
            }
        }

        [Fact]
        public void TheCpuDifficultySetsHowFastTheBotsDecideAndHowLongTheyChargeAndABotFollowsTheOpponentItsAttackPicks()
        {
            // Steps -1 and 1 pick easy and hard CPU difficulty, matching the two sets of ranges
            // below.
            foreach (int steps in new[] { -1, 1 })
            {
                using (HostRun run = new HostRun())
                {
                    string match = run.Do(ToMatch(1, PERFECT_STORM, false, steps));
                    Assert.Contains("window opened: HUDWindow", match);
                    Game game = new Game(run);

                    // Easy decides every 1 to 2.5 s and charges 0.2 to 0.6 s; hard decides every 0.3 to 0.8 s and charges 0.5 to 1 s
                    float[] decide = steps < 0 ? new[] { 1f, 2.5f } : new[] { 0.3f, 0.8f };
                    float[] charge = steps < 0 ? new[] { 0.2f, 0.6f } : new[] { 0.5f, 1f };
                    object[] bots = game.All("AIBehaviour");
                    Assert.Equal(3, bots.Length);
                    foreach (object bot in bots)
                    {
                        object data = Get(bot, "m_AIData");
                        // Each bot is read twenty times, so a value that changes from read to read
                        // is checked across many draws.
                        for (int i = 0; i < 20; i++)
                        {
                            float decision = (float)Get(data, "DecisionTime");
                            float blow = (float)Get(data, "BlowChargeTime");
                            Assert.InRange(decision, decide[0], decide[1]);
                            Assert.InRange(blow, charge[0], charge[1]);
                        }
                    }

                    // No follow roll: the attack roll picks an opponent, and the bot follows it
                    object attacker = bots[0];
                    // A follow chance of 0 and an attack chance of 1 force the attack branch. The
                    // target is cleared first, which shows that TakeDecision is what sets it.
                    Set(Get(attacker, "m_AIData"), "m_FollowChance", 0f);
                    Set(Get(attacker, "m_AIData"), "m_AttackChance", 1f);
                    Set(attacker, "m_TargetToFollow", null);
                    Call(attacker, "TakeDecision");
                    Assert.NotNull(Get(attacker, "m_TargetToFollow"));
                    // After the decision, the bot's state machine must be in state 2.
                    Assert.Equal(2, Get(Get(attacker, "m_SM"), "CurrentState"));
                }
            }
        }
        #endregion
    }
}
