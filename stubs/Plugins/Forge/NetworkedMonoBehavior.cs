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
