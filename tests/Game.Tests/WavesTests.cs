using System.Globalization;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    // Level 1 (3 waves, a boss every 3rd) in the twin-stick mode, where the gamepad's look stick aims
    // the turret the way it points and, pushed, fires: the survival director's waves, the enemies'
    // Ai, their bonuses and the level's end. Where the player shoots, the waves are held still
    // (PlayTests.Do); where the enemies fight, they are not.
    public class WavesTests
    {
        const string Hud = "GameManager/GameMainUI/", Wave = "NotificationsManager/NotificationsRowsPanel/WavePanel(Clone)/Value";

        // A draw (a seed of the random draw, 0: the start's own) picks wave 1's units, among others;
        // without start, the game a test has started already.
        static GameObject StartLevel(int draw = 0, bool start = true)
        {
            if (start) Run.Start();
            if (draw != 0) Random.InitState(draw);
            ScreensTests.SeenTutorials();
            PlayerPrefs.SetInt("enableThirdPerson", 0);
            Run.Do("tap MenuManager/MenuUI/AdaptivePanel/LowerButtonsPanel/btnSingleplayer");
            Run.Do("tap MenuManager/LevelSelectUI/AdaptivePanel/LevelSelectPanel/LevelScrollGrid/Content/LevelRow_1/game_level1");
            Run.Do("wait 1");
            Run.Do("tap GameManager/GameRespawnUIPVE/AdaptivePanel/btnRespawn");
            return Commands.At("Player_0");
        }

        static string Num(float v) => v.ToString(CultureInfo.InvariantCulture);

        // Aims the look stick at the unit and holds it there (firing) until the unit is dead.
        static void Shoot(GameObject player, CharacterStats unit)
        {
            Vector3 to = (unit.transform.position - player.transform.position).normalized;
            PlayTests.Do("axis HorizontalLook " + Num(to.x));
            PlayTests.Do("axis VerticalLook " + Num(-to.z));
            for (int i = 0; i < 40 && unit != null; i++) PlayTests.Do("wait 0.25");
            PlayTests.Do("axis HorizontalLook 0");
            PlayTests.Do("axis VerticalLook 0");
        }

        // Waits until count units of the wave stand (held where they spawn).
        static CharacterStats[] Arrivals(int count)
        {
            for (int i = 0; i < 40 && PlayTests.Enemies().Length < count; i++) PlayTests.Do("wait 0.5");
            return PlayTests.Enemies();
        }

        // Shoots the wave's units down as they come, never more than two at once (the wave's limit).
        static void ClearWave(GameObject player)
        {
            for (CharacterStats[] units = Arrivals(1); units.Length > 0; units = PlayTests.Enemies())
            {
                Assert.InRange(units.Length, 1, 2);
                Shoot(player, units[0]);
                PlayTests.Do("wait 1");
            }
        }

        static string[] Tier(int tier) => Prefabs.EnemyTiers()[tier - 1].Select(p => p.name + "(Clone)").ToArray();

        [Fact]
        public void EachWaveBringsItsSceneStatsCountAndTierTheNextFollowsWhenItIsClearedAndTheLastCompletesTheMission()
        {
            GameObject player = StartLevel();
            Assert.Contains(Wave + ": 1/3", Commands.Show());
            // Wave 1: the start count (2) of tier-1 units, at one spawn point.
            CharacterStats[] wave = Arrivals(2);
            Assert.All(wave, u => Assert.Contains(u.name, Tier(1)));
            Assert.Single(wave.Select(u => u.transform.position).Distinct());
            ClearWave(player);
            Assert.Equal("200", Run.Text(Hud + "AdditionalUI/ScoreText")); // 100 a unit of power 1
            // Wave 2 follows: power 2 * (1.2 + 2 / 20) rounded gives 3 units of tier 1, two at a time.
            Arrivals(1);
            Assert.Contains(Wave + ": 2/3", Commands.Show());
            Assert.All(PlayTests.Enemies(), u => Assert.Contains(u.name, Tier(1)));
            ClearWave(player);
            Assert.Equal("500", Run.Text(Hud + "AdditionalUI/ScoreText"));
            // Wave 3, the boss wave: one boss of power 15 (the wave's power), tier 5.
            wave = Arrivals(1);
            Assert.Contains("WaveBossPanel(Clone)/Value: 3/3", Commands.Show());
            Assert.Equal(Tier(5), wave.Select(u => u.name));
            Assert.True(wave[0].isBoss);
            ClearWave(player);
            Assert.Equal("2000", Run.Text(Hud + "AdditionalUI/ScoreText"));
            Assert.Equal("1300/5000", Run.Text("GameManager/ExpPanel/XpText")); // 100 a unit, the boss 800

            // Wave 4 is past the last: the mission is complete, the next level unlocked with its bonus.
            PlayTests.Do("wait 1");
            Assert.Equal(new[] { "GameMissionCompleteUI" }, Run.Screens());
            Assert.Equal("3", Run.Text("GameManager/GameMissionCompleteUI/AdaptivePanel/UnlockBonusText"));
            Assert.Equal(3, CrystalsManager.GetCrystalsCount());
            Assert.Equal(1, PlayerPrefs.GetInt("game_level2"));
            Assert.Equal("game_level2", PlayerPrefs.GetString("lastUnlockedLevel"));
            Run.Do("tap GameManager/GameMissionCompleteUI/AdaptivePanel/btnContinue");
            Assert.Equal(new[] { "GameMainUI" }, Run.Screens());
            // Leaving saves the stars: past the last wave, one (saved as rating + 1).
            Run.Do("key Escape");
            Run.Do("tap GameManager/GamePauseUI/btnExit");
            Run.Do("wait 1");
            Assert.Equal("menu", SceneManager.GetActiveScene().name);
            Assert.Equal(2, PlayerPrefs.GetInt("game_level1"));
            Assert.Empty(Run.Errors());
        }

        // The wave's gunners (not held) come at the player, stop within their range and shoot it down;
        // the first death leaves one respawn, the second loses the game.
        [Fact]
        public void TheEnemiesComeAtThePlayerAndShootItDownAndTheLastRespawnSpentLosesTheGame()
        {
            GameObject player = StartLevel();
            CharacterStats stats = player.GetComponent<CharacterStats>();
            for (int i = 0; i < 40 && PlayTests.Enemies().Length < 2; i++) Run.Do("wait 0.5");
            CharacterStats gunner = PlayTests.Enemies()[0];
            Assert.True(Vector3.Distance(gunner.transform.position, player.transform.position) > 20f);
            for (int i = 0; i < 60 && stats.currentHealth == stats.maxHealth; i++) Run.Do("wait 0.5");
            Assert.InRange(Vector3.Distance(gunner.transform.position, player.transform.position), 4f, 10f);
            Assert.True(stats.currentHealth < stats.maxHealth);
            for (int i = 0; i < 60 && player != null; i++) Run.Do("wait 0.5");
            Assert.Equal(new[] { "GameRespawnUIPVE" }, Run.Screens());
            Assert.Equal("1", Run.Text("GameManager/GameRespawnUIPVE/AdaptivePanel/RespawnsLeftCount"));

            Assert.Equal("", Run.Do("tap GameManager/GameRespawnUIPVE/AdaptivePanel/btnRespawn"));
            Assert.Equal(new[] { "GameMainUI" }, Run.Screens());
            player = Commands.At("Player_0");
            for (int i = 0; i < 60 && player != null; i++) Run.Do("wait 0.5");
            Run.Do("wait 1");
            Assert.Equal(new[] { "GameOverUI" }, Run.Screens());
            Assert.True(Commands.At("GameManager/GameOverUI/AdaptivePanel/LoseText").activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt("game_level1")); // no stars within the level's waves
            Assert.Empty(Run.Errors());
        }

        // Wave 1's brawlers (as draw 46 falls) close in and claw the player down; it respawns a second
        // later beside them, where they claw it down again, and the game is lost.
        [Fact]
        public void TheBrawlersClawThePlayerDownAgainWhereItRespawnsBesideThem()
        {
            GameObject player = StartLevel(46);
            for (int i = 0; i < 60 && player != null; i++) Run.Do("wait 0.5");
            Assert.All(PlayTests.Enemies(), u => Assert.Equal("Brawler(Clone)", u.name));
            Run.Do("wait 1");
            Run.Do("tap GameManager/GameRespawnUIPVE/AdaptivePanel/btnRespawn");
            player = Commands.At("Player_0");
            Assert.Contains(PlayTests.Enemies(), u => Vector3.Distance(u.transform.position, player.transform.position) < 2f);
            for (int i = 0; i < 60 && player != null; i++) Run.Do("wait 0.5");
            Run.Do("wait 1");
            Assert.Equal(new[] { "GameOverUI" }, Run.Screens());
            Assert.Empty(Run.Errors());
        }

        // A unit without a network agent is under local control: far from anyone, it goes on
        // searching for targets, the search no longer failing and ending its think loop.
        [Fact]
        public void AUnitWithoutANetworkAgentGoesOnSearchingForTargets()
        {
            StartLevel();
            Ai unit = Arrivals(1)[0].GetComponent<Ai>();
            Object.Destroy(unit.GetComponent<NetworkAgent>());
            unit.transform.position = new Vector3(300f, 1f, 300f);
            Run.Do("wait 0.1");
            unit.enabled = true;
            Run.Do("wait 3");
            Assert.Empty(Run.Errors());
        }

        // Units of a prefab with no health bar of their own (they never get a slider) still score as
        // they are shot down.
        [Fact]
        public void UnitsWithoutAHealthBarStillScoreWhenShotDown()
        {
            Run.Start();
            foreach (GameObject prefab in Prefabs.EnemyTiers()[0]) prefab.GetComponent<CharacterStats>().healthBarPrefab = null;
            GameObject player = StartLevel(0, false);
            ClearWave(player);
            Assert.Equal("200", Run.Text(Hud + "AdditionalUI/ScoreText")); // 100 a unit of power 1
            Assert.Empty(Run.Errors());
        }

        // Wave 1 shot down where it stands leaves a bonus (a rocket pack, as the random draw falls);
        // the player walks up to it, it flies in and fills the rocket slot by 20.
        [Fact]
        public void ADeathDropsABonusThatFliesToThePlayerNearItAndGrantsIt()
        {
            GameObject player = StartLevel();
            CharacterStats[] wave = Arrivals(2);
            Vector3 stood = wave[0].transform.position; // the wave's spawn point, as the random draw falls
            foreach (CharacterStats unit in wave) Shoot(player, unit);
            Bonus bonus = Object.FindObjectOfType<Bonus>();
            Vector3 lay = bonus.transform.position;
            Assert.Equal(Bonus.Bonus_type.ammo_rocket, bonus.bonus_type);
            Assert.InRange(Vector3.Distance(lay, stood), 0f, 4f); // thrown aside
            Assert.Equal("20", Run.Text(Hud + "WeaponButtons/btnExplosive/Text"));
            Vector3 to = (bonus.transform.position - player.transform.position).normalized * 60f;
            PlayTests.Do("press " + Hud + "TwinStickControlsMove");
            PlayTests.Do("drag " + Hud + "TwinStickControlsMove " + (int)to.x + " " + (int)to.z);
            for (int i = 0; i < 40 && bonus != null; i++) PlayTests.Do("wait 0.25");
            PlayTests.Do("release " + Hud + "TwinStickControlsMove");
            Assert.True(bonus == null);
            Assert.True(Vector3.Distance(player.transform.position, lay) > 2f); // drawn in from afar
            Assert.Equal("40", Run.Text(Hud + "WeaponButtons/btnExplosive/Text"));
            Assert.Empty(Run.Errors());
        }
    }
}
