// The "lobby" scene, where the players of a networked match wait (StartGame loads it on hosting and
// joining): an arena like a level's (Level.Build: GameManager with its HUD and screens, camera,
// ground, spawn points, PlayerSpawner), where each player walks until the host starts the match,
// and GameManager's GameLobbyUI panel: the mode's panel (GameModePanelHelper), the player count
// (PlayerSpawner writes "PlayerCountText") and the host's start button (StartGameButton), which
// takes everyone into the saved "Selected_scene".
using UnityEngine;
using UnityEngine.UI;
using B = Host.Build;
using static Host.Build;

namespace Host.Scenes
{
    public static class Lobby
    {
        public const string Name = "lobby";

        public static void Build()
        {
            Level.Build();
            Transform lobby = B.Ui("GameLobbyUI", GameObject.Find("GameManager").transform).transform;

            // One panel a mode, named by the mode PlayerSpawner hands GameModePanelHelper.
            GameModePanelHelper modes = B.Ui("GameModePanel", lobby).AddComponent<GameModePanelHelper>();
            modes.modePanels = new[] { ModePanel(modes, "PVE", "CoopBannerText"), ModePanel(modes, "PVP", "DeathmatchBannerText"), ModePanel(modes, "Assault", "AssaultBannerText") };

            Transform count = B.Ui("PlayerCountPanel", lobby).transform;
            Key("PlayersText", count);
            B.Label("PlayerCountText", count, ": 1");

            // The host's button (hidden on the clients, and until the host's spawner is on the network).
            StartGameButton start = B.Ui("StartGamePanel", lobby).AddComponent<StartGameButton>();
            Button button = Labelled("btnStartGame", start.transform, "StartGameText", GameObject.Find("PlayerSpawner").GetComponent<PlayerSpawner>(), "ChangeServerScene");
            start.sgButton = button.gameObject;
            start.sgButton.SetActive(false);
        }

        static GameObject ModePanel(GameModePanelHelper modes, string mode, string key) => Key(key, B.Ui(mode, modes.transform).transform).transform.parent.gameObject;
    }
}
