/*
 * Runs three Forge sample components, each added to a new GameObject in the test's own process,
 * and hosts on a free port when a sample needs a network. xUnit creates and disposes a new
 * instance of the class for each test, so Dispose disconnects after every test and the next one
 * can host again.
 */
using System;
using BeardedManStudios.Forge.Examples;
using BeardedManStudios.Network;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Forge's samples, each placed on an object as Forge's own sample scene would (no scene of the game holds them).
    public class ForgeExampleTests : IDisposable
    {
        public void Dispose() => Networking.Disconnect();

        [Fact]
        public void ChangeOwnerOnTheServerMovesTheCubeOnlyWhileTheServerOwnsIt()
        {
            Run.Start();
            Networking.Host(Run.FreePort());
            // Each UpArrow raises the cube by 1 while the server owns it. Alpha1 hands ownership
            // to player 1, so the next press leaves it at 1, and Alpha0 takes it back so the third
            // press reaches 2.
            ForgeChangeOwner cube = new GameObject("Cube").AddComponent<ForgeChangeOwner>();
            Run.Do("key UpArrow");
            Assert.Equal(1f, cube.transform.position.y);
            Run.Do("key Alpha1");
            Assert.Equal(1UL, cube.OwnerId);
            Run.Do("key UpArrow");
            Assert.Equal(1f, cube.transform.position.y);
            Run.Do("key Alpha0");
            Run.Do("key UpArrow");
            Assert.Equal(2f, cube.transform.position.y);
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void TheServerSetsTheCacheAndAClientRequestGetsTheSameData()
        {
            Run.Start();
            ushort port = Run.FreePort();
            Networking.Host(port);
            new GameObject("ServerCache").AddComponent<ForgeDemoCache>().dummyData = "sample data";
            // A tenth of a second is enough for the server's cache to take the value and log it.
            Run.Do("wait 0.1");
            Assert.True(Run.Logged("sample data"));
            // A client of that server, in this same process: its request goes over the connection.
            NetWorker client = null;
            // Discovery reports the address through the callback, which sets client later, so the
            // next line polls until it is connected.
            Networking.LanDiscovery(port, address => client = Networking.Connect(address, port));
            Assert.True(Run.Until(() => client != null && client.Connected));
            new GameObject("ClientCache").AddComponent<ForgeDemoCache>().dummyData = "sample data";
            Assert.True(Run.Until(() => Run.Logged("Contents are identical")));
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void TheAuthoritativeControllerMovesItsBodyByTheOwnersInput()
        {
            Run.Start();
            var input = new GameObject("Input").AddComponent<ForgeExample_AuthoritativeControllerFloats>();
            var body = new GameObject("Body").AddComponent<ForgeExample_AuthoritativeControllerBody>();
            body.inputController = input;
            Run.Do("axis Horizontal 1");
            Run.Do("wait 1");
            Assert.Equal(1f, input.horizontal);
            // One second of full Horizontal input moves the body between 7 and 7.5 along x, with
            // no change in height.
            Assert.InRange(body.transform.position.x, 7f, 7.5f);
            Assert.Equal(0f, body.transform.position.y);
            Assert.Empty(Run.Errors());
        }
    }
}
