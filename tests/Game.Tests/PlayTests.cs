using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    // Level 1 as a player plays it: the controls, each bullet family's damage and the rules they rest on.
    // Wave 1's two enemies (50 health) stand together at (0, 0, 20); the player starts at (0, 0, -5)
    // facing them. The waves are held still (see Do), so each test measures its weapon alone.
    public class PlayTests
    {
        const string Hud = "GameManager/GameMainUI/", Buttons = Hud + "WeaponButtons/";
        const string Move = Hud + "TwinStickControlsMove", Fire = Hud + "btnFire";

        static GameObject StartLevel(params (string key, int value)[] prefs)
        {
            Run.Start();
            ScreensTests.SeenTutorials();
            // The loadout of the active set (0), which the respawn screen's sets load.
            foreach (var (key, value) in prefs)
            {
                PlayerPrefs.SetInt(key, value);
                PlayerPrefs.SetInt(key + "0", value);
            }
            Do("tap MenuManager/MenuUI/AdaptivePanel/LowerButtonsPanel/btnSingleplayer");
            Do("tap MenuManager/LevelSelectUI/AdaptivePanel/LevelSelectPanel/LevelScrollGrid/Content/LevelRow_1/game_level1");
            Do("wait 1");
            Do("tap GameManager/GameRespawnUIPVE/AdaptivePanel/btnRespawn");
            Do("wait 4");
            return Commands.At("Player_0");
        }

        internal static CharacterStats[] Enemies() =>
            Object.FindObjectsOfType<CharacterStats>().Where(c => c.GetComponent<NetworkAgent>().TeamId == GameSettings.NEUTRAL_TEAM_ID).ToArray();

        // Applies a host command and runs the game after it as Run.Do does, switching off the Ai of
        // each enemy as it spawns: it stands where the director put it and never fires.
        internal static void Do(string line)
        {
            Commands.Run(line, out float wait);
            for (int i = (int)System.Math.Ceiling(wait * 60f - 1e-3f); i > 0; i--)
            {
                foreach (CharacterStats enemy in Enemies()) enemy.GetComponent<Ai>().enabled = false;
                Engine.RunFrames(1);
            }
        }

        static float[] Health(CharacterStats[] units) => units.Select(u => u == null ? 0f : u.currentHealth).ToArray();

        // Walks forward on the joystick for the given time (3 units a second once under way).
        static void Walk(float seconds)
        {
            Do("press " + Move);
            Do("drag " + Move + " 0 60");
            Do("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Do("release " + Move);
        }

        static void FireOnce()
        {
            Commands.Run("press " + Fire, out _);
            Engine.RunFrames(3);
            Commands.Run("release " + Fire, out _);
        }

        static void HoldFire(float seconds)
        {
            Do("press " + Fire);
            Do("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Do("release " + Fire);
        }

        // A shot of the rifle's bullet from an enemy's gun (team 777) at the player's chest.
        static void EnemyRifleShot(GameObject player, float damage)
        {
            GameObject rifleBullet = Engine.Prefab("PlayerWeapons").transform.Find("Weapon0").GetComponent<ShooterBullet>().bulletPrefab;
            GameObject b = rifleBullet.Spawn(player.transform.position + new Vector3(0f, 0.5f, 10f), Quaternion.LookRotation(new Vector3(0f, 0f, -1f)));
            b.GetComponent<Bullet>().SetBullet(777, damage);
            Engine.RunFrames(3);
        }

        [Fact]
        public void TheJoystickMovesThePlayerThePadTurnsItAndASlotButtonSwitchesTheWeaponTheFireButtonFires()
        {
            GameObject player = StartLevel();
            Walk(1f);
            Assert.InRange(player.transform.position.z, -2f, 0f);
            Assert.Equal(0f, player.transform.position.x, 3);

            Do("tap " + Buttons + "btnEnergy");
            Assert.Equal(30, player.GetComponent<WeaponManager>().ActiveWeaponNum);
            HoldFire(1f);
            Assert.Equal("16", Run.Text(Buttons + "btnEnergy/Text")); // a laser shot every 0.4 s, held 1.5 s, from 20

            // The look pad turns the turret by half a degree a pixel (the default sensitivity).
            Transform turret = player.GetComponent<ComponentFinder>().weaponPlatform;
            Do("press " + Hud + "ThirdPersonControls");
            Do("drag " + Hud + "ThirdPersonControls 60 0");
            Do("release " + Hud + "ThirdPersonControls");
            Assert.Equal(30f, turret.eulerAngles.y, 0);
            Assert.Empty(Run.Errors());
        }

        // The camera, off while the player spawns (its search for a player under way) and on again,
        // finds the player and follows it; off mid-shake and on again, it shakes at the next hit.
        [Fact]
        public void TheCameraFindsAPlayerSpawnedWhileItWasOffAndShakesAgainAfterBeingOffMidShake()
        {
            Run.Start();
            ScreensTests.SeenTutorials();
            Do("tap MenuManager/MenuUI/AdaptivePanel/LowerButtonsPanel/btnSingleplayer");
            Do("tap MenuManager/LevelSelectUI/AdaptivePanel/LevelSelectPanel/LevelScrollGrid/Content/LevelRow_1/game_level1");
            Do("wait 1");
            GameObject camera = Commands.At("Main Camera");
            camera.SetActive(false);
            Do("tap GameManager/GameRespawnUIPVE/AdaptivePanel/btnRespawn");
            camera.SetActive(true);
            Do("wait 2");
            CharacterStats player = Commands.At("Player_0").GetComponent<CharacterStats>();
            Transform anchor = player.GetComponent<ComponentFinder>().cameraPosThirdPerson;
            Assert.True(Vector3.Distance(camera.transform.position, anchor.position) < 0.1f);

            player.TakeDamage(20f, Vector3.zero, Bullet.BulletType.Ballistic, 1);
            camera.SetActive(false);
            camera.SetActive(true);
            Do("wait 1");
            player.TakeDamage(20f, Vector3.zero, Bullet.BulletType.Ballistic, 1);
            float shake = 0f;
            for (int i = 0; i < 8; i++)
            {
                Engine.RunFrames(1);
                shake = Mathf.Max(shake, Vector3.Distance(camera.transform.position, anchor.position));
            }
            Assert.True(shake > 0.1f);
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void InTwinStickModeTheLookStickAimsAndFiresAndTheFireButtonFiresWhereTheTurretLooks()
        {
            GameObject player = StartLevel(("enableThirdPerson", 0));
            Transform turret = player.GetComponent<ComponentFinder>().weaponPlatform;
            // A gamepad's look stick (its vertical axis inverted) aims and, pushed, fires.
            Do("axis HorizontalLook 1");
            Assert.Equal(90f, turret.eulerAngles.y, 0);
            Do("axis HorizontalLook 0");
            Do("axis VerticalLook -1");
            Do("wait 1");
            Do("axis VerticalLook 0");
            Assert.Empty(Enemies());

            // The next wave comes from a side: the on-screen look joystick, pushed halfway, aims
            // without firing; the fire button then fires where the turret looks.
            for (int i = 0; i < 20 && Enemies().Length == 0; i++) Do("wait 0.5");
            CharacterStats[] wave = Enemies();
            Vector3 to = (wave[0].transform.position - player.transform.position).normalized * 30f;
            Do("press " + Hud + "TwinStickControlsLook");
            Do("drag " + Hud + "TwinStickControlsLook " + (int)to.x + " " + (int)to.z);
            Do("release " + Hud + "TwinStickControlsLook");
            Assert.Equal(wave.Select(e => 50f), Health(wave));
            HoldFire(1f);
            Assert.All(Health(wave), h => Assert.True(h < 50f));
            Assert.Empty(Run.Errors());
        }

        // One press: one rifle shot (10 damage) at the front enemy; holding on kills both.
        [Fact]
        public void ARifleHitTakesItsDamageTheBarShowsItAndAUnitAtZeroHealthDiesAndIsRemoved()
        {
            StartLevel();
            CharacterStats[] enemies = Enemies();
            FireOnce();
            Do("wait 0.2");
            Assert.Equal(new[] { 40f, 50f }, Health(enemies).OrderBy(h => h));
            CharacterStats hit = enemies.First(e => e.currentHealth == 40f);
            Assert.Equal(0.8f, hit.HealthSlider.GetComponentInChildren<UnityEngine.UI.Slider>().value, 3);

            HoldFire(1f);
            Assert.All(enemies, e => Assert.True(e == null));
            Assert.Equal("200", Run.Text(Hud + "AdditionalUI/ScoreText"));
            Assert.Empty(Run.Errors());
        }

        // A hit shows the unit's bar for its life time (2 s), then hides it, also when the bar was
        // switched off and on meanwhile; a cloaked unit's bar stays unseen when hit again.
        [Fact]
        public void AHitShowsTheUnitsBarForItsTimeAndACloakedUnitsBarStaysUnseen()
        {
            StartLevel();
            FireOnce();
            Do("wait 0.2");
            CharacterStats hit = Enemies().First(e => e.currentHealth == 40f);
            GameObject bar = hit.HealthSlider.gameObject;
            Assert.True(bar.activeSelf);
            bar.SetActive(false);
            bar.SetActive(true);
            Do("wait 3");
            Assert.False(bar.activeSelf);

            hit.HealthSlider.SetInvisible(true); // as the cloak of the unit's player does
            FireOnce();
            Do("wait 0.5");
            FireOnce();
            Do("wait 0.2");
            Assert.Equal(20f, hit.currentHealth);
            Assert.Equal(0f, bar.GetComponent<CanvasGroup>().alpha);
            Assert.Empty(Run.Errors());
        }

        // A gun of fixed spread with a single pellet fires it straight ahead; a trigger released and
        // pressed again within a shot's interval waits the whole interval (the laser's 0.4 s).
        [Fact]
        public void ASinglePelletOfFixedSpreadFliesStraightAndAReleasedTriggerKeepsTheShotInterval()
        {
            GameObject player = StartLevel();
            CharacterStats[] enemies = Enemies();
            player.GetComponentsInChildren<ShooterBullet>().Single(s => s.name == "Weapon0").chaoticSpread = false;
            FireOnce();
            Do("wait 0.2");
            Assert.Equal(new[] { 40f, 50f }, Health(enemies).OrderBy(h => h));

            Do("tap " + Buttons + "btnEnergy");
            WeaponSlot energy = player.GetComponents<WeaponSlot>().Single(w => w.weaponType == WeaponManager.WeaponType.Energy);
            Commands.Run("press " + Fire, out _);
            for (int i = 0; i < 60 && energy.ammo == 20f; i++) Engine.RunFrames(1);
            float shot = Time.time;
            Engine.RunFrames(6);
            Commands.Run("release " + Fire, out _);
            Engine.RunFrames(8);
            Commands.Run("press " + Fire, out _);
            for (int i = 0; i < 60 && energy.ammo == 19f; i++) Engine.RunFrames(1);
            Commands.Run("release " + Fire, out _);
            Assert.InRange(Time.time - shot, 0.39f, 0.45f);
            Assert.Empty(Run.Errors());
        }

        // Frost slows a unit for its time; a unit put away frozen (as the pool does) comes back at its
        // speed, and frost slows it again.
        [Fact]
        public void FrostSlowsAUnitForItsTimeAndAUnitPutAwayFrozenComesBackAtItsSpeed()
        {
            StartLevel();
            CharacterStats enemy = Enemies()[0];
            UnityEngine.AI.NavMeshAgent agent = enemy.GetComponent<UnityEngine.AI.NavMeshAgent>();
            SpecialBulletEffectApplyer effects = enemy.GetComponent<SpecialBulletEffectApplyer>();
            float speed = agent.speed;
            effects.ApplyEffect(Bullet.BulletSpecialEffect.Frost, 0.5f, 2f, 0);
            Assert.Equal(speed / 2f, agent.speed, 3);
            enemy.gameObject.SetActive(false);
            enemy.gameObject.SetActive(true);
            Assert.Equal(speed, agent.speed, 3);
            effects.ApplyEffect(Bullet.BulletSpecialEffect.Frost, 0.5f, 2f, 0);
            Assert.Equal(speed / 2f, agent.speed, 3);
            Do("wait 3");
            Assert.Equal(speed, agent.speed, 3);
            Assert.Empty(Run.Errors());
        }

        // A rocket explodes where it meets a unit or the ground: its blast hurts every unit within 3
        // units, less with their distance and, past 60% of its 40-unit range, with the distance flown.
        [Fact]
        public void ARocketsBlastHurtsTheUnitsAroundItLessFromFarther()
        {
            GameObject player = StartLevel();
            CharacterStats[] enemies = Enemies();
            Do("tap " + Buttons + "btnExplosive");
            Do("press " + Move);
            Do("drag " + Move + " 0 -60");
            Do("wait 1.5");
            Do("release " + Move);
            Assert.InRange(player.transform.position.z, -12f, -10f);
            FireOnce();
            Do("wait 2");
            float[] health = Health(enemies);
            // The unit it meets takes the full 60 and dies; the one beside it takes the blast, less for
            // the 30 units flown: 60 * (1 - 30 / 40) / 0.4 = 37.5.
            Assert.Equal(0f, health.Min());
            Assert.Equal(12.5f, health.Max(), 2);

            // Up close the next rocket leaves the muzzle (a unit ahead) inside the one the blast hurt,
            // too soon to explode: it hits it all the same, with its hit effect.
            Walk(9.4f);
            Assert.InRange(player.transform.position.z, 18.5f, 19f);
            FireOnce();
            Do("wait 2");
            Assert.All(enemies, e => Assert.True(e == null));
            Assert.Equal("18", Run.Text(Buttons + "btnExplosive/Text"));
            Assert.Empty(Run.Errors());
        }

        // The medic drone's sticky beam heals the hurt player 10 a tick, 0.2 s apart, up to full.
        [Fact]
        public void TheMedicDronesBeamHealsThePlayerTickByTickUpToFullHealth()
        {
            GameObject player = StartLevel((ArmoryManager.droneKey, 1));
            CharacterStats stats = player.GetComponent<CharacterStats>();
            Do("wait 7"); // the shield the player spawns with is down
            EnemyRifleShot(player, 45f);
            Assert.Equal(55f, stats.currentHealth);
            Do("tap " + Buttons + "btnSpecial1");
            var seen = new System.Collections.Generic.List<(float time, float health)> { (Time.time, stats.currentHealth) };
            for (int i = 0; i < 300 && stats.currentHealth < 100f; i++)
            {
                Engine.RunFrames(1);
                if (stats.currentHealth != seen[seen.Count - 1].health) seen.Add((Time.time, stats.currentHealth));
            }
            Assert.Equal(new[] { 55f, 65f, 75f, 85f, 95f, 100f }, seen.Select(s => s.health));
            for (int i = 2; i < seen.Count; i++) Assert.True(seen[i].time - seen[i - 1].time >= 0.2f);
            Assert.Empty(Run.Errors());
        }

        // A sticky beam without a static hit effect (which its loop takes as optional) still goes out at
        // the end of its life, so the drone's next shot lights it again and it heals once more.
        [Fact]
        public void AStickyBeamWithoutItsStaticHitEffectGoesOutAtTheEndOfItsLife()
        {
            GameObject player = StartLevel((ArmoryManager.droneKey, 1));
            CharacterStats stats = player.GetComponent<CharacterStats>();
            Do("wait 7");
            EnemyRifleShot(player, 45f);
            Do("tap " + Buttons + "btnSpecial1");
            BeamSticky beam = Commands.At("Drone1(Clone)").GetComponentInChildren<BeamSticky>(true);
            beam.hitEffectStatic = null;
            var lit = new System.Collections.Generic.List<bool> { beam.gameObject.activeSelf };
            for (int i = 0; i < 300; i++)
            {
                Engine.RunFrames(1);
                if (beam.gameObject.activeSelf != lit[lit.Count - 1]) lit.Add(beam.gameObject.activeSelf);
            }
            Assert.Equal(new[] { false, true, false }, lit);
            Assert.Equal(100f, stats.currentHealth);
            EnemyRifleShot(player, 45f);
            Do("wait 3");
            Assert.Equal(100f, stats.currentHealth);
            Assert.Empty(Run.Errors());
        }

        // The artillery strike's last shell lands on the front enemy: 10 to it, the blasts around it
        // hurt both a little. A later strike whose shells find no ground below (past the field's far
        // edge) hurts nothing there, and not the unit the earlier shell hit.
        [Fact]
        public void AnArtilleryShellHurtsWhereItLandsNotWhereAnEarlierShellLanded()
        {
            GameObject player = StartLevel();
            CharacterStats[] enemies = Enemies();
            GameObject strike = player.GetComponentsInChildren<ShooterBullet>(true).Single(s => s.name == "ArtStrike").bulletPrefab;
            foreach (float z in new[] { 5f, 45f }) // the last shell 15 ahead: at the enemies, past the edge
            {
                strike.Spawn(new Vector3(0f, 0f, z), Quaternion.identity).GetComponent<Bullet>().SetBullet(0, 10f);
                Do("wait 2");
                Assert.Equal(new[] { 38.75f, 41.25f }, Health(enemies).OrderBy(h => h));
            }
            Assert.Empty(Run.Errors());
        }

        // The blade reaches a few units ahead: a swing from afar misses, a swing up close hits the
        // nearest enemy with the blade's 40 (and its spinning blades hit what they touch). Its model
        // here has no Animator of its own: the swing runs on without one.
        [Fact]
        public void AMeleeSwingHurtsOnlyWhatIsWithinReach()
        {
            GameObject player = StartLevel();
            Object.DestroyImmediate(Engine.Prefab("Melee/Melee0").GetComponent<ShooterMelee>().meleeWeaponModel.GetComponent<Animator>());
            CharacterStats[] enemies = Enemies();
            Do("tap " + Buttons + "btnSpecial3");
            Do("wait 4");
            Assert.Equal(new[] { 50f, 50f }, Health(enemies));
            Assert.False(player.GetComponent<PlayerController>().ActionRunning);
            Walk(6.5f);
            Do("tap " + Buttons + "btnSpecial3");
            Do("wait 1");
            Assert.Contains(Health(enemies), h => h <= 10f);
            Assert.Empty(Run.Errors());
        }

        // The blade's spinning blades spin for their 3 seconds: what they touch and do not hurt (here
        // eight enemy bullets crossing them) spends none of their damage, so they do not end early.
        [Fact]
        public void TheSpinningBladesSpendTheirDamageOnlyOnWhatTheyHurt()
        {
            StartLevel();
            Do("tap " + Buttons + "btnSpecial3");
            BulletBlades blades = Object.FindObjectsOfType<BulletBlades>().Single();
            Do("wait 0.5");
            GameObject slow = Engine.Prefab("PlayerWeapons").transform.Find("DroneGun").GetComponent<ShooterBullet>().bulletPrefab;
            for (int i = 0; i < 8; i++)
            {
                slow.Spawn(new Vector3(-8f, 0.5f, -2f), Quaternion.LookRotation(Vector3.right)).GetComponent<Bullet>().SetBullet(777, 1f);
                Engine.RunFrames(6);
            }
            Do("wait 1.5");
            Assert.True(blades.gameObject.activeSelf);
            Assert.Empty(Run.Errors());
        }

        // A melee hit strikes up to three enemies at once (level 2's first wave brings three, set here
        // side by side within the blade's reach, none hiding another), each with the hit's damage.
        [Fact]
        public void AMeleeHitStrikesUpToThreeEnemiesAtOnce()
        {
            Run.Start();
            ScreensTests.SeenTutorials();
            PlayerPrefs.SetInt("game_level2", 1);
            Do("tap MenuManager/MenuUI/AdaptivePanel/LowerButtonsPanel/btnSingleplayer");
            Do("tap MenuManager/LevelSelectUI/AdaptivePanel/LevelSelectPanel/LevelScrollGrid/Content/LevelRow_1/game_level2");
            Do("wait 1");
            Do("tap GameManager/GameRespawnUIPVE/AdaptivePanel/btnRespawn");
            for (int i = 0; i < 20 && Enemies().Length < 3; i++) Do("wait 0.5");
            CharacterStats[] enemies = Enemies();
            Assert.Equal(3, enemies.Length);
            float y = enemies[0].transform.position.y;
            for (int i = 0; i < 3; i++) enemies[i].transform.position = new Vector3(i * 1.2f - 1.2f, y, i == 1 ? 10.6f : 9.6f);
            GameObject hit = Engine.Prefab("Melee/Melee0").GetComponent<ShooterMelee>().bulletPrefab;
            hit.Spawn(new Vector3(0f, y + 0.5f, 8.5f), Quaternion.identity).GetComponent<Bullet>().SetBullet(0, 10f);
            Do("wait 0.5");
            Assert.Equal(enemies.Select(e => e.maxHealth - 10f), Health(enemies));
            Assert.Empty(Run.Errors());
        }

        // The hammer's shock wave hurts 40 at the muzzle, falling to 10 at its 10-unit range: the
        // enemies it meets some 6.5 units out take about 20 each.
        [Fact]
        public void TheHammersShockWaveHurtsLessTheFartherItHasTravelled()
        {
            GameObject player = StartLevel((ArmoryManager.meleeWeaponKey, 1));
            CharacterStats[] enemies = Enemies();
            Walk(5f);
            Assert.InRange(player.transform.position.z, 10f, 12f);
            Do("tap " + Buttons + "btnSpecial3");
            Do("wait 2");
            Assert.All(Health(enemies), h => Assert.InRange(50f - h, 17f, 23f));
            Assert.Empty(Run.Errors());
        }

        // Model 1's kit drops a healing field: 10 health a second to its own team within 5 units,
        // for its 3.5 seconds.
        [Fact]
        public void AHealingFieldHealsItsTeamInRangeOnceASecondForItsLifetime()
        {
            GameObject player = StartLevel((ArmoryManager.playerKey, 1));
            CharacterStats stats = player.GetComponent<CharacterStats>();
            Do("wait 7");
            EnemyRifleShot(player, 100f);
            Assert.Equal(60f, stats.currentHealth);
            Do("tap " + Buttons + "btnSpecial2");
            Do("wait 5");
            Assert.Equal(90f, stats.currentHealth);
            Assert.Empty(Run.Errors());
        }

        // A bullet spares its own team; the shield a player spawns with takes enemy hits in place of
        // its health until it collapses.
        [Fact]
        public void ABulletSparesItsTeamAndTheSpawnShieldTakesEnemyHitsBeforeHealth()
        {
            GameObject player = StartLevel();
            CharacterStats stats = player.GetComponent<CharacterStats>();
            Transform shield = player.GetComponent<ComponentFinder>().forceField;
            GameObject rifleBullet = Engine.Prefab("PlayerWeapons").transform.Find("Weapon0").GetComponent<ShooterBullet>().bulletPrefab;
            GameObject own = rifleBullet.Spawn(player.transform.position + new Vector3(0f, 0.5f, 10f), Quaternion.LookRotation(new Vector3(0f, 0f, -1f)));
            own.GetComponent<Bullet>().SetBullet(0, 30f);
            Engine.RunFrames(3);
            Assert.Equal(100f, stats.currentHealth);
            Assert.Equal(1f, shield.localScale.x, 3);

            EnemyRifleShot(player, 30f);
            Assert.Equal(100f, stats.currentHealth);
            Assert.InRange(shield.localScale.x, 0.9f, 0.99f);

            Do("wait 7");
            Assert.False(shield.GetComponent<Collider>().enabled);
            EnemyRifleShot(player, 30f);
            Assert.Equal(70f, stats.currentHealth);
            Assert.Equal("0.7", Commands.Show().Split('\n').First(l => l.StartsWith(Hud + "PlayerHealthSlider: ")).Split(' ')[1]);
            Assert.Empty(Run.Errors());
        }

        // The energy slot holds 20 shots and gives way to the primary when empty; the rifle heats by
        // each shot, faster than it cools, and past its limit holds fire for 2 seconds.
        [Fact]
        public void AnEmptySlotGivesWayToThePrimaryAndAnOverheatedWeaponHoldsFire()
        {
            GameObject player = StartLevel();
            WeaponManager weapons = player.GetComponent<WeaponManager>();
            Do("tap " + Buttons + "btnEnergy");
            HoldFire(9f);
            Assert.Equal(" - ", Run.Text(Buttons + "btnEnergy/Text"));
            Assert.Equal(0, weapons.ActiveWeaponNum);
            // Tapped, the empty slot's button flashes its error, again after a pause in the flash.
            for (int i = 0; i < 2; i++)
            {
                Commands.Run("tap " + Buttons + "btnEnergy", out _);
                Engine.RunFrames(1);
                Assert.True(Commands.At(Buttons + "btnEnergy/ErrorImage").activeSelf);
                Do("key Escape");
                Do("tap GameManager/GamePauseUI/btnResume");
            }

            WeaponSlot rifle = player.GetComponents<WeaponSlot>().Single(w => w.weaponType == WeaponManager.WeaponType.Primary);
            Do("wait 3");
            float pressed = Time.time;
            Do("press " + Fire);
            for (int i = 0; i < 200 && rifle.CanShoot(); i++) Do("wait 0.1");
            Assert.InRange(Time.time - pressed, 8f, 12f); // 0.05 heat a shot, 0.31 cooled a second
            Do("release " + Fire);
            Do("wait 1");
            Assert.False(rifle.CanShoot());
            Do("wait 1");
            Assert.True(rifle.CanShoot());

            // A slot switched off in its lockout starts the lockout again when switched on, and ends it.
            Do("press " + Fire);
            for (int i = 0; i < 200 && rifle.CanShoot(); i++) Do("wait 0.1");
            Do("release " + Fire);
            rifle.enabled = false;
            rifle.enabled = true;
            Do("wait 2.5");
            Assert.True(rifle.CanShoot());

            // The player put away and out again gets its slots anew, and its slot buttons switch by them.
            player.SetActive(false);
            player.SetActive(true);
            Do("wait 1");
            Do("tap " + Buttons + "btnEnergy");
            Assert.Equal(30, weapons.ActiveWeaponNum);
            Assert.Empty(Run.Errors());
        }

        // Model 0's class kit has one charge: used, it shows "-" and refuses until it regenerates.
        [Fact]
        public void AnAbilityRefusesWhileItCoolsDownAndIsReadyAgainAfterItsRegenTime()
        {
            StartLevel();
            string text = Buttons + "btnSpecial2/Text";
            Assert.Equal("1", Run.Text(text));
            Do("tap " + Buttons + "btnSpecial2");
            Assert.Equal("-", Run.Text(text));
            Assert.Contains(Commands.All(), t => t.name == "AirStrike(Clone)" && t.gameObject.activeSelf);
            Do("wait 5");
            Commands.Run("tap " + Buttons + "btnSpecial2", out _);
            Engine.RunFrames(1);
            Assert.True(Commands.At(Buttons + "btnSpecial2/ErrorImage").activeSelf);
            Assert.DoesNotContain(Commands.All(), t => t.name == "AirStrike(Clone)" && t.gameObject.activeSelf);
            Do("wait 15");
            Assert.Equal("1", Run.Text(text));
            Do("tap " + Buttons + "btnSpecial2");
            Assert.Equal("-", Run.Text(text));
            Assert.Contains(Commands.All(), t => t.name == "AirStrike(Clone)" && t.gameObject.activeSelf);

            // A charge given while the strike still fires ends the cooldown, and the strike ends on time.
            Do("wait 0.5");
            Commands.At("Player_0").GetComponent<WeaponManager>().RecieveSpecialBonusAmmo(2, false);
            Assert.Equal("1", Run.Text(text));
            Do("wait 4");
            Assert.DoesNotContain(Commands.All(), t => t.name == "AirStrike(Clone)" && t.gameObject.activeSelf);
            Assert.Empty(Run.Errors());
        }

        // The armory's drone (0, the gun drone) takes a place in the player's formation; the drone
        // mode button sends it at the enemies, where it fights.
        [Fact]
        public void TheDroneAbilityLaunchesTheArmorysDroneThatGuardsThePlayerOrAttacksByTheModeButton()
        {
            GameObject player = StartLevel();
            Walk(1.5f); // the enemies within the drone's 25-unit scan
            Do("tap " + Buttons + "btnSpecial1");
            Do("wait 2");
            Transform drone = Commands.At("Drone0(Clone)").transform;
            Assert.Equal(player.transform.position + new Vector3(-2f, 0.5f, -1f), drone.position);
            Assert.Equal("1", Run.Text(Buttons + "btnSpecial1/Text"));

            CharacterStats[] enemies = Enemies();
            Do("tap " + Hud + "btnDroneMode");
            Do("wait 10");
            Assert.True(Vector3.Distance(drone.position, new Vector3(0f, 0f, 20f)) < 10f); // from over 20 away
            Assert.All(enemies, e => Assert.True(e == null || e.currentHealth < 50f));
            Assert.Empty(Run.Errors());
        }

        // An enemy hacker's field (8 s on the drone) turns the drone to its team; a second one while
        // the first lasts holds it to the second's end, after which it is the player's again and
        // guards the player as before.
        [Fact]
        public void ADroneHackedAgainWhileHackedStaysSoToTheLastHacksEndAndThenGuardsThePlayerAgain()
        {
            StartLevel();
            Do("tap " + Buttons + "btnSpecial1");
            Do("wait 2");
            GameObject drone = Commands.At("Drone0(Clone)");
            NetworkAgent agent = drone.GetComponent<NetworkAgent>();
            GameObject field = Engine.Prefab("NetworkPrefabs/Hacker").GetComponentsInChildren<ShooterBullet>(true).First(s => s.name == "Hacker").bulletPrefab;
            void Hack() => field.Spawn(drone.transform.position, Quaternion.identity).GetComponent<Bullet>().SetBullet(777);
            Hack();
            Do("wait 5");
            Hack();
            Do("wait 5"); // past the first hack's end
            Assert.Equal(777UL, agent.TeamIdAi);
            Do("wait 4"); // past the second's
            Assert.Equal(0UL, agent.TeamIdAi);
            Assert.True(drone.GetComponent<Ai>().Protector);
            Assert.Empty(Run.Errors());
        }
    }
}
