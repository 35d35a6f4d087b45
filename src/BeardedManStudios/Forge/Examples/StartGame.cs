using BeardedManStudios.Network;
using UnityEngine;

namespace BeardedManStudios.Forge.Examples
{
	/// <summary>
	/// Hosts a match or joins one found on the local network; either side then waits in the lobby,
	/// from where the host's PlayerSpawner takes everyone into the "Selected_scene" in the saved
	/// "GameMode". Put in each scene whose scripts look it up (menu, lobby, match scenes).
	/// </summary>
	public class StartGame : MonoBehaviour
	{
		const string lobbyScene = "lobby";

		public ushort port = 15937;

		// The host this client joined, kept across scene loads for ConnectToServerAgain.
		static string serverAddress;

		public void StartServer()
		{
			LoadWhenConnected(Networking.Host(port), lobbyScene);
		}

		public void StartClientLan()
		{
			Networking.LanDiscovery(port, (address) =>
			{
				if (address == null)
					Debug.Log("No game found on the local network");
				else
					Join(address, lobbyScene);
			});
		}

		// The client left the host's previous scene; it joins the same host again in sceneName.
		public void ConnectToServerAgain(string sceneName)
		{
			Join(serverAddress, sceneName);
		}

		void Join(string address, string sceneName)
		{
			serverAddress = address;
			LoadWhenConnected(Networking.Connect(address, port), sceneName);
		}

		static void LoadWhenConnected(NetWorker socket, string sceneName)
		{
			if (socket.Connected)
				SceneLoader.LoadLevel(sceneName);
			else
				socket.connected += delegate () { SceneLoader.LoadLevel(sceneName); };
		}
	}
}
