// Stand-in for Forge Networking classic's NetWorker, NetworkingPlayer, NetworkingManager and event delegates.
using System.Collections.Generic;

namespace BeardedManStudios.Network
{
    public delegate void BasicEvent();

    public delegate void PlayerConnectionEvent(NetworkingPlayer player);

    public class NetWorker
    {
        public bool IsServer { get; protected set; }
        public bool Connected { get; protected set; }
        public NetworkingPlayer Me { get; protected set; }
        public List<NetworkingPlayer> Players { get; } = new List<NetworkingPlayer>();

        public event BasicEvent connected;
        public event PlayerConnectionEvent playerConnected;
        public event PlayerConnectionEvent playerDisconnected;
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

    public class NetworkingManager
    {
        public static NetworkingManager Instance { get; } = new NetworkingManager();
        public static NetWorker Socket { get { return Networking.PrimarySocket; } }
        public NetWorker OwningNetWorker { get { return Networking.PrimarySocket; } }
    }
}
