/*
 * Drives the running game through HostRun with scripted input, wait, click and look commands, plus
 * server commands that act as other online clients, and checks the returned transcript text for
 * opened windows, loaded scenes and shown text. Each test makes its own HostRun inside a using
 * block and first walks to the online lobby with TO_LOBBY, so every later step starts from that
 * screen. Room state that the screen doesn't show is read by reflection through RoomProperties,
 * which reaches the networking library's current room through the game's loaded types.
 */
using System;
using System.Collections;
using System.Linq;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class OnlineTests
    {
        // Main menu Online, the local players' screen started and confirmed: connected, in the lobby.
        private static readonly string[] MENU_TO_LOBBY =
        {
            "press 0 Action", "release 0 Action", "click MainMenuWindow PlayOnline", "wait 3",
            "press 0 Start", "release 0 Start", "wait 2", "click SelectSidesConfirmationPopup OnClickYes", "wait 3"
        };
        /// <summary>
        /// Steps joins the arrays in order, so the lobby part runs only after TO_MAIN_MENU has
        /// reached the main menu; MENU_TO_LOBBY is kept separate so it can be reused where the game
        /// is already at the main menu.
        /// </summary>
        private static readonly string[] TO_LOBBY = Steps(TO_MAIN_MENU, MENU_TO_LOBBY);

        // Five presses of the selected key of the password keypad.
        private static readonly string[] TYPE_11111 = Enumerable.Repeat(new[] { "press 0 Action", "release 0 Action" }, 5).SelectMany(p => p).ToArray();

        /// <summary>
        /// CurrentRoom is a static property, hence GetValue with a null target, and its
        /// CustomProperties are returned as an IDictionary so tests can index them by key.
        /// </summary>
        private static IDictionary RoomProperties(HostRun i_Run)
        {
            object room = i_Run.GameType("Photon.Pun.PhotonNetwork").GetProperty("CurrentRoom").GetValue(null);
            return (IDictionary)room.GetType().GetProperty("CustomProperties").GetValue(room);
        }

        [Fact]
        public void APrivateRoomIsCreatedAndItsTournamentIsPlayedWithAnotherPlayerAndBots()
        {
            using (HostRun run = new HostRun())
            {
                string lobby = run.Do(TO_LOBBY);
                Assert.Contains("window opened: OnlineJoinWindow", lobby);

                // CreateRoom true opens the password entry, and the five keypad presses that
                // follow must show up as the typed password 11111.
                string password = run.Do(Steps(new[] { "click OnlineJoinWindow GoToCreateRoomSettings", "wait 1", "click OnlineJoinWindow CreateRoom true", "wait 2" },
                    TYPE_11111, new[] { "wait 0.5", "look" }));
                Assert.Contains("text: Create a password", password);
                Assert.Contains("text: 11111", password);

                // Confirming the password creates the room; the shown password and the room's pass
                // property must both be 11111, and rt must read pvt.
                string room = run.Do("press 0 Action", "release 0 Action", "wait 4", "look");
                Assert.Contains("window opened: TournamentOnlineWindow", room);
                Assert.Contains("text: Password: 11111", room);
                IDictionary properties = RoomProperties(run);
                Assert.Equal("11111", properties["pass"]);
                Assert.Equal("pvt", properties["rt"]);

                // Starting the tournament with no other player in the room must not start it; the
                // screen shows it is waiting instead.
                string alone = run.Do("press 0 Action", "release 0 Action", "wait 2", "click TournamentOnlineWindow StartTournament", "wait 1", "look");
                Assert.Contains("text: Waiting for players", alone);

                // server join adds a second client to this room, and the participant line must
                // then read 2 players and 4 CPU.
                string guest = run.Do("press 0 Action", "release 0 Action", "wait 1", "server join", "wait 1", "look");
                Assert.Contains("text: 2 Players + 4 CPU", guest);

                // Back from the settings, the stick changes the participants
                string participants = run.Do(Steps(Press(0, "Cancel", 2), Axis(0, "AxisX", -1), new[] { "look" }, Press(0, "Action", 2)));
                // In this test one push left takes the count from 4 CPU to 2 while the players
                // stay at 2.
                Assert.Contains("text: 2 Players + 2 CPU", participants);

                string selection = run.Do("click TournamentOnlineWindow StartTournament", "wait 4", "look");
                Assert.Contains("window opened: CharacterSelectionWindow", selection);
                Assert.Contains("text: Guest 2", selection);

                // The two Action presses are made on the character selection screen, and server
                // ready has the other client report ready before the sides popup is confirmed; the
                // scene named Empty must then load.
                string start = run.Do("press 0 Action", "release 0 Action", "wait 1", "press 0 Action", "release 0 Action", "wait 1",
                    "server ready", "wait 3", "click SelectSidesConfirmationPopup OnClickYes", "wait 5");
                Assert.Contains("scene loaded: Empty", start);

                // The other client keeps up with this one through the games, to the tournament's results and back to the room
                string tournament = "";
                // Each round sends server ready and waits 5 seconds, so the other client never
                // holds up a game; the loop ends once the room window reappears or after 200
                // rounds, about 1000 seconds, and the asserts below fail if the room was never
                // reached.
                for (int i = 0; i < 200 && !tournament.Contains("window opened: TournamentOnlineWindow"); i++)
                    tournament += run.Do("server ready", "wait 5");
                // Whole lines are counted, so exactly three end-of-game stats windows must have
                // opened before the results and the return to the room.
                Assert.Equal(3, tournament.Split('\n').Count(l => l == "window opened: EndGameStatsWindow"));
                Assert.Contains("scene loaded: TournamentWinCutscene", tournament);
                Assert.Contains("window opened: TournamentResultWindow", tournament);
                Assert.Contains("window opened: TournamentOnlineWindow", tournament);
                Assert.Contains("text: 2 Players + 2 CPU", run.Do("look"));
                // Transcript holds the whole run's output, so no exception may have been logged at
                // any point of the test.
                Assert.DoesNotContain("[Exception]", run.Transcript);
            }
        }

        [Fact]
        public void AnotherClientsRoomIsListedAndOnlyTheRightPasswordLetsIn()
        {
            using (HostRun run = new HostRun())
            {
                run.Do(TO_LOBBY);
                // server room makes another client's room with password 11111; FindRoom lists it,
                // and 1/8 shows one of eight places taken.
                string list = run.Do("server room Alice 11111", "click OnlineJoinWindow FindRoom", "wait 2", "look");
                Assert.Contains("text: Alice", list);
                Assert.Contains("text: 1/8", list);

                // 1111 then the key right of it: 11112
                string wrong = run.Do(Steps(new[] { "press 0 Action", "release 0 Action", "wait 2" },
                    TYPE_11111.Take(8), new[] { "axis 0 AxisX 1", "axis 0 AxisX 0", "press 0 Action", "release 0 Action", "wait 0.5", "look",
                    "press 0 Action", "release 0 Action", "wait 3", "look" }));
                Assert.Contains("text: 11112", wrong);
                Assert.Contains("text: Incorrect password", wrong);
                // The refused password must not open the room window anywhere in this part of the
                // transcript.
                Assert.DoesNotContain("TournamentOnlineWindow", wrong);

                // After the refused attempt, two Action presses come first, then all five 1s are
                // typed and confirmed; joining shows the room window with the other client named
                // as host.
                string right = run.Do(Steps(new[] { "press 0 Action", "release 0 Action", "wait 2", "press 0 Action", "release 0 Action", "wait 2" },
                    TYPE_11111, new[] { "wait 0.5", "press 0 Action", "release 0 Action", "wait 4", "look" }));
                Assert.Contains("window opened: TournamentOnlineWindow", right);
                Assert.Contains("text: Alice is the host", right);
                Assert.Contains("text: 2 Players + 4 CPU", right);
            }
        }

        [Fact]
        public void AFullRoomIsRefused()
        {
            using (HostRun run = new HostRun())
            {
                run.Do(TO_LOBBY);
                // The server's room starts with one client, and seven more joins make eight, so
                // the next join is refused with the closed-or-full message.
                run.Do("server room Bob");
                for (int i = 0; i < 7; i++)
                    run.Do("server join Bob");
                Assert.Contains("server: room closed or full", run.Do("server join Bob"));

                // The list must show the room at 8/8, and trying to join it from this client must
                // show the join failure text without opening the room window.
                string join = run.Do("click OnlineJoinWindow FindRoom", "wait 2", "look", "press 0 Action", "release 0 Action", "wait 2", "look");
                Assert.Contains("text: 8/8", join);
                Assert.Contains("text: ROOM COULDN'T BE JOINED", join);
                Assert.DoesNotContain("TournamentOnlineWindow", join);
            }
        }

        [Fact]
        public void TheRoomPropertiesOfTheHostAreReadBackAndTheRoomGoesToThisClientWhenTheHostLeaves()
        {
            using (HostRun run = new HostRun())
            {
                run.Do(TO_LOBBY);
                // This client joins a room made by the server client, so it is not the host at
                // first.
                run.Do("server room Alice", "click OnlineJoinWindow FindRoom", "wait 2", "press 0 Action", "release 0 Action", "wait 4");

                // The host changes its settings
                object room = run.GameType("Photon.Pun.PhotonNetwork").GetProperty("CurrentRoom").GetValue(null);
                // A Hashtable of the library's own type is built by reflection, with tng set as a
                // byte, and passed to SetCustomProperties on the current room, as a host change
                // would be.
                Type hashtable = run.GameType("ExitGames.Client.Photon.Hashtable");
                IDictionary set = (IDictionary)Activator.CreateInstance(hashtable);
                set["p"] = 8;
                set["tng"] = (byte)5;
                set["pu"] = false;
                room.GetType().GetMethod("SetCustomProperties").Invoke(room, new object[] { set });
                // The new values must be on screen: 8, 5, OFF, and 2 players with 6 CPU, which
                // adds up to the p value of 8.
                string client = run.Do("wait 1", "look");
                Assert.Contains("text: 8", client);
                Assert.Contains("text: 5", client);
                Assert.Contains("text: OFF", client);
                Assert.Contains("text: 2 Players + 6 CPU", client);

                // Only the host changes them
                run.Do("axis 0 AxisX 1", "axis 0 AxisX 0", "wait 1");
                // The push right is checked in the room's properties, not on screen: p must still
                // be 8.
                Assert.Equal(8, RoomProperties(run)["p"]);

                // After server leave this client's push left does change the room: p drops to 6,
                // shown as 1 player + 5 CPU, and totp reads 1.
                string left = run.Do("server leave", "wait 2", "axis 0 AxisX -1", "axis 0 AxisX 0", "wait 1", "look");
                Assert.Contains("server: Alice left", left);
                Assert.Contains("text: 1 Player + 5 CPU", left);
                Assert.Equal(6, RoomProperties(run)["p"]);
                Assert.Equal(1, RoomProperties(run)["totp"]);
            }
        }

        [Fact]
        public void LeavingTheRoomGoesBackToTheMenuAndALostConnectionIsShown()
        {
            using (HostRun run = new HostRun())
            {
                run.Do(TO_LOBBY);
                // CreateRoom false makes the room without the password entry that CreateRoom true
                // opens in the first test.
                run.Do("click OnlineJoinWindow GoToCreateRoomSettings", "wait 1", "click OnlineJoinWindow CreateRoom false", "wait 4");
                // Three Cancel presses, each followed by a 3 second wait, must pass through the
                // lobby window and end at the main menu.
                string leave = run.Do("press 0 Cancel", "release 0 Cancel", "wait 3", "press 0 Cancel", "release 0 Cancel", "wait 3",
                    "press 0 Cancel", "release 0 Cancel", "wait 3");
                Assert.Contains("window opened: OnlineJoinWindow", leave);
                Assert.Contains("window opened: MainMenuWindow", leave);

                run.Do(Steps(MENU_TO_LOBBY, new[] { "click OnlineJoinWindow GoToCreateRoomSettings", "wait 1", "click OnlineJoinWindow CreateRoom false", "wait 4" }));
                // server drop cuts this client's connection; a disconnection popup must appear and
                // the game must return to the main menu.
                string lost = run.Do("server drop", "wait 3", "look");
                Assert.Contains("window opened: MessagePopup", lost);
                Assert.Contains("You have been disconnected", lost);
                Assert.Contains("window opened: MainMenuWindow", lost);
            }
        }
    }
}
