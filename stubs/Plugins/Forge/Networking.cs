// Stand-in for Forge Networking classic's Networking static class and NetworkReceivers.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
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
        static ulong lastNetworkedId;
        static readonly NetworkingPlayer localPlayer = new NetworkingPlayer(0);

        // Null while offline; the multiplayer side sets it when hosting or connecting.
        public static NetWorker PrimarySocket { get; internal set; }

        // Hosting, joining and LAN discovery are the multiplayer issue's; offline play never calls them.
        public static NetWorker Host(ushort port)
        {
            throw new NotSupportedException("Forge stand-in: hosting is not written yet");
        }

        public static NetWorker Connect(string host, ushort port)
        {
            throw new NotSupportedException("Forge stand-in: connecting is not written yet");
        }

        public static void LanDiscovery(ushort port, Action<string> found)
        {
            throw new NotSupportedException("Forge stand-in: LAN discovery is not written yet");
        }

        public static void Instantiate(GameObject prefab, Vector3 position, Quaternion rotation, NetworkReceivers receivers,
            Action<SimpleNetworkedMonoBehavior> callback = null)
        {
            // Offline: a local clone owned by the local player (id 0).
            GameObject clone = (GameObject)Object.Instantiate(prefab, position, rotation);
            SimpleNetworkedMonoBehavior[] behaviours = clone.GetComponentsInChildren<SimpleNetworkedMonoBehavior>(true);
            foreach (SimpleNetworkedMonoBehavior behaviour in behaviours)
                behaviour.NetworkSetup(PrimarySocket, ++lastNetworkedId, 0);
            if (callback != null && behaviours.Length > 0)
                callback(behaviours[0]);
        }

        public static void Destroy(SimpleNetworkedMonoBehavior behaviour)
        {
            if (behaviour == null)
                return;
            Object.Destroy(behaviour.gameObject);
        }

        public static void Disconnect()
        {
            PrimarySocket = null;
        }

        public static void ChangeClientScene(NetWorker socket, string sceneName)
        {
            // Offline there are no clients to move.
        }

        // Every RPC goes through here. Offline the local peer is every receiver except Others.
        internal static void RPC(SimpleNetworkedMonoBehavior target, string methodName, NetworkReceivers receivers, object[] args)
        {
            if (args == null)
                args = new object[0];
            if (receivers == NetworkReceivers.Others || receivers == NetworkReceivers.OthersBuffered)
                return;
            Invoke(target, methodName, args, localPlayer);
        }

        static void Invoke(SimpleNetworkedMonoBehavior target, string methodName, object[] args, NetworkingPlayer sender)
        {
            MethodInfo method = FindRPC(target.GetType(), methodName, args);
            if (method == null)
                throw new MissingMethodException(target.GetType().Name, methodName + " ([BRPC] with " + args.Length + " matching arguments)");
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
    }
}
