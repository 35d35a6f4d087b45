using System;
using System.Linq;
using BeardedManStudios.Network;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Multiplayer on this machine: the test is one peer, a child host process (Peer) the other.
    public class MultiplayerTests : IDisposable
    {
        const string Multiplayer = "MenuManager/MultiplayerUI/AdaptivePanel/";
        const string LobbyMissing = "ERROR: Scene 'lobby' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.";

        public void Dispose()
        {
            Networking.Disconnect();
            Host.Game.Port = 0;
        }

        [Fact]
        public void TheScreenCommandOpensTheHiddenMultiplayerScreenWhoseJoinFindsNoHostHere()
        {
            Host.Game.Port = Run.FreePort();
            Run.Start();
            Assert.False(Host.Commands.At("MenuManager/MenuUI/AdaptivePanel/LowerButtonsPanel/btnMultiplayer").activeSelf);
            Assert.Equal("", Run.Do("screen MenuMultiplayerUI"));
            Assert.Equal(new[] { "HackedPanel", "MultiplayerUI" }, Run.Screens());
            Run.Do("tap " + Multiplayer + "btnJoinLan");
            Assert.True(Run.Until(() => Run.Logged("No game found on the local network")));
            Assert.Null(Networking.PrimarySocket);
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void AHostAndAJoinerOnLoopbackBothGoToTheLobbyAndTheHostSeesThePlayerComeAndGo()
        {
            Host.Game.Port = Run.FreePort();
            Run.Start();
            Run.Do("screen MenuMultiplayerUI");
            Run.Do("tap " + Multiplayer + "btnDeathmatch");
            Run.Do("tap MenuManager/LevelSelectUIMp/AdaptivePanel/LevelSelectPanel/LevelScrollGrid/Content/LevelRow_1/game_level1");
            NetWorker server = Networking.PrimarySocket;
            Assert.True(server.IsServer && server.Connected);
            Assert.Equal("PVP", PlayerPrefs.GetString("GameMode"));
            Assert.Equal("game_level1", PlayerPrefs.GetString("Selected_scene"));
            NetworkingPlayer left = null;
            server.playerDisconnected += player => left = player;

            using (var peer = new Peer(Host.Game.Port))
            {
                peer.Do("screen MenuMultiplayerUI");
                peer.Do("tap " + Multiplayer + "btnJoinLan");
                // The lobby scene is not built yet: its load is as far as either side goes.
                Assert.True(Run.Until(() => server.Players.Count == 1 && peer.Output.Contains(LobbyMissing)), peer.Output);
                Assert.Equal(1UL, server.Players[0].NetworkId);
                peer.Do("quit");
                Assert.True(Run.Until(() => left != null && server.Players.Count == 0));
                Assert.Equal(1UL, left.NetworkId);
            }
            Assert.Equal(new[] { LobbyMissing }, Run.Errors());
        }
    }
}
