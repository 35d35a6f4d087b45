// The settings both the menu's settings screen and a level's settings panel hold (SettingsManager
// with its controls, mixer and the GraphicsSettingsHelper it drives), and the level's own parts:
// the on-screen control sets the settings switch, the pause screen that opens the settings panel,
// the panel's Google Play buttons and the in-game login screen.
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using B = Host.Build;
using static Host.Build;
using ST = UIScreen.UIScreenType;

namespace Host.Scenes
{
    public static class Settings
    {
        // SettingsManager on an always-active holder, so its choices apply when the scene starts;
        // its controls go under parent.
        public static SettingsManager Controls(GameObject holder, Transform parent, bool water)
        {
            SettingsManager sm = holder.AddComponent<SettingsManager>();
            sm.masterMixer = new AudioMixer { name = "MasterMixer" };
            sm.musicToggle = Toggle("MusicToggle", parent, "MusicText");
            sm.soundsToggle = Toggle("SoundsToggle", parent, "SoundsText");
            sm.dynJoyToggle = Toggle("DynamicJoystickToggle", parent, "DynamicJoystickText");
            sm.thirdPersonModeToggle = Toggle("ThirdPersonModeToggle", parent, "ThirdPersonModeText");
            sm.sensitivitySlider = B.Ui("SensitivitySlider", parent).AddComponent<Slider>();
            Key("SensitivityText", sm.sensitivitySlider.transform);
            sm.graphicsDropdown = B.Ui("GraphicsDropdown", parent, typeof(Image)).AddComponent<Dropdown>();
            foreach (string option in new[] { "MinimumText", "MediumText", "MaximumText" })
                sm.graphicsDropdown.options.Add(new Dropdown.OptionData { text = option });
            Key("GraphicsText", sm.graphicsDropdown.transform);

            // What the graphics level switches: shadows on the ground, and in a level rain and water.
            GameObject env = B.Go("Environment", null);
            GraphicsSettingsHelper gsh = env.AddComponent<GraphicsSettingsHelper>();
            gsh.shadowsRecievers = new Renderer[] { B.Go("GroundMesh", env.transform).AddComponent<MeshRenderer>() };
            if (water)
            {
                gsh.separateWeatherEffect = B.Go("Rain", env.transform);
                gsh.lowSettingsWater = B.Go("WaterLow", env.transform, typeof(MeshRenderer));
                gsh.highSettingsWater = B.Go("WaterHigh", env.transform, typeof(MeshRenderer));
            }
            return sm;
        }

        // A level: the control sets on the HUD, the pause screen's buttons, the settings panel and
        // the in-game login screen.
        public static void Level(GameManager gm)
        {
            Transform r = gm.transform;
            ButtonsListener listener = B.Go("ButtonsListener", null).AddComponent<ButtonsListener>();

            Transform hud = r.Find("GameMainUI");
            Transform pause = r.Find("GamePauseUI");
            Labelled("btnPause", hud, "PauseText", gm, "ChangeMode", ST.GamePauseUI);
            // Back to the screen paused: Escape pauses over any screen (respawn, tutorial, game over).
            Labelled("btnResume", pause, "ResumeText", gm, "ChangeMode", ST.Previous);
            Labelled("btnSettings", pause, "SettingsText", gm, "ShowSettingsScreen");
            Labelled("btnExit", pause, "ExitText", gm, "exit");

            GameObject panel = B.Ui("SettingsPanel", r, typeof(Canvas), typeof(CanvasGroup));
            gm.settingsPanel = panel.AddComponent<UISingleScreenBase>();
            Transform p = B.Ui("AdaptivePanel", panel.transform).transform;
            Key("SettingsTitleText", p);
            SettingsManager sm = Controls(r.gameObject, p, true);
            Labelled("btnClose", p, "CloseText", gm.settingsPanel, "DeactivateScreen");

            // Sign in and out: each button signs in or out and swaps itself for the other; sign-out
            // shows first, as the game signs in by itself at its start.
            PGSButtonManager pgs = B.Ui("GooglePlayPanel", p).AddComponent<PGSButtonManager>();
            Button signIn = B.Button("btnSignIn", pgs.transform, listener, "GPsignIn", false);
            signIn.onClick.AddPersistentListener(pgs, "SetSignInMode", false);
            Key("SignInText", signIn.transform);
            Button signOut = B.Button("btnSignOut", pgs.transform, listener, "GPsignOut");
            signOut.onClick.AddPersistentListener(pgs, "SetSignInMode", true);
            Key("SignOutText", signOut.transform);
            pgs.signInButton = (RectTransform)signIn.transform;
            pgs.signOutButton = (RectTransform)signOut.transform;
            pgs.SetSignInMode(false);
            panel.SetActive(false);

            // The control sets: the move joystick, and for looking the third-person pad or the
            // twin-stick joystick, whichever the settings show.
            Canvas canvas = r.GetComponent<Canvas>();
            sm.twinStickControlsMove = Joystick("TwinStickControlsMove", hud, canvas, "Horizontal", "Vertical");
            sm.twinStickControlsLook = Joystick("TwinStickControlsLook", hud, canvas, "HorizontalLook", "VerticalLook");
            sm.thirdPersonControls = B.Ui("ThirdPersonControls", hud, typeof(Image), typeof(MyTouchPad));
            // Where they sit on the screen (pixels from its centre): the move joystick bottom left,
            // looking on the right.
            sm.twinStickControlsMove.transform.localPosition = new Vector3(-760f, -340f, 0f);
            sm.twinStickControlsLook.transform.localPosition = new Vector3(760f, -340f, 0f);
            sm.thirdPersonControls.transform.localPosition = new Vector3(480f, 0f, 0f);

            Transform login = B.Ui("AdaptivePanel", r.Find("GameLoginUI")).transform;
            Key("LoginTitleText", login);
            Labelled("btnSignIn", login, "SignInText", listener, "GPsignIn", true);
            Labelled("btnBack", login, "BackText", gm, "ChangeMode", ST.Previous);
        }

        static GameObject Joystick(string name, Transform parent, Canvas canvas, string horizontal, string vertical)
        {
            GameObject go = B.Ui(name, parent, typeof(Image));
            JoystickAdvanced j = go.AddComponent<JoystickAdvanced>();
            j.horizontalAxisName = horizontal;
            j.verticalAxisName = vertical;
            j.canvas = canvas;
            j.staticJoystickPositionTr = (RectTransform)B.Ui("StaticPosition", go.transform).transform;
            j.joystickBorderTransform = (RectTransform)B.Ui("Border", go.transform, typeof(Image)).transform;
            j.joystickImageTransform = (RectTransform)B.Ui("Knob", go.transform, typeof(Image)).transform;
            // The knob travels (200 - 80) / 2 = 60 pixels from the centre at full deflection.
            j.joystickBorderTransform.sizeDelta = new Vector2(200f, 200f);
            j.joystickImageTransform.sizeDelta = new Vector2(80f, 80f);
            return go;
        }

        static Toggle Toggle(string name, Transform parent, string key)
        {
            Toggle t = B.Ui(name, parent, typeof(Image)).AddComponent<Toggle>();
            Key(key, t.transform);
            return t;
        }
    }
}
