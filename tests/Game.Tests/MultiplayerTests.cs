/*
 * Runs real LAN matches: the test process hosts, and a Peer child process joins, both driven by
 * the same text commands. HostMatch puts a free port in Host.Game.Port before Run.Start, and Join
 * hands that port to the Peer, so HostMatch has to run first; Dispose disconnects and sets the
 * port back to 0 after each test. The peer's state is only seen through its growing Output text,
 * so Shows and Run.Until poll rather than read it once. Players are found by owner id: 0 is the
 * host's player, 1 the joiner's.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using BeardedManStudios.Network;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Multiplayer on this machine: the test is the host, a child host process (Peer) joins it.
    public class MultiplayerTests : IDisposable
    {
        const string Multiplayer = "MenuManager/MultiplayerUI/AdaptivePanel/";
        const string Lobby = "GameManager/GameLobbyUI/";
        const string Respawn = "GameManager/GameRespawnUI/AdaptivePanel/btnRespawn";

        public void Dispose()
        {
            Networking.Disconnect();
            Host.Game.Port = 0;
        }

        // The test hosts a match of the mode's button on level 1 and waits in the lobby, as "Ann".
        static NetWorker HostMatch(string modeButton, params (string key, int value)[] prefs)
        {
            Host.Game.Port = Run.FreePort();
            Run.Start();
            ScreensTests.SeenTutorials();
            // Prefs are set after the start and before the taps, so the match reads them when it
            // loads.
            foreach (var (key, value) in prefs) PlayerPrefs.SetInt(key, value);
            Run.Do("screen MenuMultiplayerUI");
            Run.Do("set " + Multiplayer + "PlayerNameField Ann");
            Run.Do("tap " + Multiplayer + modeButton);
            Run.Do("tap MenuManager/LevelSelectUIMp/AdaptivePanel/LevelSelectPanel/LevelScrollGrid/Content/LevelRow_1/game_level1");
            Run.Do("wait 1");
            // The tap on level 1 opened the server socket, and this returns it.
            return Networking.PrimarySocket;
        }

        // The peer joins the host it finds on this machine, as "Bob".
        static Peer Join()
        {
            var peer = new Peer(Host.Game.Port);
            peer.Do("screen MenuMultiplayerUI");
            peer.Do("set " + Multiplayer + "PlayerNameField Bob");
            peer.Do("tap " + Multiplayer + "btnJoinLan");
            return peer;
        }

        // Whether the peer's `show`, asked again each second, comes to hold the line.
        static bool Shows(Peer peer, string line)
        {
            // from marks where this show's reply begins, so text from earlier shows cannot match.
            // A fresh show every second moves the mark forward.
            int from = peer.Output.Length;
            peer.Do("show");
            var clock = Stopwatch.StartNew();
            return Run.Until(() =>
            {
                if (peer.Output.Substring(from).Contains(line)) return true;
                if (clock.ElapsedMilliseconds > 1000)
                {
                    from = peer.Output.Length;
                    peer.Do("show");
                    clock.Restart();
                }
                return false;
            });
        }

        // The match starts from the lobby, and both players take the field.
        static void StartMatch(NetWorker server, Peer peer)
        {
            // The dumped line is "path: text", and the label's own text is ": 2", hence the
            // doubled colon.
            Assert.True(Shows(peer, Lobby + "PlayerCountPanel/PlayerCountText: : 2"), peer.Output);
            Assert.Equal("", Run.Do("tap " + Lobby + "StartGamePanel/btnStartGame"));
            Assert.True(Shows(peer, "scene: game_level1"), peer.Output);
            // The host and the peer tap respawn separately, each on its own screen.
            Run.Do("tap " + Respawn);
            peer.Do("tap " + Respawn);
        }

        /// <summary>
        /// Returns null while that player is not spawned or after it is destroyed, which callers
        /// poll for.
        /// </summary>
        static NetworkAgent PlayerOf(ulong owner) =>
            UnityEngine.Object.FindObjectsOfType<NetworkAgent>().FirstOrDefault(a => a.GetComponent<PlayerController>() != null && a.OwnerId == owner);

        [Fact]
        public void TheScreenCommandOpensTheHiddenMultiplayerScreenWhoseJoinFindsNoHostHere()
        {
            Host.Game.Port = Run.FreePort();
            Run.Start();
            Assert.False(Host.Commands.At("MenuManager/MenuUI/AdaptivePanel/LowerButtonsPanel/btnMultiplayer").activeSelf);
            // The screen command opens the multiplayer screen even though its menu button is
            // inactive.
            Assert.Equal("", Run.Do("screen MenuMultiplayerUI"));
            Assert.Equal(new[] { "HackedPanel", "MultiplayerUI" }, Run.Screens());
            Run.Do("tap " + Multiplayer + "btnJoinLan");
            // No host listens on the chosen port, so the search logs its failure and no socket is
            // left behind.
            Assert.True(Run.Until(() => Run.Logged("No game found on the local network")));
            Assert.Null(Networking.PrimarySocket);
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void TheNameAndFragLimitFieldsSaveWhatIsTypedWithinTheLimits()
        {
            Run.Start();
            Run.Do("screen MenuMultiplayerUI");
            // The frag limit starts at 5. Typing 80 stores 50, and text that is not a number puts
            // both the field and the pref back to 5.
            Assert.Equal("5", Run.Text(Multiplayer + "FragLimitField/Text"));
            Run.Do("set " + Multiplayer + "PlayerNameField Ann");
            Run.Do("set " + Multiplayer + "FragLimitField 80");
            Assert.Equal("Ann", PlayerPrefs.GetString("PlayerName"));
            Assert.Equal(50, PlayerPrefs.GetInt("FragLimit"));
            Run.Do("set " + Multiplayer + "FragLimitField two");
            Assert.Equal("5", Run.Text(Multiplayer + "FragLimitField/Text"));
            Assert.Equal(5, PlayerPrefs.GetInt("FragLimit"));
        }

        [Fact]
        public void AJoinerWaitsInTheLobbyAndFollowsTheHostIntoTheMatchWhereEachSeesTheOther()
        {
            NetWorker server = HostMatch("btnDeathmatch");
            // Hosting loads the lobby scene in PVP mode, with only the host counted.
            Assert.Equal("lobby", SceneManager.GetActiveScene().name);
            Assert.Equal("PVP", PlayerPrefs.GetString("GameMode"));
            Assert.True(Host.Commands.At(Lobby + "GameModePanel/PVP").activeSelf);
            Assert.False(Host.Commands.At(Lobby + "GameModePanel/PVE").activeSelf);
            Assert.Equal(": 1", Run.Text(Lobby + "PlayerCountPanel/PlayerCountText"));
            using (Peer peer = Join())
            {
                // The joiner's lobby shows the host's mode and count, and no start button.
                Assert.True(Run.Until(() => Run.Text(Lobby + "PlayerCountPanel/PlayerCountText") == ": 2"));
                Assert.True(Shows(peer, Lobby + "GameModePanel/PVP/DeathmatchBannerText: Deathmatch"), peer.Output);
                // The peer's dump so far holds no start button: only the host can start.
                Assert.DoesNotContain("btnStartGame", peer.Output);
                StartMatch(server, peer);
                Assert.Equal("game_level1", SceneManager.GetActiveScene().name);

                // The joiner's player and score counter (its name came by RPC) reach the host, and
                // where the joiner walks its player goes on the host (NetSync fields).
                Assert.True(Run.Until(() => PlayerOf(1) != null && ScoreCounter.GetMyName(1) == "Bob"));
                Assert.Equal("Ann", ScoreCounter.GetMyName(0));
                // The peer walks forward, and the host sees its player move more than 2 units.
                Vector3 start = PlayerOf(1).transform.position;
                peer.Do("axis Vertical 1");
                Assert.True(Run.Until(() => Vector3.Distance(PlayerOf(1).transform.position, start) > 2f));
                Assert.True(Shows(peer, "screens: GameMainUI"));
                int from = peer.Output.Length;
                // The peer's own scene holds a spawned player model, and its log has no errors.
                peer.Do("find PlayerModel");
                Assert.True(Run.Until(() => peer.Output.Substring(from).Contains("PlayerModel0(Clone)")));
                Assert.DoesNotContain("ERROR", peer.Output);
            }
            Assert.Empty(Run.Errors());
        }

        // The host's player, in twin-stick mode, walks up to the joiner's player with the move joystick
        // when it is beyond the rifle's reach, then holds the fire button and turns its gun to it with
        // the look joystick, again each half second, until that player is gone.
        static void ShootTheJoiner()
        {
            const string Hud = "GameManager/GameMainUI/";
            Transform me = PlayerOf(0).transform, target = PlayerOf(1).transform;
            // The direction to the target is scaled to 30, and its x and z, cast to int, become
            // the drag in pixels.
            Func<Vector3> toward = () => (target.position - me.position).normalized * 30f;
            Action<string> stick = control =>
            {
                Run.Do("press " + Hud + control);
                Run.Do("drag " + Hud + control + " " + (int)toward().x + " " + (int)toward().z);
            };
            // Beyond 20 units, the move stick walks toward the target until it is within 15, for
            // up to 15 s.
            if (Vector3.Distance(me.position, target.position) > 20f)
            {
                stick("TwinStickControlsMove");
                Assert.True(Run.Until(() => Vector3.Distance(me.position, target.position) < 15f, 15));
                Run.Do("release " + Hud + "TwinStickControlsMove");
            }
            Run.Do("press " + Hud + "btnFire");
            // Each pass aims the look stick again, then Run.Until waits up to half a second for
            // the target to be destroyed, which Unity reports as null. The loop gives up after 20
            // seconds.
            for (var clock = Stopwatch.StartNew(); target != null; Run.Until(() => target == null, 0.5f))
            {
                Assert.True(clock.Elapsed.TotalSeconds < 20, "the joiner's player still stands");
                stick("TwinStickControlsLook");
                Run.Do("release " + Hud + "TwinStickControlsLook");
            }
            Run.Do("release " + Hud + "btnFire");
        }

        [Fact]
        public void KillsCountOnTheHostAndTheFragLimitEndsTheDeathmatchForBothWithTheWinner()
        {
            // enableThirdPerson 0 gives the twin-stick controls that ShootTheJoiner drives.
            NetWorker server = HostMatch("btnDeathmatch", ("enableThirdPerson", 0));
            using (Peer peer = Join())
            {
                StartMatch(server, peer);
                // The host's player steps off the spawn point the joiner's may share.
                Assert.True(Run.Until(() => PlayerOf(0) != null));
                // A one-second drag of 0, 60 on the move stick moves the host's player off the
                // spawn point.
                Run.Do("press GameManager/GameMainUI/TwinStickControlsMove");
                Run.Do("drag GameManager/GameMainUI/TwinStickControlsMove 0 60");
                Run.Do("wait 1");
                Run.Do("release GameManager/GameMainUI/TwinStickControlsMove");
                // Five kills match the default frag limit of 5, which ends the match.
                for (int kill = 1; kill <= 5; kill++)
                {
                    Assert.True(Run.Until(() => PlayerOf(1) != null), peer.Output);
                    ShootTheJoiner();
                    if (kill == 1)
                    {
                        Transform feed = Host.Commands.At("GameManager/KillFeed").transform;
                        Assert.Equal("Ann", feed.GetChild(0).Find("KillerText").GetComponent<Text>().text);
                        Assert.Equal("Bob", feed.GetChild(0).Find("KilledText").GetComponent<Text>().text);
                        // The deathmatch respawn waits out its cooldown.
                        Assert.True(Shows(peer, "screens: GameRespawnUI"), peer.Output);
                        int from = peer.Output.Length;
                        peer.Do("tap " + Respawn);
                        // A tap during the cooldown leaves the button reported as not
                        // interactable.
                        Assert.True(Run.Until(() => peer.Output.Substring(from).Contains(Respawn + ": not interactable")), peer.Output);
                        Assert.DoesNotContain("RespawnsLeftCount", peer.Output); // PVP counts no respawns
                    }
                    // The fifth kill ends the match, so the joiner does not respawn.
                    if (kill == 5) break;
                    peer.Do("wait 5"); // past the 3 s cooldown, which starts up to a second after the death
                    peer.Do("tap " + Respawn);
                }
                Assert.True(Run.Until(() => Run.Screens().SequenceEqual(new[] { "GameOverUI" })));
                Assert.True(Host.Commands.At("GameManager/GameOverUI/AdaptivePanel/WinText").activeSelf);
                Assert.False(Host.Commands.At("GameManager/GameOverUI/AdaptivePanel/LoseText").activeSelf);
                // The peer sees only Defeat, while the host sees Victory.
                Assert.True(Shows(peer, "GameManager/GameOverUI/AdaptivePanel/LoseText: Defeat"), peer.Output);
                Assert.DoesNotContain("WinText", peer.Output);
            }
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void AJoinerWhileTheMatchRunsConnectsAgainIntoTheHostsScene()
        {
            NetWorker server = HostMatch("btnCoop");
            // The match starts before anyone joins, so the peer arrives while the host is already
            // on level 1.
            Run.Do("tap " + Lobby + "StartGamePanel/btnStartGame");
            Run.Do("wait 1");
            Assert.Equal("game_level1", SceneManager.GetActiveScene().name);
            using (Peer peer = Join())
            {
                Assert.True(Shows(peer, "scene: game_level1"), peer.Output);
                // After reconnecting, the joiner is the only player in the server's list.
                Assert.True(Run.Until(() => server.Players.Count == 1));
                Assert.Contains("I am on another scene. Reconnect...", peer.Output);
                Assert.DoesNotContain("ERROR", peer.Output);
            }
        }

        [Fact]
        public void AJoinerOlderThanTheHostLeavesForTheMenuWithTheOutOfDateDialog()
        {
            NetWorker server = HostMatch("btnCoop");
            // The host runs a newer network version.
            typeof(PlayerSpawner).GetField("networkVersion", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(PlayerSpawner.instance, "11");
            NetworkingPlayer left = null;
            // Records the player the server drops, which the next line waits for.
            server.playerDisconnected += player => left = player;
            using (Peer peer = Join())
            {
                Assert.True(Run.Until(() => left != null), peer.Output);
                Assert.True(Shows(peer, "MyClientDepricatedDialog/AdaptivePanel/ClientDepricatedText: Your version of the game is out of date. Please update it."), peer.Output);
                Assert.Contains("scene: menu", peer.Output);
                // The rejected joiner is gone from the server's player list, and the peer is back
                // on the menu with the out-of-date dialog.
                Assert.Empty(server.Players);
            }
        }
    }
}
