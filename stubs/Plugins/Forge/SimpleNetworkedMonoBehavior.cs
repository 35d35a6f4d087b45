// Stand-in for Forge Networking classic's SimpleNetworkedMonoBehavior and its BRPC and NetSync attributes.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace BeardedManStudios.Network
{
    [AttributeUsage(AttributeTargets.Method)]
    public class BRPC : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class NetSync : Attribute
    {
        public enum Interpolate
        {
            True,
            False
        }

        public readonly Interpolate interpolate;

        public NetSync(Interpolate interpolate = Interpolate.True)
        {
            this.interpolate = interpolate;
        }
    }

    public class SimpleNetworkedMonoBehavior : MonoBehaviour
    {
        public ulong NetworkedId { get; private set; }
        public ulong OwnerId { get; protected internal set; }
        public NetWorker OwningNetWorker { get; private set; }
        public NetworkingPlayer CurrentRPCSender { get; internal set; }

        // Offline the local player owns everything.
        public bool IsOwner
        {
            get
            {
                return Networking.PrimarySocket == null
                    || (OwningNetWorker != null && OwningNetWorker.Me != null && OwningNetWorker.Me.NetworkId == OwnerId);
            }
        }

        protected virtual void NetworkStart()
        {
        }

        protected virtual void OnApplicationQuit()
        {
        }

        public void RPC(string methodName, NetworkReceivers receivers, params object[] args)
        {
            Networking.RPC(this, methodName, receivers, args);
        }

        public void RPC(string methodName, params object[] args)
        {
            Networking.RPC(this, methodName, NetworkReceivers.All, args);
        }

        internal void NetworkSetup(NetWorker socket, ulong networkedId, ulong ownerId)
        {
            OwningNetWorker = socket;
            NetworkedId = networkedId;
            OwnerId = ownerId;
            if (socket != null)
            {
                Networking.Register(this);
                NetworkedMonoBehavior networked = this as NetworkedMonoBehavior;
                if (socket.IsServer && networked != null && networked.isPlayer)
                {
                    // A player's object: the server's player entry for its owner points at it.
                    NetworkingPlayer owner = socket.Players.Find(p => p.NetworkId == ownerId);
                    if (owner != null)
                        owner.PlayerObject = this;
                }
            }
            NetworkStart();
        }

        // ---- [NetSync] fields: the owner sends those that changed since it last sent them ----

        static readonly Dictionary<Type, FieldInfo[]> syncFields = new Dictionary<Type, FieldInfo[]>();
        readonly Dictionary<string, object> synced = new Dictionary<string, object>();

        static FieldInfo[] SyncFields(Type type)
        {
            FieldInfo[] fields;
            if (syncFields.TryGetValue(type, out fields))
                return fields;
            var found = new List<FieldInfo>();
            for (Type t = type; t != typeof(SimpleNetworkedMonoBehavior); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsDefined(typeof(NetSync), true))
                        found.Add(f);
            return syncFields[type] = found.ToArray();
        }

        internal void SendSync()
        {
            var message = new List<object> { Kind.Sync, NetworkedId };
            foreach (FieldInfo f in SyncFields(GetType()))
            {
                object value = f.GetValue(this), last;
                if (synced.TryGetValue(f.Name, out last) && Equals(last, value))
                    continue;
                synced[f.Name] = value;
                message.Add(f.Name);
                message.Add(value);
            }
            if (message.Count == 2)
                return;
            object[] sent = message.ToArray();
            OwningNetWorker.Send(sent);
            OwningNetWorker.Keep(sent, NetworkReceivers.Others);
        }

        internal void ApplySync(object[] message)
        {
            if (IsOwner)
                return;
            FieldInfo[] fields = SyncFields(GetType());
            for (int i = 2; i + 1 < message.Length; i += 2)
            {
                FieldInfo f = Array.Find(fields, x => x.Name == (string)message[i]);
                if (f != null)
                    f.SetValue(this, synced[f.Name] = message[i + 1]);
            }
        }

        // The per-frame hook: LateUpdate, since src subclasses declare Awake, Start and Update
        // (the most-derived declaration is the one the engine calls) but none declares LateUpdate.
        private void LateUpdate()
        {
            NetworkFrame();
        }

        internal virtual void NetworkFrame()
        {
        }
    }
}
