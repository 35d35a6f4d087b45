// Stand-in for Forge Networking classic's NetWorker, NetworkingPlayer, NetworkingManager and event delegates.
// A NetWorker is either a server (TCP and LAN discovery on 127.0.0.1:port; every client connects to it
// and it hands each message on to the others) or a client with one link to its server.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BeardedManStudios.Network
{
    public delegate void BasicEvent();

    public delegate void PlayerConnectionEvent(NetworkingPlayer player);

    public class NetWorker
    {
        internal const string DiscoveryAnswer = "forge host";

        public bool IsServer { get; protected set; }
        public bool Connected { get; protected set; }
        public NetworkingPlayer Me { get; protected set; }
        public List<NetworkingPlayer> Players { get; } = new List<NetworkingPlayer>();

        public event BasicEvent connected;
        public event BasicEvent disconnected;
        public event PlayerConnectionEvent playerConnected;
        public event PlayerConnectionEvent playerDisconnected;

        TcpListener listener;
        UdpClient discovery;
        // The server's joined clients, or the client's one link to its server.
        readonly List<Link> links = new List<Link>();
        // The server's buffered instantiations and RPCs, sent to each late joiner.
        readonly List<object[]> buffer = new List<object[]>();
        ulong lastPlayerId;
        bool closed;

        internal static NetWorker Server(ushort port)
        {
            var server = new NetWorker { IsServer = true, Me = new NetworkingPlayer(0) };
            try
            {
                // This stub listens on the loopback address only, so only peers on this machine
                // can join. Forge's host accepts connections from other machines.
                server.listener = new TcpListener(IPAddress.Loopback, port);
                server.listener.Start();
                // Discovery answers probes sent to the loopback address only. Forge's LAN
                // discovery reaches hosts across the local network.
                server.discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            }
            catch (SocketException)
            {
                server.Close();
                throw;
            }
            server.Connected = true;
            new Thread(server.Accept) { IsBackground = true, Name = "Forge accept" }.Start();
            new Thread(server.AnswerDiscovery) { IsBackground = true, Name = "Forge discovery" }.Start();
            return server;
        }

        internal static NetWorker Client(string host, ushort port)
        {
            var client = new NetWorker();
            new Thread(() =>
            {
                var tcp = new TcpClient();
                try
                {
                    tcp.Connect(host, port);
                }
                catch (Exception e)
                {
                    Networking.Post(() => client.Failed(host + ":" + port + ": " + e.Message));
                    return;
                }
                var link = new Link(tcp);
                Networking.Post(() =>
                {
                    if (client.closed)
                    {
                        link.Close();
                        return;
                    }
                    client.links.Add(link);
                    link.Send(Kind.Hello);
                });
                client.Listen(link);
            }) { IsBackground = true, Name = "Forge connect" }.Start();
            return client;
        }

        void Accept()
        {
            while (true)
            {
                TcpClient tcp;
                try
                {
                    tcp = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                Listen(new Link(tcp));
            }
        }

        void AnswerDiscovery()
        {
            byte[] answer = Encoding.ASCII.GetBytes(DiscoveryAnswer);
            while (true)
            {
                try
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    discovery.Receive(ref from);
                    discovery.Send(answer, answer.Length, from);
                }
                catch (SocketException)
                {
                    // A prober that left before the answer; keep answering.
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
            }
        }

        void Listen(Link link)
        {
            link.Listen(message => Networking.Post(() => Received(link, message)), () => Networking.Post(() => Lost(link)));
        }

        // Sends from this peer: the server to every client, a client to its server.
        internal void Send(params object[] message)
        {
            foreach (Link link in links)
                link.Send(message);
        }

        // The server keeps what a late joiner needs: buffered instantiations and RPCs, owner changes
        // and each object's latest [NetSync] values.
        internal void Keep(object[] message, NetworkReceivers receivers)
        {
            if (!IsServer)
                return;
            Kind kind = (Kind)message[0];
            object[] kept = kind != Kind.Sync ? null : buffer.Find(m => (Kind)m[0] == Kind.Sync && (ulong)m[1] == (ulong)message[1]);
            if (kept != null)
            {
                var merged = new List<object>(kept);
                for (int i = 2; i + 1 < message.Length; i += 2)
                {
                    int at = 2;
                    while (at < merged.Count && !Equals(merged[at], message[i]))
                        at += 2;
                    if (at < merged.Count)
                        merged[at + 1] = message[i + 1];
                    else
                        merged.AddRange(new[] { message[i], message[i + 1] });
                }
                buffer[buffer.IndexOf(kept)] = merged.ToArray();
            }
            else if (kind == Kind.Sync || kind == Kind.Owner || receivers == NetworkReceivers.AllBuffered || receivers == NetworkReceivers.OthersBuffered)
                buffer.Add(message);
        }

        internal void Close()
        {
            closed = true;
            Connected = false;
            if (listener != null)
                listener.Stop();
            if (discovery != null)
                discovery.Close();
            foreach (Link link in links)
                link.Close();
            links.Clear();
        }

        void Failed(string why)
        {
            if (closed)
                return;
            Debug.LogError("Forge stand-in: could not connect to " + why);
            disconnected?.Invoke();
        }

        void Lost(Link link)
        {
            if (closed)
                return;
            if (!IsServer)
            {
                Connected = false;
                disconnected?.Invoke();
            }
            else if (links.Remove(link))
            {
                Players.Remove(link.Player);
                playerDisconnected?.Invoke(link.Player);
            }
        }

        void Join(Link link)
        {
            link.Player = new NetworkingPlayer(++lastPlayerId);
            link.Send(Kind.Welcome, link.Player.NetworkId);
            // What was buffered for objects that are gone (destroyed, or left with their scene) is dropped.
            buffer.RemoveAll(message => Networking.Find((ulong)message[1]) == null);
            foreach (object[] message in buffer)
                link.Send(message);
            links.Add(link);
            Players.Add(link.Player);
            playerConnected?.Invoke(link.Player);
        }

        // A message from the other end, on the engine's thread. The server hands what it hears on
        // to its other clients before applying it, so that whatever applying it sends comes after.
        void Received(Link from, object[] m)
        {
            if (closed)
                return;
            Kind kind = (Kind)m[0];
            if (IsServer && from.Player == null)
            {
                if (kind == Kind.Hello)
                    Join(from);
                return;
            }
            switch (kind)
            {
                case Kind.Welcome:
                    Me = new NetworkingPlayer((ulong)m[1]);
                    Connected = true;
                    // What follows waits a frame: the game loads its scene on connected.
                    Networking.Hold();
                    connected?.Invoke();
                    break;
                case Kind.Instantiate:
                    HandOn(from, m, (NetworkReceivers)m[6]);
                    Networking.Spawn(this, m);
                    break;
                case Kind.Rpc:
                    NetworkingPlayer sender = from.Player;
                    if (IsServer)
                        m[4] = sender.NetworkId;
                    else
                        sender = (ulong)m[4] == Me.NetworkId ? Me : new NetworkingPlayer((ulong)m[4]);
                    if ((NetworkReceivers)m[3] != NetworkReceivers.Server)
                        HandOn(from, m, (NetworkReceivers)m[3]);
                    Networking.Call(m, sender);
                    break;
                case Kind.Destroy:
                case Kind.Sync:
                case Kind.Owner:
                    HandOn(from, m, NetworkReceivers.Others);
                    Networking.Apply(m);
                    break;
                case Kind.Scene:
                    Networking.Hold();
                    SceneManager.LoadScene((string)m[1]);
                    break;
                case Kind.CacheRequest:
                    Cache.Asked(from, (string)m[1]);
                    break;
                case Kind.CacheValue:
                    Cache.Answered((string)m[1], m[2]);
                    break;
            }
        }

        void HandOn(Link from, object[] m, NetworkReceivers receivers)
        {
            if (!IsServer)
                return;
            foreach (Link link in links)
            {
                if (link != from)
                    link.Send(m);
            }
            Keep(m, receivers);
        }
    }

    public class NetworkingPlayer
    {
        public ulong NetworkId { get; private set; }
        public SimpleNetworkedMonoBehavior PlayerObject { get; internal set; }

        internal NetworkingPlayer(ulong networkId)
        {
            NetworkId = networkId;
        }
    }

    /// <summary>
    /// In this stub, NetworkingManager is a plain object that needs no scene. In Forge it is a
    /// MonoBehaviour singleton that lives on a scene object.
    /// </summary>
    public class NetworkingManager
    {
        public static NetworkingManager Instance { get; } = new NetworkingManager();
        public static NetWorker Socket { get { return Networking.PrimarySocket; } }
        public NetWorker OwningNetWorker { get { return Networking.PrimarySocket; } }
    }
}
