/*
 * Drives the game's screens through host commands and checks which screens show, the time scale,
 * PlayerPrefs and the player's stats after each step. Play and Open write the PlayerPrefs a
 * returning player would have (tutorials seen, the level unlocked, ad consent) and then tap
 * through the menu, so each test starts inside a level on the fresh prefs file from Run.Start.
 * Each test reads the visible screens with Run.Screens and ends by asserting that the log holds no
 * ERROR lines. SeenTutorials is shared with SettingsTests and WavesTests, which call it before
 * they enter a level.
 */
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ScreensTests
    {
        /// <summary>
        /// Scene path prefix of the level buttons; Open appends a row name and a button name to it.
        /// </summary>
        const string Levels = "MenuManager/LevelSelectUI/AdaptivePanel/LevelSelectPanel/LevelScrollGrid/Content/";
        const string Pause = "GameManager/GamePauseUI/";
        const string Orbital = "GameManager/GameOrbitalSupportUI/AdaptivePanel/";
        const string Tutorials = "GameManager/GameTutorialUI/AdaptivePanel/TutorialUIManager/";
        /// <summary>
        /// Seven PlayerPrefs keys, one per tutorial. The first is the orbital support one, which
        /// the tutorial test leaves out with Skip(1).
        /// </summary>
        static readonly string[] TutorialKeys = { "OrbitalSupportTutorial", "SupportDroneTutorial", "SupportDroneModeTutorial",
            "SpecialAbilityTutorial", "WeaponSelectTutorial", "CameraModeTutorial", "MeleeTutorial" };

        // Every tutorial seen, as a returning player has them.
        internal static void SeenTutorials()
        {
            // Must run after Run.Start, which creates the fresh prefs file. The value 1 is the
            // same value the tutorial test reads back after each tutorial's OK button.
            foreach (string key in TutorialKeys) PlayerPrefs.SetInt(key, 1);
        }

        // Opens level N from the level select, as a returning player who chose personalised ads.
        static void Open(int level)
        {
            // Marks the level as unlocked in PlayerPrefs, as a returning player's prefs would hold
            // it.
            PlayerPrefs.SetInt("game_level" + level, 1);
            PlayerPrefs.SetInt(GDPRmanager.GDPRConsentKey, 2);
            Run.Do("tap MenuManager/MenuUI/AdaptivePanel/LowerButtonsPanel/btnSingleplayer");
            // Each row holds three levels, by integer division: levels 0 and 1 give LevelRow_1,
            // and level 3 gives LevelRow_2 (3 / 3 + 1).
            Run.Do("tap " + Levels + "LevelRow_" + (level / 3 + 1) + "/game_level" + level);
            // One second lets the level scene load before any GameManager path is looked up.
            Run.Do("wait 1");
        }

        /// <summary>
        /// Starts a fresh game, enters the level and spawns the player, so Player() finds Player_0
        /// afterwards.
        /// </summary>
        internal static void Play(int level)
        {
            Run.Start();
            SeenTutorials();
            Open(level);
            Run.Do("tap GameManager/GameRespawnUIPVE/AdaptivePanel/btnRespawn");
            Run.Do("wait 1");
        }

        /// <summary>
        /// Looked up on every call rather than cached, so it follows whichever Player_0 is in the
        /// scene.
        /// </summary>
        static CharacterStats Player() => Commands.At("Player_0").GetComponent<CharacterStats>();

        // A hit as a bullet deals it.
        static void Hit(float damage) => Player().TakeDamage(damage, Vector3.zero, Bullet.BulletType.Ballistic, 1);

        [Fact]
        public void EscapeOrThePauseButtonPausesAndResumeRestoresTheTime()
        {
            Play(1);
            Run.Do("key Escape");
            Assert.Equal(new[] { "GamePauseUI" }, Run.Screens());
            // The pause sets the time scale to 0.01, not 0; resume sets it back to 1.
            Assert.Equal(0.01f, Time.timeScale);
            // Escape closes the settings panel opened from the pause first, and leaves the pause.
            Assert.Equal("", Run.Do("tap " + Pause + "btnSettings"));
            Assert.Equal(new[] { "GamePauseUI", "SettingsPanel" }, Run.Screens());
            Run.Do("key Escape");
            Run.Do("wait 1");
            Assert.Equal(new[] { "GamePauseUI" }, Run.Screens());
            Run.Do("tap " + Pause + "btnResume");
            Assert.Equal(new[] { "GameMainUI" }, Run.Screens());
            Assert.Equal(1f, Time.timeScale);

            Run.Do("tap GameManager/GameMainUI/btnPause");
            Assert.Equal(0.01f, Time.timeScale);
            Run.Do("tap " + Pause + "btnResume");
            Assert.Equal(1f, Time.timeScale);
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void OrbitalSupportTakesACrystalAndWithoutOneTheRewardedVideoEarnsIt()
        {
            Play(1);
            // Sixty seconds make the orbital support available, and the 30-point hit leaves health
            // below maximum so the repair has something to do.
            PlayTests.Do("wait 60"); // the wave held still, as the player waits for the orbital support
            Hit(30);
            Run.Do("tap GameManager/GameMainUI/AdditionalUI/btnOrbitalSupport");
            Assert.Equal(new[] { "GameOrbitalSupportUI" }, Run.Screens());
            Run.Do("tap " + Orbital + "btnRepair");
            // With no crystals the repair is refused and the get-crystals screen opens instead, so
            // health stays below maximum.
            Assert.Equal(new[] { "GameGetCrystalsUI" }, Run.Screens());
            Assert.True(Player().currentHealth < Player().maxHealth);

            Run.Do("tap GameManager/GameGetCrystalsUI/AdaptivePanel/btnWatchAd");
            Run.Do("wait 1");
            // The ad grants one crystal and returns to the orbital support screen, where the next
            // repair spends it.
            Assert.Equal(1, CrystalsManager.GetCrystalsCount());
            Assert.Equal("2", Run.Text("GameManager/GameGetCrystalsAdUI/AdaptivePanel/btnWatchAd/AdCount"));
            Assert.Equal(new[] { "GameOrbitalSupportUI" }, Run.Screens());
            Run.Do("tap " + Orbital + "btnRepair");
            Assert.Equal(0, CrystalsManager.GetCrystalsCount());
            Assert.Equal(Player().maxHealth, Player().currentHealth);
            Assert.Equal(new[] { "GameMainUI" }, Run.Screens());

            // The cooldown starts again (75 s now); then an ammo pack refills the energy weapon.
            CrystalsManager.ChangeCrystalsCount(1);
            // Waiting 75 s covers the restarted cooldown, so the ammo pack can be bought with the
            // crystal granted just before.
            PlayTests.Do("wait 75");
            // The energy slot is found by weapon type, not by index, and its ammo is read before
            // the purchase for comparison.
            WeaponSlot energy = Player().GetComponents<WeaponSlot>().First(s => s.weaponType == WeaponManager.WeaponType.Energy);
            float ammo = energy.ammo;
            Run.Do("tap GameManager/GameMainUI/AdditionalUI/btnOrbitalSupport");
            Run.Do("tap " + Orbital + "btnAmmoPack");
            Assert.True(energy.ammo > ammo);
            Assert.Equal(0, CrystalsManager.GetCrystalsCount());
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void TheTrainingTimerEndsTheGameRestartPlaysItAgainAndExitGoesToTheMenu()
        {
            Play(0);
            // Level 0 is the training level; sixty seconds run its timer out and end the game as a
            // win.
            Run.Do("wait 60");
            Assert.Equal(new[] { "GameOverUI" }, Run.Screens());
            Assert.True(Commands.At("GameManager/GameOverUI/AdaptivePanel/WinText").activeSelf);
            Run.Do("tap GameManager/GameOverUI/AdaptivePanel/ButtonsGroup/btnRestart");
            Run.Do("wait 1");
            Assert.Equal("game_level0", SceneManager.GetActiveScene().name);
            Assert.Equal(new[] { "GameRespawnUIPVE" }, Run.Screens());
            // After a restart the player is not spawned until the respawn button is tapped.
            Assert.Null(Commands.At("Player_0"));

            Run.Do("key Escape");
            Run.Do("tap " + Pause + "btnExit");
            Run.Do("wait 1");
            Assert.Equal("menu", SceneManager.GetActiveScene().name);
            Assert.Equal(new[] { "MenuUI" }, Run.Screens());
            // Leaving through the pause must restore the time scale to 1, since the pause lowered
            // it.
            Assert.Equal(1f, Time.timeScale);
            // The spawners of the scenes left behind no longer answer a player model change.
            var modelChange = (System.Delegate)typeof(ButtonsListener).GetField("PlayerModelChangeEvent", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Only the current scene's PlayerSpawner may remain subscribed; a spawner from a level
            // left behind would show up here as an extra target.
            Assert.Equal(new object[] { PlayerSpawner.instance }, modelChange.GetInvocationList().Select(d => d.Target));
            Assert.Empty(Run.Errors());
        }

        // A training match lost (its last respawn spent) stays lost when its timer then runs out.
        [Fact]
        public void ATrainingMatchLostBeforeTheTimerEndsStaysLost()
        {
            Play(0);
            // One respawn left makes the next death the last, so the 10000-point hit ends the
            // match as lost.
            Object.FindObjectOfType<Director>().respawnCount = 1;
            Hit(10000);
            Run.Do("wait 1");
            Assert.Equal(new[] { "GameOverUI" }, Run.Screens());
            Assert.True(Commands.At("GameManager/GameOverUI/AdaptivePanel/LoseText").activeSelf);
            // Runs the training timer out after the loss; Win must stay false.
            Run.Do("wait 60");
            Assert.False(Commands.At("GameManager").GetComponent<GameManager>().Win);
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void InAssaultTheRespawnButtonWaitsForItsCooldown()
        {
            Play(3);
            Hit(10000);
            // Two seconds bring up the assault respawn screen. Its button stays disabled during
            // the cooldown, and five more seconds let it be tapped.
            Run.Do("wait 2");
            Assert.Equal(new[] { "GameRespawnUI" }, Run.Screens());
            Assert.Contains("not interactable", Run.Do("tap GameManager/GameRespawnUI/AdaptivePanel/btnRespawn"));
            Run.Do("wait 5");
            Assert.Equal("", Run.Do("tap GameManager/GameRespawnUI/AdaptivePanel/btnRespawn"));
            Assert.Equal(new[] { "GameMainUI" }, Run.Screens());
            Assert.NotNull(Commands.At("Player_0"));
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void TheTutorialShowsOnTheFirstLevelStartOnly()
        {
            // Unlike Play, this does not mark the tutorials as seen, so entering level 1 shows
            // them.
            Run.Start();
            Open(1);
            Assert.Equal(new[] { "GameTutorialUI" }, Run.Screens());
            // Orbital support's is passed over while the player has no crystals.
            foreach (string key in TutorialKeys.Skip(1))
            {
                Assert.True(Commands.At(Tutorials + key).activeSelf);
                Assert.Equal("", Run.Do("tap " + Tutorials + key + "/btnOk"));
                // Each OK stores its key as 1, which keeps that tutorial from showing again.
                Assert.Equal(1, PlayerPrefs.GetInt(key));
            }
            Assert.Equal(new[] { "GameRespawnUIPVE" }, Run.Screens());

            Run.Do("key Escape");
            // Restarting from the pause goes straight to the respawn screen, because every
            // tutorial key is now set.
            Run.Do("tap " + Pause + "btnRestart");
            Run.Do("wait 1");
            Assert.Equal(new[] { "GameRespawnUIPVE" }, Run.Screens());
            Assert.Empty(Run.Errors());
        }
    }
}
