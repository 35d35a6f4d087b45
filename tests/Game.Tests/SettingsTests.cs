/*
 * Checks the menu and in-level settings panels: the toggles, the slider and the graphics dropdown
 * change the audio mixer, shadows, camera and controls, are saved to PlayerPrefs, and are shown
 * again after a restart on the same prefs file. Other tests cover the language chosen from the
 * system locale, Google Play sign-out and sign-in, and restoring progress from the cloud save
 * after the local prefs file is deleted. Tests that change process-wide state (LC_ALL, the current
 * culture) restore it in a finally block. This matters because Run.cs turns off parallel test
 * runs, so every test runs in turn in the same process and would inherit that state.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Menu button that opens SettingsUI; Upper and GooglePlay are path prefixes for the
        /// controls inside it.
        /// </summary>
        const string Settings = "MenuManager/MenuUI/AdaptivePanel/UpperButtonsPanel/btnSettings";
        const string Upper = "MenuManager/SettingsUI/AdaptivePanel/SettingsPanel/Content/SettingsPanel/Upper/";
        const string GooglePlay = Upper + "GooglePlayPanel/";

        /// <summary>
        /// Reads a parameter of the SettingsManager's audio mixer. The bool that GetFloat returns
        /// is ignored, and only the out value is returned.
        /// </summary>
        static float Mixer(string parameter)
        {
            UnityEngine.Object.FindObjectOfType<SettingsManager>().masterMixer.GetFloat(parameter, out float value);
            return value;
        }

        [Fact]
        public void ChangedSettingsAreAppliedSavedAndShownAgainAfterARestart()
        {
            string prefs = Run.Start();
            // Music starts at 0 on the mixer; switching it off drives the parameter to -80.
            Assert.Equal(0f, Mixer("musicVol"));
            Run.Do("tap " + Settings);
            Run.Do("tap " + Upper + "MusicToggle");
            Run.Do("tap " + Upper + "SoundsToggle");
            Run.Do("tap " + Upper + "ThirdPersonModeToggle");
            // Moves the slider to 0.8 and selects dropdown entry 0, which the restarted game shows
            // as Minimum.
            Run.Do("set " + Upper + "SensitivitySlider 0.8");
            Run.Do("set " + Upper + "GraphicsDropdown 0");
            Assert.Equal(-80f, Mixer("musicVol"));
            // The lowest graphics entry turns off shadow receiving on the first listed receiver.
            Assert.False(UnityEngine.Object.FindObjectOfType<GraphicsSettingsHelper>().shadowsRecievers[0].receiveShadows);
            // Sounds off silences the button clicks too.
            Run.Do("tap MenuManager/SettingsUI/AdaptivePanel/btnBack");
            // Checked right after the back tap. ClicksPlayWhileSoundsAreOn makes the same tap with
            // sounds on, and there the source is playing.
            Assert.False(UnityEngine.Object.FindObjectOfType<MenuManager>().clickSource.isPlaying);

            // Stops the game and restarts it on the saved prefs path, so the settings must come
            // back from the file.
            Host.Game.Stop();
            Run.Start(prefs);
            Assert.Equal(-80f, Mixer("musicVol"));
            Run.Do("tap " + Settings);
            string shown = Host.Commands.Show();
            // DynamicJoystickToggle is never tapped here but must also read off. Each line is
            // matched with its full path and a trailing newline, so a longer value cannot match.
            foreach (string line in new[] { "MusicToggle: off", "SoundsToggle: off", "DynamicJoystickToggle: off", "ThirdPersonModeToggle: off",
                "SensitivitySlider: 0.8", "GraphicsDropdown: Minimum" })
                Assert.Contains(Upper + line + "\n", shown);
            // The static fields, not only the widgets, must hold the loaded values.
            Assert.False(SettingsManager.enableThirdPersonMode);
            Assert.Equal(0.8f, SettingsManager.lookSensitivity);
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void ClicksPlayWhileSoundsAreOn()
        {
            Run.Start();
            Run.Do("tap " + Settings);
            Run.Do("tap MenuManager/SettingsUI/AdaptivePanel/btnBack");
            Assert.True(UnityEngine.Object.FindObjectOfType<MenuManager>().clickSource.isPlaying);
        }

        [Fact]
        public void TheLanguageFollowsTheSystemLanguageWithEnglishAsFallback()
        {
            string before = Environment.GetEnvironmentVariable("LC_ALL");
            // Set before Run.Start so the game sees a German system language; the old value,
            // possibly null, is put back in finally.
            Environment.SetEnvironmentVariable("LC_ALL", "de_DE.UTF-8");
            try
            {
                Run.Start();
                Assert.Equal(SystemLanguage.German, Application.systemLanguage);
                Assert.Equal("de", LanguageHelper.Get2LetterISOCodeFromSystemLanguage());
                Run.Do("tap " + Settings);
                // The system language is German, yet the label stays English and the third
                // graphics option reads Maximum.
                Assert.Contains(Upper + "MusicToggle/MusicText: Music\n", Host.Commands.Show());
                Assert.Equal("Maximum", UnityEngine.Object.FindObjectOfType<SettingsManager>().graphicsDropdown.options[2].text);
                Assert.Empty(Run.Errors());
            }
            finally { Environment.SetEnvironmentVariable("LC_ALL", before); }
        }

        [Fact]
        public void SignOutShowsTheSignInButtonAndSigningInAgainReturnsToTheSettings()
        {
            Run.Start();
            Run.Do("tap " + Settings);
            // The first start signs in by itself.
            Assert.Contains(GooglePlay + "SignedInPanel/btnSignOut/SignOutText: Sign out", Host.Commands.Show());
            Run.Do("tap " + GooglePlay + "SignedInPanel/btnSignOut");
            string shown = Host.Commands.Show();
            Assert.Contains(GooglePlay + "SignInPanel/btnSignIn/SignInText: Sign in", shown);
            Assert.DoesNotContain("SignedInPanel", shown);
            // Signing out stores GPautologin as 0; signing in through LoginUI sets it back to 1
            // and returns to SettingsUI.
            Assert.Equal(0, PlayerPrefs.GetInt("GPautologin"));

            Run.Do("tap " + GooglePlay + "SignInPanel/btnSignIn");
            Assert.Equal(new[] { "LoginUI" }, Run.Screens());
            Run.Do("tap MenuManager/LoginUI/AdaptivePanel/btnSignIn");
            Assert.Equal(new[] { "SettingsUI" }, Run.Screens());
            Assert.Contains(GooglePlay + "SignedInPanel/btnSignOut/SignOutText: Sign out", Host.Commands.Show());
            Assert.Equal(1, PlayerPrefs.GetInt("GPautologin"));
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void ProgressSynchronisedWithTheCloudIsRestoredAfterTheLocalProgressIsLost()
        {
            // The current culture is saved and restored in finally, so later tests do not run
            // under de-DE or en-US.
            CultureInfo before = CultureInfo.CurrentCulture;
            try
            {
                string prefs = Run.Start();
                // Unlocks weapon 1 and sets the experience for level 3.5, giving two pieces of
                // progress that the cloud save must carry.
                PlayerPrefs.SetInt(ArmoryManager.wpUnl + 1, 1);
                CrystalsManager.SetExperienceCount(ExperienceVisualizer.GetExpCount(3.5f), false);
                // The level is read now so it can be compared after the restore.
                int level = ExperienceVisualizer.GetLevel();
                // Saved on a device that writes decimal commas, restored on one that writes points.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Run.Do("tap " + Settings);
                Run.Do("tap " + GooglePlay + "SignedInPanel/btnSynchronise");
                // A notification row confirms that the save went through.
                Assert.Contains("NotificationsManager/NotificationsRowsPanel/DataSavedPanel(Clone)/DataSavedNoticeText: Progress saved", Host.Commands.Show());

                // The local progress is lost; the saved games, kept by Google Play, stay.
                Host.Game.Stop();
                // Deleting the prefs file removes the local progress, so the restart begins
                // without the unlock and at a different level.
                File.Delete(prefs);
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                Run.Start(prefs);
                Assert.Equal(0, PlayerPrefs.GetInt(ArmoryManager.wpUnl + 1));
                Assert.NotEqual(level, ExperienceVisualizer.GetLevel());
                Run.Do("tap " + Settings);
                // Synchronising again restores the unlock and the level, read back under en-US
                // from data written under de-DE.
                Run.Do("tap " + GooglePlay + "SignedInPanel/btnSynchronise");
                Assert.Equal(1, PlayerPrefs.GetInt(ArmoryManager.wpUnl + 1));
                Assert.Equal(level, ExperienceVisualizer.GetLevel());
                Assert.Empty(Run.Errors());
            }
            finally { CultureInfo.CurrentCulture = before; }
        }

        [Fact]
        public void InALevelTheSettingsPanelSwitchesTheControlSetsTheCameraAndTheLookSensitivityAndSignsOut()
        {
            const string Panel = "GameManager/SettingsPanel/AdaptivePanel/";
            Run.Start();
            ScreensTests.SeenTutorials();
            Run.Do("tap MenuManager/MenuUI/AdaptivePanel/LowerButtonsPanel/btnSingleplayer");
            Run.Do("tap MenuManager/LevelSelectUI/AdaptivePanel/LevelSelectPanel/LevelScrollGrid/Content/LevelRow_1/game_level1");
            Run.Do("wait 1");
            Run.Do("tap GameManager/GameRespawnUIPVE/AdaptivePanel/btnRespawn");
            // Two seconds let the camera reach its place, which must be within 0.1 of the
            // third-person anchor.
            Run.Do("wait 2");
            GameObject player = Host.Commands.At("Player_0");
            Transform camera = Host.Commands.At("Main Camera").transform;
            Assert.True(Host.Commands.At("GameManager/GameMainUI/ThirdPersonControls").activeSelf);
            Assert.False(Host.Commands.At("GameManager/GameMainUI/TwinStickControlsLook").activeSelf);
            Assert.True(Vector3.Distance(camera.position, player.GetComponent<ComponentFinder>().cameraPosThirdPerson.position) < 0.1f);

            Run.Do("tap GameManager/GameMainUI/btnPause");
            Run.Do("tap GameManager/GamePauseUI/btnSettings");
            Run.Do("tap " + Panel + "ThirdPersonModeToggle");
            // Switching off third-person mode swaps the controls to twin-stick at once, and a
            // sensitivity of 1 shows as a horizontal rotation speed of 0.75.
            Run.Do("set " + Panel + "SensitivitySlider 1");
            Assert.False(Host.Commands.At("GameManager/GameMainUI/ThirdPersonControls").activeSelf);
            Assert.True(Host.Commands.At("GameManager/GameMainUI/TwinStickControlsLook").activeSelf);
            Assert.Equal(0.75f, player.GetComponentInChildren<PlayerController>().rotationSpeedX);
            Run.Do("tap " + Panel + "btnClose");
            Run.Do("tap GameManager/GamePauseUI/btnResume");
            // After resuming, the camera moves to the twin-stick anchor and the mode is saved as 0
            // under enableThirdPerson.
            Run.Do("wait 2");
            Assert.True(Vector3.Distance(camera.position, player.GetComponent<ComponentFinder>().cameraPosTwinStick.position) < 0.1f);
            Assert.Equal(0, PlayerPrefs.GetInt("enableThirdPerson"));

            // Signing out here, with the menu that the Google Play helper first knew gone.
            Run.Do("tap GameManager/GameMainUI/btnPause");
            Run.Do("tap GameManager/GamePauseUI/btnSettings");
            // Signing out from the level's panel must work after the menu scene is gone; it ends
            // authentication and shows the sign-in button.
            Run.Do("tap " + Panel + "GooglePlayPanel/btnSignOut");
            Assert.False(GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated());
            Assert.Contains(Panel + "GooglePlayPanel/btnSignIn/SignInText: Sign in", Host.Commands.Show());
            Assert.Empty(Run.Errors());
        }
    }
}
