// Stand-in for Forge Networking classic's Networking static class and NetworkReceivers.
// Offline (no PrimarySocket) it instantiates, destroys and runs RPCs locally. Online what the other
// peers send is applied on the engine's thread, once a frame, by the Update of the kept
// "NetworkingManager" object, which comes before that of every behaviour made after it (all of a
// scene loaded since hosting or joining).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;
using Object = UnityEngine.Object;

namespace BeardedManStudios.Network
{
    public enum NetworkReceivers
    {
        All,
        AllBuffered,
        Others,
        OthersBuffered,
        Server
    }

    public static class Networking
    {
        // Networked ids: a peer's own instantiations count from its player id times this; a scene's
        // networked behaviours take an id from their place in the scene, at or above SceneIds.
        const ulong IdsPerPlayer = 1000000, SceneIds = 1000000000;
        const int DiscoveryMilliseconds = 1000;

        static ulong lastNetworkedId;
        static readonly NetworkingPlayer localPlayer = new NetworkingPlayer(0);
        static readonly List<NetWorker> sockets = new List<NetWorker>();
        static readonly Dictionary<ulong, SimpleNetworkedMonoBehavior> behaviours = new Dictionary<ulong, SimpleNetworkedMonoBehavior>();
        static readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
        static Runner runner;
        static bool hold;

        // Null while offline; the socket that Host or Connect started last.
        public static NetWorker PrimarySocket { get; internal set; }

        // Serves on 127.0.0.1:port; a port already taken is an error and the game stays offline.
        public static NetWorker Host(ushort port)
        {
            NetWorker server;
            try
            {
                server = NetWorker.Server(port);
            }
            catch (SocketException e)
            {
                Debug.LogError("Forge stand-in: cannot host on port " + port + ": " + e.Message);
                return new NetWorker();
            }
            return Started(server);
        }

        public static NetWorker Connect(string host, ushort port)
        {
            return Started(NetWorker.Client(host, port));
        }

        static NetWorker Started(NetWorker socket)
        {
            StartRunner();
            sockets.Add(socket);
            return PrimarySocket = socket;
        }

        static void StartRunner()
        {
            if (runner != null)
                return;
            var go = new GameObject("NetworkingManager");
            Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
        }

        // Looks for a host on this machine only: asks 127.0.0.1:port and calls back with its
        // address, or with null when nothing answers within a second.
        public static void LanDiscovery(ushort port, Action<string> found)
        {
            StartRunner();
            new Thread(() =>
            {
                string address = null;
                using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                {
                    try
                    {
                        probe.Client.ReceiveTimeout = DiscoveryMilliseconds;
                        probe.Send(new byte[] { 1 }, 1, new IPEndPoint(IPAddress.Loopback, port));
                        var from = new IPEndPoint(IPAddress.Any, 0);
                        if (Encoding.ASCII.GetString(probe.Receive(ref from)) == NetWorker.DiscoveryAnswer)
                            address = from.Address.ToString();
                    }
                    catch (SocketException)
                    {
                        // No answer, or nobody on that port.
                    }
                }
                Post(() => found(address));
            }) { IsBackground = true, Name = "Forge LAN discovery" }.Start();
        }

        public static void Instantiate(GameObject prefab, Vector3 position, Quaternion rotation, NetworkReceivers receivers,
            Action<SimpleNetworkedMonoBehavior> callback = null)
        {
            NetWorker socket = PrimarySocket;
            SimpleNetworkedMonoBehavior[] created;
            if (socket == null)
            {
                // Offline: a local clone owned by the local player (id 0).
                created = SetUp(null, (GameObject)Object.Instantiate(prefab, position, rotation), lastNetworkedId + 1, 0);
            }
            else
            {
                // Online: the other peers make theirs from the prefab the host registered under the same path.
                string path = Engine.PrefabPath(prefab);
                if (path == null)
                {
                    Debug.LogError("Forge stand-in: " + (prefab ? prefab.name : "null") + " is not a registered prefab, so it cannot be instantiated over the network");
                    return;
                }
                ulong owner = socket.Me.NetworkId;
                var clone = (GameObject)Object.Instantiate(prefab, position, rotation);
                object[] message = { Kind.Instantiate, owner * IdsPerPlayer + lastNetworkedId + 1, path, owner, position, rotation, receivers };
                socket.Send(message);
                socket.Keep(message, receivers);
                created = SetUp(socket, clone, (ulong)message[1], owner);
            }
            lastNetworkedId += (ulong)created.Length;
            if (callback != null && created.Length > 0)
                callback(created[0]);
        }

        static SimpleNetworkedMonoBehavior[] SetUp(NetWorker socket, GameObject clone, ulong firstId, ulong owner)
        {
            SimpleNetworkedMonoBehavior[] created = clone.GetComponentsInChildren<SimpleNetworkedMonoBehavior>(true);
            for (int i = 0; i < created.Length; i++)
                created[i].NetworkSetup(socket, firstId + (ulong)i, owner);
            return created;
        }

        public static void Destroy(SimpleNetworkedMonoBehavior behaviour)
        {
            if (behaviour == null)
                return;
            if (behaviour.OwningNetWorker != null && behaviour.OwningNetWorker.Connected)
                behaviour.OwningNetWorker.Send(Kind.Destroy, behaviour.NetworkedId);
            Object.Destroy(behaviour.gameObject);
        }

        public static void Disconnect()
        {
            foreach (NetWorker socket in sockets)
                socket.Close();
            sockets.Clear();
            behaviours.Clear();
            PrimarySocket = null;
        }

        // Tells every client of that server socket to load the scene.
        public static void ChangeClientScene(NetWorker socket, string sceneName)
        {
            if (socket != null && socket.IsServer)
                socket.Send(Kind.Scene, sceneName);
        }

        // Every RPC goes through here. Offline the local peer is every receiver except Others.
        internal static void RPC(SimpleNetworkedMonoBehavior target, string methodName, NetworkReceivers receivers, object[] args)
        {
            if (args == null)
                args = new object[0];
            NetWorker socket = target.OwningNetWorker ?? PrimarySocket;
            if (socket == null)
            {
                if (receivers == NetworkReceivers.Others || receivers == NetworkReceivers.OthersBuffered)
                    return;
                Invoke(target, methodName, args, localPlayer);
                return;
            }
            MethodInfo method = Method(target, methodName, args);
            bool local = receivers == NetworkReceivers.All || receivers == NetworkReceivers.AllBuffered
                || (receivers == NetworkReceivers.Server && socket.IsServer);
            if (!(socket.IsServer && receivers == NetworkReceivers.Server))
            {
                var message = new List<object> { Kind.Rpc, target.NetworkedId, methodName, receivers, socket.Me == null ? 0UL : socket.Me.NetworkId };
                message.AddRange(args);
                object[] sent = message.ToArray();
                socket.Send(sent);
                socket.Keep(sent, receivers);
            }
            if (local)
                Invoke(target, method, args, socket.Me);
        }

        static void Invoke(SimpleNetworkedMonoBehavior target, string methodName, object[] args, NetworkingPlayer sender)
        {
            Invoke(target, Method(target, methodName, args), args, sender);
        }

        static void Invoke(SimpleNetworkedMonoBehavior target, MethodInfo method, object[] args, NetworkingPlayer sender)
        {
            target.CurrentRPCSender = sender;
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        static MethodInfo Method(SimpleNetworkedMonoBehavior target, string methodName, object[] args)
        {
            MethodInfo method = FindRPC(target.GetType(), methodName, args);
            if (method == null)
                throw new MissingMethodException(target.GetType().Name, methodName + " ([BRPC] with " + args.Length + " matching arguments)");
            return method;
        }

        static MethodInfo FindRPC(Type type, string methodName, object[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(flags))
                {
                    if (method.Name == methodName && method.IsDefined(typeof(BRPC), true) && Matches(method.GetParameters(), args))
                        return method;
                }
            }
            return null;
        }

        static bool Matches(ParameterInfo[] parameters, object[] args)
        {
            if (parameters.Length != args.Length)
                return false;
            for (int i = 0; i < args.Length; i++)
            {
                Type p = parameters[i].ParameterType;
                if (args[i] == null ? p.IsValueType && Nullable.GetUnderlyingType(p) == null : !p.IsInstanceOfType(args[i]))
                    return false;
            }
            return true;
        }

        // ---- online: the registry of networked behaviours and what arrives for them ----

        internal static void Register(SimpleNetworkedMonoBehavior behaviour)
        {
            behaviours[behaviour.NetworkedId] = behaviour;
        }

        internal static SimpleNetworkedMonoBehavior Find(ulong networkedId)
        {
            SimpleNetworkedMonoBehavior behaviour;
            return behaviours.TryGetValue(networkedId, out behaviour) && behaviour != null ? behaviour : null;
        }

        // From another thread: applied at the next frame's start.
        internal static void Post(Action action)
        {
            inbox.Enqueue(action);
        }

        // Leaves the rest of the inbox for the next frame (a scene is about to load).
        internal static void Hold()
        {
            hold = true;
        }

        // Another peer's instantiation: the same prefab, the same ids and owner. Not a prefab of
        // this host: an error, as for an unknown scene.
        internal static void Spawn(NetWorker socket, object[] m)
        {
            var prefab = Resources.Load<GameObject>((string)m[2]);
            if (prefab == null)
            {
                Debug.LogError("Forge stand-in: no prefab is registered as " + m[2]);
                return;
            }
            SetUp(socket, (GameObject)Object.Instantiate(prefab, (Vector3)m[4], (Quaternion)m[5]), (ulong)m[1], (ulong)m[3]);
        }

        internal static void Call(object[] m, NetworkingPlayer sender)
        {
            SimpleNetworkedMonoBehavior target = Find((ulong)m[1]);
            if (target == null)
                return;
            var args = new object[m.Length - 5];
            Array.Copy(m, 5, args, 0, args.Length);
            Invoke(target, (string)m[2], args, sender);
        }

        internal static void Apply(object[] m)
        {
            SimpleNetworkedMonoBehavior target = Find((ulong)m[1]);
            if (target == null)
                return;
            switch ((Kind)m[0])
            {
                case Kind.Destroy: Object.Destroy(target.gameObject); break;
                case Kind.Owner: target.OwnerId = (ulong)m[2]; break;
                case Kind.Sync: target.ApplySync(m); break;
            }
        }

        // A scene's networked behaviours start on the network once they are enabled and the socket
        // is connected, owned by the server, with ids that every peer loading that scene agrees on.
        static void StartSceneBehaviours()
        {
            foreach (SimpleNetworkedMonoBehavior behaviour in Object.FindObjectsOfType<SimpleNetworkedMonoBehavior>())
            {
                if (behaviour.OwningNetWorker == null && behaviour.isActiveAndEnabled)
                    behaviour.NetworkSetup(PrimarySocket, SceneId(behaviour), 0);
            }
        }

        static ulong SceneId(SimpleNetworkedMonoBehavior behaviour)
        {
            string path = behaviour.GetType().Name + Array.IndexOf(behaviour.GetComponents<SimpleNetworkedMonoBehavior>(), behaviour);
            for (Transform t = behaviour.transform; t != null; t = t.parent)
                path = t.name + "/" + path;
            uint hash = 2166136261;
            foreach (char c in path)
                hash = (hash ^ c) * 16777619;
            ulong id = SceneIds + hash % SceneIds;
            while (Find(id) != null)
                id++;
            return id;
        }

        static void Pump()
        {
            if (PrimarySocket != null && PrimarySocket.Connected)
            {
                StartSceneBehaviours();
                foreach (SimpleNetworkedMonoBehavior behaviour in new List<SimpleNetworkedMonoBehavior>(behaviours.Values))
                {
                    if (behaviour != null && behaviour.IsOwner && behaviour.OwningNetWorker.Connected)
                        behaviour.SendSync();
                }
            }
            hold = false;
            Action action;
            while (!hold && inbox.TryDequeue(out action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        class Runner : MonoBehaviour
        {
            void Update()
            {
                Pump();
            }
        }
    }
}
