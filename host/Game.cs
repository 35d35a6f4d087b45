// Starts the game as Unity would: registers every scene builder and prefab, starts the local time
// server the game asks, and loads the first scene. Shared by the host program and the tests.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Host
{
    public static class Game
    {
        // Game time the host runs before it reads the first command.
        public const float SettleSeconds = 1f;

        // Where the game's TimeManager asks for the time (the local time server stand-in).
        public static string TimeServerUrl;

        // The port StartGame hosts and joins on, when --port gives one (0: StartGame's own).
        public static ushort Port;

        static bool running;

        public static void Start(string prefsFile)
        {
            Engine.Reset(prefsFile);
            GooglePlayGames.PlayGamesPlatform.StandInReset(prefsFile + ".saves");
            if (TimeServerUrl == null) TimeServerUrl = global::TimeServer.Start(0);
            Prefabs.Register();
            Engine.RegisterScene("boot", Scenes.Boot.Build);
            Engine.RegisterScene("menu", Scenes.Menu.Build);
            Scenes.Level.Register();
            Engine.RegisterScene(Scenes.Lobby.Name, Scenes.Lobby.Build);
            SceneManager.LoadScene("boot");
            running = true;
        }

        // Quits as Unity does: every object gets OnDisable and OnDestroy, then PlayerPrefs are saved.
        // A game already quit has nothing left to save.
        public static void Stop()
        {
            if (!running) return;
            running = false;
            foreach (GameObject root in Engine.Roots()) Object.DestroyImmediate(root);
            PlayerPrefs.Save();
        }
    }
}
