// The level scenes "game_level0".. (one per SceneStats in the game's data; the scripts take the level
// number from the name): the GameManager with its game screens and HUD, notifications, experience,
// music, the camera, the ground, the spawn points and the PlayerSpawner with its directors and player
// models. Skeletons with blank art, only what the scripts look up.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using B = Host.Build;
using static Host.Build;
using ST = UIScreen.UIScreenType;

namespace Host.Scenes
{
    public static class Level
    {
        public const string Prefix = "game_level";
        static GameManager gm;

        public static void Register()
        {
            for (int i = 0; i < Prefabs.Data.scenesStats.Length; i++) Engine.RegisterScene(Prefix + i, Build);
        }

        // The mode a level forces, set on its level button as the inspector would; null plays the
        // mode chosen in the menu.
        public static string ForcedMode(int level) => level == 0 ? "training" : level == 3 ? "singleAssault" : null;

        public static void Build()
        {
            B.Go("EventSystem", null, typeof(EventSystem));
            BaseHealthSliders();

            GameObject root = B.Ui("GameManager", null, typeof(Canvas));
            gm = root.AddComponent<GameManager>();
            // Escape (the back key) pauses: GameManager goes to its default screen.
            gm.defaultScreen = ST.GamePauseUI;
            Transform r = root.transform;
            UIScreenGame hud = Screen<UIScreenGame>("GameMainUI", r, ST.GameMainUI);
            Hud(hud);
            HudScreenButtons(hud);
            PauseScreen(r);
            RespawnScreen(r, "GameRespawnUIPVE", ST.GameRespawnUIPVE);
            TutorialScreen(r);
            CrystalsScreen(r, "GameGetCrystalsUI", ST.GameGetCrystalsUI, "NoCrystalsText");
            // The free videos left, which GameManager counts down after each, and the way to no ads.
            Transform ad = CrystalsScreen(r, "GameGetCrystalsAdUI", ST.GameGetCrystalsAdUI, "GetCrystalsTitleText");
            B.Label("AdCount", ad, "3");
            Labelled("btnNoAd", ad.parent, "NoAdsText", gm, "ChangeMode", ST.GameNoAdUI);
            Back(Panel(Screen<UIScreenSimple>("GameNoAdUI", r, ST.GameNoAdUI), "NoAdsTitleText"));
            OrbitalSupportScreen(r);
            Screen<UIScreenSimple>("GameLoginUI", r, ST.GameLoginUI);
            UIScreenRespawn mp = RespawnScreen(r, "GameRespawnUI", ST.GameRespawnUI, "RespawnPlayerPVP");
            // The cooldown runs on the manager, which stays active while the screen is hidden.
            RespawnUi respawnUi = root.AddComponent<RespawnUi>();
            respawnUi.respawnButton = mp.respawnButton;
            respawnUi.cooldownSlider = B.Ui("CooldownSlider", mp.transform.GetChild(0)).AddComponent<Slider>();
            GameOverScreen(r);
            MissionCompleteScreen(r);
            B.Ui("ScreenFlash", r, typeof(Image), typeof(ScreenFlash));

            // The player's level and experience, which kills add to.
            GameObject exp = B.Ui("ExpPanel", r);
            ExperienceVisualizer ev = exp.AddComponent<ExperienceVisualizer>();
            ev.rankSprites = new[] { new Sprite { name = "Rank" } };
            ev.rankText1 = B.Label("RankText", exp.transform, "1");
            ev.xpText = B.Label("XpText", exp.transform, "0/0");

            Notifications.Build(null);
            // The rewarded video's AdManager and the consent it asks for, as in the menu.
            B.Go("AdManager", null, typeof(AdManager));
            Menu.Consent();

            GameObject cam = B.Go("Main Camera", null, typeof(Camera));
            cam.tag = "MainCamera";
            B.Go("AudioListener", cam.transform, typeof(AudioListener));
            cam.AddComponent<CameraFollow>();
            GameObject music = B.Go("MusicManager", null);
            MusicManager mm = music.AddComponent<MusicManager>();
            mm.regularMusic = B.Go("RegularMusic", music.transform).AddComponent<AudioSource>();
            mm.intenceMusic = B.Go("IntenceMusic", music.transform).AddComponent<AudioSource>();

            GameObject ground = B.Go("Ground", null, typeof(BoxCollider));
            ground.GetComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);
            ground.transform.position = new Vector3(0f, -0.5f, 0f);
            B.Go("PlayerSpawnPosPVE", null).transform.position = new Vector3(0f, 0f, -5f);
            B.Go("PlayerSpawnPosAssault", null).transform.position = new Vector3(0f, 0f, -10f);
            // The enemies' spawn points, shared with PVP's player spawns.
            foreach (Vector3 p in new[] { new Vector3(-15f, 0f, 15f), new Vector3(15f, 0f, 15f), new Vector3(0f, 0f, 20f) })
            {
                GameObject point = B.Go("Respawn", null);
                point.tag = "Respawn";
                point.transform.position = p;
            }
            BasePositions();

            PlayerSpawner spawner = B.Go("PlayerSpawner", null).AddComponent<PlayerSpawner>();
            spawner.directorPVE = Prefabs.DirectorPrefab("DirectorPVE");
            spawner.directorAssault = Prefabs.DirectorPrefab("DirectorAssault");
            spawner.directorTraining = Prefabs.DirectorPrefab("DirectorTraining");
            spawner.directorPVP = Prefabs.DirectorPrefab("DirectorPVP");
            spawner.directorDemo = Prefabs.DirectorPrefab("DirectorDemo");
            spawner.models = Prefabs.PlayerModels();
            Networked(r, spawner);
            Settings.Level(gm);
            gm = null;
        }

        // A networked match's pieces: StartGame (a client that is not on the host's scene joins it
        // again), the players' score counters the host spawns and the kill feed under the screens.
        static void Networked(Transform r, PlayerSpawner spawner)
        {
            B.StartGame();
            spawner.scoreCounter = Prefabs.ScoreCounter();
            B.Ui("KillFeed", r).AddComponent<NetworkMsgVisualizer>().killMessagePrefab = Prefabs.KillMessage();
        }

        // The HUD: the sliders, buttons and texts ObjectFinder, ScoreManager and GameManager find.
        static void Hud(UIScreenGame hud)
        {
            Transform h = hud.transform;
            hud.gameAdditionalUI = B.Ui("AdditionalUI", h);
            // The units' bars beside the HUD, not in it (the HUD only switches their canvas off when
            // it goes): units fight on under the respawn screen, and a bar shows each change by a
            // coroutine, which an object hidden with the HUD could not start.
            hud.HealthBarsCanvas = HealthSliderTagged("HealthBarsCanvas", h.parent).AddComponent<Canvas>();
            HealthSliderTagged("TextCanvasPanel", h);
            ScreenHealthSlider("PlayerHealthSlider", h);
            Transform extra = hud.gameAdditionalUI.transform;
            B.Label("ScoreText", extra, "0");
            B.Label("CrystalCoutText", extra, "0");

            // The player's controls, wired to ButtonsListener as the inspector would: the slot buttons
            // (1 primary, 2 energy, 3 explosive), the ability buttons and the hold-to-fire button.
            ButtonsListener listener = hud.gameObject.AddComponent<ButtonsListener>();
            Controls(hud, listener);
            Transform weapons = B.Ui("WeaponButtons", h).transform;
            int slot = 0;
            foreach (WeaponManager.WeaponType type in new[] { WeaponManager.WeaponType.Primary, WeaponManager.WeaponType.Energy, WeaponManager.WeaponType.Explosive })
            {
                Transform b = B.Button("btn" + type, weapons, listener, "PlayerWeaponChange", ++slot).transform;
                b.gameObject.AddComponent<WeaponButtonHelper>().weaponType = type;
                B.Label("Text", b, "");
                B.Ui("CooldownImage", b, typeof(Image));
                B.Ui("ActiveImage", b, typeof(Image));
                B.Ui("ErrorImage", b, typeof(Image), typeof(CanvasGroup));
            }
            // Ability buttons: the number in the name is the ShooterSpecial slot (1 drone, 2 class, 3 melee).
            for (int i = 1; i <= 3; i++)
            {
                Transform b = FlashButton("btnSpecial" + i, weapons);
                b.GetComponent<Button>().onClick.AddPersistentListener(listener, "PlayerWeaponSpecialFire", i);
                b.gameObject.AddComponent<WeaponSpecialButtonHelper>();
                B.Label("Text", b, "");
            }
            Transform orbital = FlashButton("btnOrbitalSupport", extra);
            OrbitalSupportButtonHelper helper = orbital.gameObject.AddComponent<OrbitalSupportButtonHelper>();
            orbital.GetComponent<Button>().onClick.AddPersistentListener(helper, "CallOrbitalSupport");
        }

        // The hold-to-fire button and the drone mode button (the joysticks and the look pad are the
        // control sets Settings.Level adds).
        static void Controls(UIScreenGame hud, ButtonsListener listener)
        {
            EventTrigger fire = B.Ui("btnFire", hud.transform, typeof(Image)).AddComponent<EventTrigger>();
            fire.transform.localPosition = new Vector3(760f, -90f, 0f); // right, above the look joystick
            foreach (EventTriggerType type in new[] { EventTriggerType.PointerDown, EventTriggerType.PointerUp })
            {
                var entry = new EventTrigger.Entry { eventID = type };
                entry.callback.AddPersistentListener(listener, "PlayerWeaponFireAuto", type == EventTriggerType.PointerDown);
                fire.triggers.Add(entry);
            }

            Transform drones = B.Button("btnDroneMode", hud.transform).transform;
            DroneModeControl mode = drones.gameObject.AddComponent<DroneModeControl>();
            mode.flashImage = B.Ui("FlashImage", drones, typeof(Image), typeof(CanvasGroup)).GetComponent<Image>();
            mode.defenciveImage = B.Ui("DefenciveImage", drones).AddComponent<Image>();
            mode.offenciveImage = B.Ui("OffenciveImage", drones).AddComponent<Image>();
        }

        static void ScreenHealthSlider(string name, Transform parent)
        {
            GameObject s = HealthSliderTagged(name, parent);
            s.AddComponent<Slider>();
            s.AddComponent<HealthSliderScreen>();
        }

        // The bases' health sliders, on a canvas of their own made before the GameManager: they wake
        // (and find their Slider) before its ObjectFinder hides them until a base asks for its slider,
        // and they show whichever screen is up.
        static void BaseHealthSliders()
        {
            Transform canvas = B.Ui("BaseHealthBars", null, typeof(Canvas)).transform;
            ScreenHealthSlider("AllyBaseHealthSlider", canvas);
            ScreenHealthSlider("EnemyBaseHealthSlider", canvas);
        }

        // Where DirectorAssault places the bases (found by name): the ally's behind the player's assault
        // spawn, the enemy's across the field, facing it.
        static void BasePositions()
        {
            B.Go("BaseSpawnPos1", null).transform.position = new Vector3(0f, 0f, -20f);
            Transform enemy = B.Go("BaseSpawnPos2", null).transform;
            enemy.position = new Vector3(0f, 0f, 40f);
            enemy.rotation = Quaternion.Euler(0f, 180f, 0f);
        }

        static GameObject HealthSliderTagged(string name, Transform parent)
        {
            GameObject go = B.Ui(name, parent);
            go.tag = "HealthSlider";
            return go;
        }

        // A HUD button with the cooldown fill and the flash and error images its helper fades.
        static Transform FlashButton(string name, Transform parent)
        {
            Transform b = B.Button(name, parent).transform;
            B.Ui("CooldownImage", b, typeof(Image));
            B.Ui("FlashImage", b, typeof(Image), typeof(CanvasGroup));
            B.Ui("ErrorImage", b, typeof(Image), typeof(CanvasGroup));
            return b;
        }

        // The match timer GameManager shows in a timed level and, beside the crystal count, the button
        // to the free-crystal video (the pause button is the settings' part, Settings.Level).
        static void HudScreenButtons(UIScreenGame hud)
        {
            B.Label("TimerText", B.Ui("TimerGroup", hud.transform).transform, "0:00");
            B.Button("btnGetCrystals", hud.gameAdditionalUI.transform, gm, "ChangeMode", ST.GameGetCrystalsAdUI);
        }

        // Pause (UIScreenPause slows time; the screen the game goes back to restores it): its title and
        // restart; Settings.Level adds resume, settings and exit.
        static void PauseScreen(Transform r)
        {
            Transform p = Screen<UIScreenPause>("GamePauseUI", r, ST.GamePauseUI).transform;
            Key("PauseText", p);
            Labelled("btnRestart", p, "RestartText", gm, "restart");
        }

        // The tutorial: TutorialUIManager shows its first panel not yet seen; each panel's button marks it seen.
        static void TutorialScreen(Transform r)
        {
            Transform p = B.Ui("AdaptivePanel", Screen<UIScreenTutorial>("GameTutorialUI", r, ST.GameTutorialUI).transform).transform;
            TutorialUIManager tm = B.Ui("TutorialUIManager", p).AddComponent<TutorialUIManager>();
            tm.orbitalSupportTutorial = Tutorial(tm, "OrbitalSupportTutorial");
            tm.supportDroneTutorial = Tutorial(tm, "SupportDroneTutorial");
            tm.supportDroneModeTutorial = Tutorial(tm, "SupportDroneModeTutorial");
            tm.specialAbilityTutorial = Tutorial(tm, "SpecialAbilityTutorial");
            tm.weaponSelectTutorial = Tutorial(tm, "WeaponSelectTutorial");
            tm.cameraModeTutorial = Tutorial(tm, "CameraModeTutorial");
            tm.meleeTutorial = Tutorial(tm, "MeleeTutorial");
        }

        // A tutorial panel, named by the PlayerPrefs key that remembers it (saved active, so its texts are translated).
        static GameObject Tutorial(TutorialUIManager tm, string key)
        {
            Transform t = B.Ui(key, tm.transform).transform;
            Key(key + "Text", t);
            Labelled("btnOk", t, "OkText", tm, "TutorialFinished", key);
            return t.gameObject;
        }

        // A screen offering a crystal for the rewarded video; answers the button's transform.
        static Transform CrystalsScreen(Transform r, string name, ST type, string title)
        {
            Transform p = Panel(Screen<UIScreenSimple>(name, r, type), title);
            Button ad = Labelled("btnWatchAd", p, "WatchAdText", gm, "ShowAd", "rewarded");
            Back(p);
            return ad.transform;
        }

        // Orbital support: each help costs a crystal (without one, GameManager opens GameGetCrystalsUI).
        static void OrbitalSupportScreen(Transform r)
        {
            Transform p = Panel(Screen<UIScreenSimple>("GameOrbitalSupportUI", r, ST.GameOrbitalSupportUI), "OrbitalSupportTitleText");
            Labelled("btnRepair", p, "RepairText", gm, "Repair");
            Labelled("btnAmmoPack", p, "AmmoPackText", gm, "RecieveAmmoPack");
            Back(p);
        }

        static void MissionCompleteScreen(Transform r)
        {
            UIScreenMissionComplete s = Screen<UIScreenMissionComplete>("GameMissionCompleteUI", r, ST.GameMissionCompleteUI);
            Transform p = Panel(s, "MissionCompleteTitleText");
            s.unlockBonusText = B.Label("UnlockBonusText", p, "");
            Labelled("btnContinue", p, "ContinueText", gm, "ChangeMode", ST.GameMainUI);
            Labelled("btnExit", p, "ExitText", gm, "exit");
        }

        // A respawn screen: the button that spawns the player, and the respawns left where PVE counts them.
        static UIScreenRespawn RespawnScreen(Transform r, string name, ST type, string respawn = "RespawnPlayer")
        {
            UIScreenRespawn s = Screen<UIScreenRespawn>(name, r, type);
            Transform p = B.Ui("AdaptivePanel", s.transform).transform;
            if (type == ST.GameRespawnUIPVE) s.respawnsLeftCount = B.Label("RespawnsLeftCount", p, "");
            s.respawnButton = Labelled("btnRespawn", p, "RespawnText", gm, respawn);
            s.activateRespawnButtonOnStart = type == ST.GameRespawnUIPVE;
            // The loadout set to respawn with; EquipmentSetManager writes "Set N" into each label.
            ToggleGroup group = B.Ui("SetsPanel", p).AddComponent<ToggleGroup>();
            EquipmentSetManager sets = group.gameObject.AddComponent<EquipmentSetManager>();
            sets.toggleSet0 = Menu.SetToggle("toggleSet0", group);
            sets.toggleSet1 = Menu.SetToggle("toggleSet1", group);
            sets.toggleSet2 = Menu.SetToggle("toggleSet2", group);
            return s;
        }

        static void GameOverScreen(Transform r)
        {
            UIScreenGameOver s = Screen<UIScreenGameOver>("GameOverUI", r, ST.GameOverUI);
            Transform p = B.Ui("AdaptivePanel", s.transform).transform;
            s.winnerPanel = Key("WinText", p).gameObject;
            s.looserPanel = Key("LoseText", p).gameObject;
            B.Label("GameOverScoreText", p, "0");
            s.rewardGroup = B.Ui("RewardGroup", p);
            s.rewardText = B.Label("RewardText", s.rewardGroup.transform, "");
            Transform buttons = B.Ui("ButtonsGroup", p).transform;
            s.restartButton = Labelled("btnRestart", buttons, "RestartText", gm, "restart").gameObject;
            B.Button("btnShare", buttons, gm, "Share");
            B.Button("btnLeaderboard", buttons, gm, "ShowLeaderboard");
            Labelled("btnRate", buttons, "RateText", gm, "Rate");
            Labelled("btnExit", buttons, "ExitText", gm, "exit");
        }

        // A screen's AdaptivePanel with its title.
        static Transform Panel(UIScreen s, string title)
        {
            Transform p = B.Ui("AdaptivePanel", s.transform).transform;
            Key(title, p);
            return p;
        }

        // Back to the game (ChangeMode(Previous) does not go back twice).
        static Button Back(Transform parent) => Labelled("btnBack", parent, "BackText", gm, "ChangeMode", ST.GameMainUI);
    }
}
