// Stand-in for Forge Networking classic's NetworkedMonoBehavior: the owner's position and rotation
// reach the other peers, whose copies move toward them by lerpT a frame.
using UnityEngine;

namespace BeardedManStudios.Network
{
    public class NetworkedMonoBehavior : SimpleNetworkedMonoBehavior
    {
        public float lerpT = 0.25f;
        public bool isPlayer;

        [NetSync] Vector3 ownerPosition;
        [NetSync] Quaternion ownerRotation;
        [NetSync] bool ownerPlaced;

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
            {
                ownerPosition = transform.position;
                ownerRotation = transform.rotation;
                ownerPlaced = true;
                OwnerUpdate();
            }
            else if (ownerPlaced)
            {
                transform.position = Vector3.Lerp(transform.position, ownerPosition, lerpT);
                transform.rotation = Quaternion.Slerp(transform.rotation, ownerRotation, lerpT);
            }
        }
    }
}
