// Stand-in for Forge Networking classic's SimpleNetworkedMonoBehavior and its BRPC and NetSync attributes.
using System;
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
        public ulong OwnerId { get; protected set; }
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
            NetworkStart();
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
