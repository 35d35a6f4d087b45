// Stand-in for Forge Networking classic's NetworkedMonoBehavior.
namespace BeardedManStudios.Network
{
    public class NetworkedMonoBehavior : SimpleNetworkedMonoBehavior
    {
        public float lerpT = 0.25f;
        public bool isPlayer;

        public void ChangeOwner(ulong newOwnerId)
        {
            OwnerId = newOwnerId;
            if (OwningNetWorker == null || !OwningNetWorker.Connected)
                return;
            object[] message = { Kind.Owner, NetworkedId, newOwnerId };
            OwningNetWorker.Send(message);
            OwningNetWorker.Keep(message, NetworkReceivers.Others);
        }

        protected virtual void OwnerUpdate()
        {
        }

        internal override void NetworkFrame()
        {
            if (IsOwner)
                OwnerUpdate();
        }
    }
}
