/*
 * Walks the single-player level select from the menu: starting level 1 up to the spawned player,
 * showing saved stars as locks and rating widths, and loading level 3 in its forced assault mode.
 * Progress lives in PlayerPrefs under game_level keys, one per level, which the tests seed before
 * opening the select screen.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class LevelTests
    {
        const string Levels = "MenuManager/LevelSelectUI/AdaptivePanel/LevelSelectPanel/LevelScrollGrid/Content/";

        static void OpenLevelSelect() => Run.Do("tap MenuManager/MenuUI/AdaptivePanel/LowerButtonsPanel/btnSingleplayer");

        [Fact]
        public void StartingALevelAnnouncesWaveOneAndTheRespawnButtonSpawnsThePlayerWithItsLoadout()
        {
            Run.Start();
            ScreensTests.SeenTutorials();
            PlayerPrefs.SetInt(ArmoryManager.primaryWeaponKey + 0, 1);
            OpenLevelSelect();
            // An empty reply from Run.Do is what these tests take as a tap that went through.
            Assert.Equal("", Run.Do("tap " + Levels + "LevelRow_1/game_level1"));
            Run.Do("wait 1");
            Assert.Equal("game_level1", SceneManager.GetActiveScene().name);
            Assert.Equal(new[] { "GameRespawnUIPVE" }, Run.Screens());
            Assert.Contains("NotificationsManager/NotificationsRowsPanel/WavePanel(Clone)/Value: 1/3", Commands.Show());

            Assert.Equal("", Run.Do("tap GameManager/GameRespawnUIPVE/AdaptivePanel/btnRespawn"));
            // Four seconds cover the wave notice, after which the director has spawned wave 1.
            Run.Do("wait 4");
            Assert.Equal(new[] { "GameMainUI" }, Run.Screens());
            GameObject player = Commands.At("Player_0");
            Assert.Equal(Commands.At("PlayerSpawnPosPVE").transform.position, player.transform.position);
            // The slots are compared in component order (1, 30, 20); the shooters are sorted, with
            // special weapons left out and inactive children included.
            Assert.Equal(new[] { 1, 30, 20 }, player.GetComponents<WeaponSlot>().Select(s => s.weaponNum));
            Assert.Equal(new[] { 1, 20, 30 }, player.GetComponentsInChildren<Shooter>(true).Where(s => !s.specialWeapon).Select(s => s.weaponId).OrderBy(i => i));
            // The survival director spawns wave 1's two enemies once the notice has shown.
            Assert.IsType<DirectorSurvive>(ObjectFinder.GetDirector());
            Assert.Equal(2, PlayTests.Enemies().Length);
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void TheLevelSelectShowsLocksAndStarsAsSavedAndALockedLevelDoesNotLoad()
        {
            Run.Start();
            // The stored value is the star count plus one, so 3 is two stars, and 1 (set at boot)
            // is unlocked with none.
            PlayerPrefs.SetInt("game_level1", 3);
            OpenLevelSelect();
            // Two stars on level 1 unlock level 2; level 3 stays locked while level 2 has none.
            Assert.Equal(1, PlayerPrefs.GetInt("game_level2"));
            Assert.False(Commands.At(Levels + "LevelRow_1/game_level2/LockedImage").activeSelf);
            Assert.True(Commands.At(Levels + "LevelRow_2/game_level3/LockedImage").activeSelf);
            // Two stars draw the rating image 64 wide, and none draws it 0 wide.
            Assert.Equal(64f, ((RectTransform)Commands.At(Levels + "LevelRow_1/game_level1/RatingImage").transform).rect.width);
            Assert.Equal(0f, ((RectTransform)Commands.At(Levels + "LevelRow_1/game_level2/RatingImage").transform).rect.width);

            Run.Do("tap " + Levels + "LevelRow_2/game_level3");
            Run.Do("wait 1");
            Assert.Equal("menu", SceneManager.GetActiveScene().name);
            Assert.Equal(new[] { "LevelSelectUI" }, Run.Screens());
            // No GameMode key shows the locked tap stopped before a mode was chosen.
            Assert.False(PlayerPrefs.HasKey("GameMode"));
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void ALevelThatForcesAssaultLoadsWithTheAssaultDirector()
        {
            Run.Start();
            // Storing 1 unlocks level 3 directly, without the level 2 stars it would otherwise
            // need.
            PlayerPrefs.SetInt("game_level3", 1);
            OpenLevelSelect();
            Run.Do("tap " + Levels + "LevelRow_2/game_level3");
            Run.Do("wait 1");
            Assert.Equal("game_level3", SceneManager.GetActiveScene().name);
            // The load writes singleAssault as the mode even though nothing in the menu picked it.
            Assert.Equal("singleAssault", PlayerPrefs.GetString("GameMode"));
            Assert.IsType<DirectorAssault>(ObjectFinder.GetDirector());
            Assert.Empty(Run.Errors());
        }
    }
}
