// The "menu" scene: MenuManager with its screens and dialogs, the singletons it starts, ads, consent,
// camera and time manager; skeletons with blank art, only what the scripts look up.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using B = Host.Build;
using static Host.Build;
using ST = UIScreen.UIScreenType;

namespace Host.Scenes
{
    public static partial class Menu
    {
        static MenuManager mm;
        static ButtonsListener listener;
        static Button adButton;

        public static void Build()
        {
            B.Go("EventSystem", null, typeof(EventSystem));
            armoryDemo = ArmoryPreview();

            GameObject root = B.Ui("MenuManager", null, typeof(Canvas), typeof(AudioSource));
            mm = root.AddComponent<MenuManager>();
            mm.defaultScreen = ST.MenuMainUI;
            Transform r = root.transform;

            MainScreen(r);
            LevelSelectScreen(r, "LevelSelectUI", ST.MenuLevelSelectUI);
            LevelSelectScreen(r, "LevelSelectUIMp", ST.MenuLevelSelectUIMp);
            ArmoryScreen(r);
            SettingsScreen(r);
            LoginScreen(r);
            Transform dialogs = B.Ui("DialogsUI", r).transform;
            MultiplayerScreen(r, dialogs);
            SimpleScreen(r, "SupportUI", ST.MenuSupportUI, "SupportTitleText");
            SimpleScreen(r, "NoAdUI", ST.MenuNoAdUI, "NoAdsTitleText");
            Shops(r);
            mm.exitDialogPanel = Dialog<UISingleScreenBase>("ExitDialog", dialogs, "ExitDialogText");
            Labelled("btnYes", mm.exitDialogPanel.transform.GetChild(0), "YesText", mm, "Exit");
            mm.myClientDepricatedPanel = Dialog<UISingleScreenBase>("MyClientDepricatedDialog", dialogs, "ClientDepricatedText");
            mm.serverDepricatedPanel = Dialog<UISingleScreenBase>("ServerDepricatedDialog", dialogs, "ServerDepricatedText");
            mm.updateDialogPanel = Dialog<UISingleScreenBase>("UpdateDialog", dialogs, "UpdateDialogText");

            adButton.onClick.AddPersistentListener(B.Go("AdManager", null, typeof(AdManager)).GetComponent<AdManager>(), "ShowVideoAds");
            Consent();
            // The notices: data saved to the cloud, a failed Google Play sign-in, a new level, and the
            // crystals the free offer gives (its button calls the manager's int overload, as the inspector does).
            r.Find("ShopsUI/GetCrystalsUI/AdaptivePanel/Content/Animation/ShopElemFree").GetComponent<Button>().onClick
                .AddPersistentListener(Notifications.Build(null), "ShowNotificationInstance", NotificationsManager.NotificationType.PlusCrystal);

            // The battle behind the screens: the spawner takes the "demo" mode in the menu, spawns
            // DirectorDemo and the autopilot player (respawned by the armory's set switch and model
            // change) at PlayerSpawnPosPVE, and the director's enemies come from the Respawn points.
            // Away from the armory's preview at the origin.
            PlayerSpawner spawner = B.Go("PlayerSpawner", null).AddComponent<PlayerSpawner>();
            spawner.directorPVE = Prefabs.DirectorPrefab("DirectorPVE");
            spawner.directorAssault = Prefabs.DirectorPrefab("DirectorAssault");
            spawner.directorTraining = Prefabs.DirectorPrefab("DirectorTraining");
            spawner.directorPVP = Prefabs.DirectorPrefab("DirectorPVP");
            spawner.directorDemo = Prefabs.DirectorPrefab("DirectorDemo");
            spawner.models = Prefabs.PlayerModels();
            spawner.scoreCounter = Prefabs.ScoreCounter();
            GameObject ground = B.Go("Ground", null, typeof(BoxCollider));
            ground.GetComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);
            ground.transform.position = new Vector3(0f, -0.5f, 40f);
            B.Go("PlayerSpawnPosPVE", null).transform.position = new Vector3(0f, 0f, 30f);
            foreach (Vector3 p in new[] { new Vector3(-15f, 0f, 50f), new Vector3(15f, 0f, 50f), new Vector3(0f, 0f, 55f) })
            {
                GameObject point = B.Go("Respawn", null);
                point.tag = "Respawn";
                point.transform.position = p;
            }
            GameObject armoryPos = B.Go("ArmoryCameraPosition", null);
            armoryPos.transform.position = new Vector3(0f, 2f, -6f);
            GameObject cam = B.Go("Main Camera", null, typeof(Camera));
            cam.tag = "MainCamera";
            B.Go("AudioListener", cam.transform, typeof(AudioListener));
            CameraMenu camMenu = cam.AddComponent<CameraMenu>();
            camMenu.armoryCameraPosition = armoryPos.transform;
            // Top-down (third person off): above and behind the player, looking down at it.
            camMenu.menuCamOffset = new Vector3(0f, 12f, -8f);
            camMenu.menuCamRotationAngles = new Vector3(55f, 0f, 0f);

            B.Go("TimeManager", null).AddComponent<TimeManager>().timeServerUrl = Host.Game.TimeServerUrl;
            B.StartGame();
            mm = null;
            listener = null;
            adButton = null;
        }

        static void MainScreen(Transform r)
        {
            Transform p = B.Ui("AdaptivePanel", Screen<UIScreenSimple>("MenuUI", r, ST.MenuMainUI).transform).transform;
            Labelled("ButtonMoreGames", p, "MoreGamesText", mm, "ShowMoreGames");

            Transform up = B.Ui("UpperButtonsPanel", p).transform;
            Labelled("btnSupport", up, "SupportText", mm, "ChangeMode", ST.MenuSupportUI);
            Labelled("btnLeaderboard", up, "LeaderboardText", mm, "ShowLeaderboard");
            Labelled("btnGooglePlay", up, "GooglePlayText", mm, "ShowGPLoginDialog");
            Labelled("btnNoAd", up, "NoAdsText", mm, "ChangeMode", ST.MenuNoAdUI);
            Labelled("btnSettings", up, "SettingsText", mm, "ChangeMode", ST.MenuSettingsUI);

            Transform low = B.Ui("LowerButtonsPanel", p).transform;
            Labelled("btnMultiplayer", low, "MultiplayerText", mm, "ChangeMode", ST.MenuMultiplayerUI);
            Labelled("btnArmory", low, "ArmoryText", mm, "ChangeMode", ST.MenuArmoryUI);
            Button single = Labelled("btnSingleplayer", low, "SingleplayerText", mm, "set_GameMode", "single");
            single.onClick.AddPersistentListener(mm, "ChangeMode", ST.MenuLevelSelectUI);

            // The player's crystals and level: CrystalsManager writes "CrystalCoutText" (sic).
            Transform top = B.Ui("TopPanel", p).transform;
            Transform crystals = B.Ui("CrystalsPanel", top).transform;
            B.Label("CrystalCoutText", crystals, "0");
            Labelled("btnGetCrystals", crystals, "GetCrystalsText", mm, "ShowGetCrystalsScreen");
            GameObject exp = B.Ui("ExpPanel", top);
            ExperienceVisualizer ev = exp.AddComponent<ExperienceVisualizer>();
            ev.rankSprites = new[] { new Sprite { name = "Rank" } };
            ev.rankText1 = B.Label("RankText", exp.transform, "1");
            ev.xpText = B.Label("XpText", exp.transform, "0/0");
            Labelled("btnGetExp", exp.transform, "GetExpText", mm, "ShowGetExpScreen");
        }

        // The single-player level select, and the multiplayer one the mode buttons open.
        static void LevelSelectScreen(Transform r, string name, ST type)
        {
            UIScreenLevelsList s = Screen<UIScreenLevelsList>(name, r, type);
            Transform p = B.Ui("AdaptivePanel", s.transform).transform;
            Key("LevelSelectTitleText", p);
            Transform panel = B.Ui("LevelSelectPanel", p).transform;
            Transform banners = B.Ui("Banners", panel).transform;
            s.singleplayerModeBannerPanel = Key("SingleplayerBannerText", B.Ui("SingleplayerBanner", banners).transform).transform.parent.gameObject;
            s.multiplayerModeCoopBannerPanel = Key("CoopBannerText", B.Ui("CoopBanner", banners).transform).transform.parent.gameObject;
            s.multiplayerModeDmBannerPanel = Key("DeathmatchBannerText", B.Ui("DeathmatchBanner", banners).transform).transform.parent.gameObject;
            s.multiplayerModeAssaultBannerPanel = Key("AssaultBannerText", B.Ui("AssaultBanner", banners).transform).transform.parent.gameObject;
            Transform content = B.Ui("Content", B.Ui("LevelScrollGrid", panel).transform).transform;
            LevelButtons(content);
            Button soon = B.Button("btnComingSoon", B.Ui("LevelRow_4", content).transform);
            Key("ComingSoonText", soon.transform);
            Back(p);
        }

        // One LevelButton a level of the game's data, named by its scene, three to a row, with the
        // images it looks up, its click wired to LeadLevel and the mode its level forces.
        static void LevelButtons(Transform content)
        {
            Transform row = null;
            for (int i = 0; i < Prefabs.Data.scenesStats.Length; i++)
            {
                if (i % 3 == 0) row = B.Ui("LevelRow_" + (i / 3 + 1), content).transform;
                Button b = B.Button(Level.Prefix + i, row);
                LevelButton level = b.gameObject.AddComponent<LevelButton>();
                level.forcedGameMode = Level.ForcedMode(i);
                b.onClick.AddPersistentListener(level, "LeadLevel");
                B.Label("LevelNumberText", b.transform, i.ToString());
                Key("LockedText", B.Ui("LockedImage", b.transform, typeof(Image)).transform);
                B.Ui("UnlockedImage", b.transform, typeof(Image), typeof(CanvasGroup));
                B.Ui("RatingImage", b.transform, typeof(Image));
            }
        }

        static void ArmoryScreen(Transform r)
        {
            UIScreenArmory s = Screen<UIScreenArmory>("ArmoryUI", r, ST.MenuArmoryUI);
            Transform p = B.Ui("AdaptivePanel", s.transform).transform;
            Key("ArmoryTitleText", p);
            GameObject amGo = B.Ui("ArmoryManager", p);
            ArmoryManager am = amGo.AddComponent<ArmoryManager>();
            s.armoryManager = am;

            // The three equipment sets; ArmoryManager writes "Set N" into each toggle's label.
            ToggleGroup group = B.Ui("SetsPanel", amGo.transform).AddComponent<ToggleGroup>();
            am.toggleSet0 = SetToggle("toggleSet0", group);
            am.toggleSet1 = SetToggle("toggleSet1", group);
            am.toggleSet2 = SetToggle("toggleSet2", group);

            // The buy / equip / level-requirement buttons it moves on and off screen.
            // At the screen's foot, so a button moved 500 down is off the screen.
            Transform buttons = B.Ui("ItemButtonsPanel", amGo.transform).transform;
            ((RectTransform)buttons).anchoredPosition = new Vector2(0f, -400f);
            am.btnActivate = (RectTransform)B.Button("btnActivate", buttons, am, "EquipItem").transform;
            am.btnBuy = (RectTransform)B.Button("btnBuy", buttons, am, "EquipItem").transform;
            am.btnLevelReq = (RectTransform)B.Button("btnLevelReq", buttons, mm, "ShowGetExpScreen").transform;
            ArmoryContents(am);
            Back(p);
        }

        internal static Toggle SetToggle(string name, ToggleGroup group)
        {
            GameObject go = B.Ui(name, group.transform, typeof(Image));
            Toggle t = go.AddComponent<Toggle>();
            t.group = group;
            B.Label("Label", go.transform, "");
            return t;
        }

        static void SettingsScreen(Transform r)
        {
            UIScreenSettings s = Screen<UIScreenSettings>("SettingsUI", r, ST.MenuSettingsUI);
            Transform p = B.Ui("AdaptivePanel", s.transform).transform;
            Transform settings = B.Ui("SettingsPanel", p).transform;
            Key("SettingsTitleText", settings);
            Transform inner = B.Ui("SettingsPanel", B.Ui("Content", settings).transform).transform;
            Transform upper = B.Ui("Upper", inner).transform;
            B.Ui("Lower", inner);
            Back(p).onClick.AddPersistentListener(mm, "clickPlay");

            // The options; SettingsManager, on the always-active manager, loads, shows and applies them.
            Settings.Controls(r.gameObject, upper, false);

            // Google Play: the sign-in area, one of its two panels moved on screen by UIScreenSettings.
            Transform gp = B.Ui("GooglePlayPanel", upper).transform;
            s.gpSignInPanel = B.Ui("SignInPanel", gp);
            Labelled("btnSignIn", s.gpSignInPanel.transform, "SignInText", mm, "ShowGPLoginDialog");
            s.gpSignedInPanel = B.Ui("SignedInPanel", gp);
            listener = B.Go("ButtonsListener", null).AddComponent<ButtonsListener>();
            Labelled("btnSynchronise", s.gpSignedInPanel.transform, "SynchroniseText", listener, "Synchronise");
            Labelled("btnLeaderboard", s.gpSignedInPanel.transform, "LeaderboardText", mm, "ShowLeaderboard");
            Labelled("btnSignOut", s.gpSignedInPanel.transform, "SignOutText", listener, "GPsignOut");
        }

        // The login screen: its button signs in and goes back to the screen that asked.
        static void LoginScreen(Transform r)
        {
            Transform p = SimpleScreen(r, "LoginUI", ST.MenuLoginUI, "LoginTitleText");
            Labelled("btnSignIn", p, "SignInText", listener, "GPsignIn", true);
        }

        static void MultiplayerScreen(Transform r, Transform dialogs)
        {
            UIScreenMultiplayer s = Screen<UIScreenMultiplayer>("MultiplayerUI", r, ST.MenuMultiplayerUI);
            Transform p = B.Ui("AdaptivePanel", s.transform).transform;
            Key("MultiplayerTitleText", p);
            // A mode button saves the mode in MenuManager and opens the multiplayer level select,
            // whose level hosts a match (LevelButton.LeadLevel); the join button looks for one.
            ModeButton("btnCoop", p, "CoopText", "PVE");
            ModeButton("btnDeathmatch", p, "DeathmatchText", "PVP");
            ModeButton("btnAssault", p, "AssaultText", "Assault");
            Labelled("btnJoinLan", p, "JoinLanText", listener, "StartClientLan");
            // The player's name, which the match shows, and the frag limit of a deathmatch this player hosts.
            PlayerNameHandler playerName = Field<PlayerNameHandler>("PlayerNameField", p, "PlayerNameLabelText", "SetPlayerName");
            playerName.playerNameText = playerName.GetComponent<InputField>().textComponent;
            FragCountHandler fragLimit = Field<FragCountHandler>("FragLimitField", p, "FragLimitLabelText", "SetFragsCount");
            fragLimit.fragCountText = fragLimit.GetComponent<InputField>().textComponent;
            Back(p);
            // Shown when the signature check fails (always, off the device); it lives outside the
            // screen, because the screen activates it before the screen object itself is active.
            s.hackedPanel = Dialog<UISingleScreenBase>("HackedPanel", dialogs, "HackedText");
        }

        // An InputField with its label, the Text that shows what is typed, and the handler on it whose
        // method saves that text when the typing ends.
        static T Field<T>(string name, Transform parent, string key, string method) where T : MonoBehaviour
        {
            GameObject go = B.Ui(name, parent, typeof(Image));
            Key(key, go.transform);
            InputField field = go.AddComponent<InputField>();
            field.textComponent = B.Label("Text", go.transform, "");
            T handler = go.AddComponent<T>();
            field.onEndEdit.AddPersistentListener(handler, method);
            return handler;
        }

        static void ModeButton(string name, Transform parent, string key, string mode)
        {
            Labelled(name, parent, key, mm, "set_GameMode", mode).onClick.AddPersistentListener(mm, "ChangeMode", ST.MenuLevelSelectUIMp);
        }

        static Transform SimpleScreen(Transform r, string name, ST type, string title)
        {
            Transform p = B.Ui("AdaptivePanel", Screen<UIScreenSimple>(name, r, type).transform).transform;
            Key(title, p);
            Back(p);
            return p;
        }

        static void Shops(Transform r)
        {
            Transform shops = B.Ui("ShopsUI", r).transform;

            UISingleScreenBase crystals = Dialog<UISingleScreenBase>("GetCrystalsUI", shops, "GetCrystalsTitleText");
            Transform anim = B.Ui("Animation", B.Ui("Content", crystals.transform.GetChild(0)).transform).transform;
            // The day's claim (MenuManager adds it) that also plays the rewarded video (wired in Build).
            adButton = B.Button("ShopElemAd", anim);
            Transform item = B.Ui("ShopItemPanel", adButton.transform).transform;
            Key("FreeCrystalsText", item);
            B.Label("plusOneText", item, "");
            Key("TwentyCrystalsText", B.Ui("ShopItemPanel", B.Button("ShopElemFree", anim, mm, "getFreeDiamond").transform).transform);
            mm.getCrystalsPanel = crystals;

            // The experience tiers (UISingleScreenExpShop adds each button's UnlockExpBonus(tier)); tier 2
            // is the max-level offer, whose button also calls getMaxLevel and whose price MenuManager writes.
            UISingleScreenExpShop exp = Dialog<UISingleScreenExpShop>("GetExpUi", shops, "GetExpTitleText");
            anim = B.Ui("Animation", B.Ui("Content", exp.transform.GetChild(0)).transform).transform;
            exp.expBonusButtons = new[] { ExpTier(anim, 0, 100, 4, "LevelText"), ExpTier(anim, 1, 300, 9, "LevelText"),
                ExpTier(anim, 2, 1000, ExperienceVisualizer.maxLevel - 1, "MaxLevelText") };
            exp.expBonusButtons[2].bonusCountText = null; // its label names the offer, with no level after it
            exp.expBonusButtons[2].bonusButton.GetComponent<Button>().onClick.AddPersistentListener(mm, "getMaxLevel");
            mm.getExpPanel = exp;
        }

        // One tier: a button with its level label (the level shown is level + 1) and its price.
        static ExpBonusButton ExpTier(Transform parent, int tier, int price, int level, string label)
        {
            Button b = B.Button("ExpBonusButton" + tier, parent);
            return new ExpBonusButton
            {
                tier = tier, price = price, level = level, bonusButton = b.gameObject,
                bonusCountText = Key(label, b.transform),
                priceText = B.Label("PriceText", B.Ui("PricePanel", b.transform).transform, ""),
            };
        }

        internal static void Consent()
        {
            GameObject go = B.Ui("GDPRmanager", null, typeof(Canvas));
            GDPRmanager g = go.AddComponent<GDPRmanager>();
            g.GDPRconsentMain = Dialog<UISingleScreenBase>("GDPRconsentMain", go.transform, "GDPRConsentText", false);
            Transform p = g.GDPRconsentMain.transform.GetChild(0);
            Labelled("btnAccept", p, "AcceptText", g, "GDPRaccepted");
            Button decline = B.Button("btnDecline", p, g, "GDPRdeclined");
            Key("DeclineText", decline.transform);
            Labelled("btnPrivacyPolicy", p, "PrivacyPolicyText", g, "ShowPrivacyPolicy");
            g.GDPRconsentYes = Dialog<UISingleScreenBase>("GDPRconsentYes", go.transform, "GDPRConsentYesText");
            g.GDPRconsentNo = Dialog<UISingleScreenBase>("GDPRconsentNo", go.transform, "GDPRConsentNoText");
            // GDPRdeclined shows no answer itself: the button shows the decline's dialog.
            decline.onClick.AddPersistentListener(g.GDPRconsentNo, "ActivateScreen");
            decline.onClick.AddPersistentListener(g.GDPRconsentNo, "Localize");
        }

        // A single screen (dialog), saved inactive until shown: AdaptivePanel with its text and,
        // unless told otherwise, a close button wired to its DeactivateScreen.
        static T Dialog<T>(string name, Transform parent, string textKey, bool close = true) where T : UISingleScreenBase
        {
            GameObject go = B.Ui(name, parent, typeof(Canvas), typeof(CanvasGroup));
            T d = go.AddComponent<T>();
            Transform p = B.Ui("AdaptivePanel", go.transform).transform;
            Key(textKey, p);
            if (close) Labelled("btnClose", p, "CloseText", d, "DeactivateScreen");
            go.SetActive(false);
            return d;
        }

        static Button Back(Transform parent) => Labelled("btnBack", parent, "BackText", mm, "ChangeMode", ST.Previous);
    }
}
