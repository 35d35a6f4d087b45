using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    // The levels that force a mode: level 3's assault (two bases, each sending its units; a fallen
    // base ends the match) and level 0's training (targets at the Respawn points, a timer, stars by
    // the score).
    public class AssaultAndTrainingTests
    {
        const string Hud = "GameManager/GameMainUI/", Over = "GameManager/GameOverUI/AdaptivePanel/";

        static NetworkAgent Base(string name) => Commands.At(name + "(Clone)").GetComponent<NetworkAgent>();

        // The units a base or the training director spawned: neither a base nor the player.
        static NetworkAgent[] Units() =>
            Object.FindObjectsOfType<NetworkAgent>().Where(u => u.GetComponent<BaseSpawner>() == null && u.GetComponent<PlayerController>() == null).ToArray();

        static string Slider(string name) =>
            Commands.Show().Split('\n').First(l => l.StartsWith("BaseHealthBars/" + name + ": ")).Split(' ')[1];

        // A hit as a bullet of the other side deals it (the player's, 0, at a unit of team 777).
        static void Hit(NetworkAgent unit, float damage) =>
            unit.GetComponent<CharacterStats>().TakeDamage(damage, Vector3.zero, Bullet.BulletType.Ballistic, unit.TeamId == 777 ? 0UL : 777UL);

        static void HoldFire(int seconds)
        {
            Run.Do("press " + Hud + "btnFire");
            Run.Do("wait " + seconds);
            Run.Do("release " + Hud + "btnFire");
        }

        static void Look(int pixels)
        {
            Commands.Run("press " + Hud + "ThirdPersonControls", out _);
            Commands.Run("drag " + Hud + "ThirdPersonControls " + pixels + " 0", out _);
            Commands.Run("release " + Hud + "ThirdPersonControls", out _);
            Engine.RunFrames(1);
        }

        [Fact]
        public void TheBasesStandAtTheirPointsForTheirTeamsSendTheirUnitsShowTheirHealthAndRegenerate()
        {
            ScreensTests.Play(3);
            Run.Do("wait 6");
            NetworkAgent ally = Base("AllyBase"), enemy = Base("EnemyBase");
            Assert.Equal(Commands.At("BaseSpawnPos1").transform.position, ally.transform.position);
            Assert.Equal(Commands.At("BaseSpawnPos2").transform.position, enemy.transform.position);
            Assert.Equal((99UL, 0UL), (ally.PlayerId, ally.TeamId));
            Assert.Equal((777UL, 777UL), (enemy.PlayerId, enemy.TeamId));
            // Each base's army: level 3's StartEnemyPower, 4, in tier 1 units of power 1.
            foreach (NetworkAgent b in new[] { ally, enemy })
            {
                NetworkAgent[] units = Units().Where(u => u.PlayerId == b.PlayerId).ToArray();
                Assert.Equal(4, units.Length);
                Assert.All(units, u => Assert.Equal(b.TeamId, u.TeamId));
            }

            Assert.Equal("1", Slider("EnemyBaseHealthSlider"));
            Hit(enemy, 500f);
            Assert.Equal("0.5", Slider("EnemyBaseHealthSlider"));
            Assert.Equal("1", Slider("AllyBaseHealthSlider"));
            // A thousandth of its health a second at start tier 1.
            Run.Do("wait 3");
            Assert.InRange(enemy.CurrentHealth, 502f, 504f);
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void DestroyingTheEnemyBaseWinsTheMatchAndLosingTheAllyBaseLosesIt()
        {
            ScreensTests.Play(3);
            Run.Do("wait 1");
            Hit(Base("EnemyBase"), 10000f);
            Run.Do("wait 1");
            Assert.Equal(new[] { "GameOverUI" }, Run.Screens());
            Assert.True(Commands.At(Over + "WinText").activeSelf);
            // The win's 10000 points pay a crystal.
            Assert.Equal("10000", Run.Text(Over + "GameOverScoreText"));
            Assert.Equal("1", Run.Text(Over + "RewardGroup/RewardText"));
            Assert.Equal(1, CrystalsManager.GetCrystalsCount());

            // Again, the player waiting on the respawn screen while the units fight: a unit's bar
            // is hit with the HUD hidden, then the ally base falls.
            Run.Do("tap " + Over + "ButtonsGroup/btnRestart");
            Run.Do("wait 8");
            Assert.Equal(new[] { "GameRespawnUIPVE" }, Run.Screens());
            Hit(Units().First(u => u.TeamId == 777), 10f);
            Hit(Base("AllyBase"), 10000f);
            Run.Do("wait 1");
            Assert.Equal(new[] { "GameOverUI" }, Run.Screens());
            Assert.True(Commands.At(Over + "LoseText").activeSelf);
            Assert.Equal("0", Run.Text(Over + "GameOverScoreText"));
            Assert.Empty(Run.Errors());
        }

        // With the player idle, the units the bases send fight their way to the other side's base, stop
        // beside it and strike it until it falls: here the ally's army takes the enemy base within six
        // minutes, and the match is won.
        [Fact]
        public void TheArmiesTheBasesSendStrikeTheBaseTheyReachUntilItFallsAndTheMatchEnds()
        {
            ScreensTests.Play(3);
            for (int i = 0; i < 36 && !Run.Screens().Contains("GameOverUI"); i++) Run.Do("wait 10");
            Assert.Equal(new[] { "GameOverUI" }, Run.Screens());
            Assert.True(Commands.At(Over + "WinText").activeSelf);
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void TrainingKeepsItsTargetsAtTheRespawnPointsAndAtTimeOutSavesTheScoreOfItsKillsAsStars()
        {
            ScreensTests.Play(0);
            Vector3[] points = Commands.All().Where(t => t.name == "Respawn").Select(t => t.position).ToArray();
            NetworkAgent[] targets = Units();
            Assert.Equal(4, targets.Length);
            Assert.All(targets, t => Assert.Contains(t.transform.position, points));
            Assert.All(targets, t => Assert.Equal(777UL, t.TeamId));
            // The HUD's timer counts down the level's 60 seconds.
            Assert.Equal("0:57", Run.Text(Hud + "TimerGroup/TimerText"));

            // The fire button kills the target straight ahead, a hundred points; another takes its place.
            HoldFire(1);
            Assert.Equal("100", Run.Text(Hud + "AdditionalUI/ScoreText"));
            Run.Do("wait 1");
            Assert.Equal(4, Units().Length);
            Assert.All(Units(), t => Assert.Contains(t.transform.position, points));
            Assert.Equal("0:54", Run.Text(Hud + "TimerGroup/TimerText"));

            // Then for a while at the targets on the left, ahead and on the right in turn, and the
            // time runs out.
            int[] turns = { -74, 74, 74, -74 }; // 37 degrees at half a degree a pixel
            for (int i = 0; i < 12; i++)
            {
                Look(turns[i % 4]);
                HoldFire(1);
            }
            Run.Do("wait 32");
            Assert.Equal(new[] { "GameOverUI" }, Run.Screens());
            Assert.True(Commands.At(Over + "WinText").activeSelf);
            // 2000 against level 0's StartWaveScore of 3000: a star for each sixth of it past a
            // third, 2, saved one up.
            Assert.Equal("2000", Run.Text(Over + "GameOverScoreText"));
            Assert.Equal(3, PlayerPrefs.GetInt("game_level0"));

            // A lower score later keeps them.
            Run.Do("tap " + Over + "ButtonsGroup/btnRestart");
            Run.Do("wait 61");
            Assert.Equal(new[] { "GameOverUI" }, Run.Screens());
            Assert.Equal("0", Run.Text(Over + "GameOverScoreText"));
            Assert.Equal(3, PlayerPrefs.GetInt("game_level0"));
            Assert.Empty(Run.Errors());
        }
    }
}
