// The enemy units the directors spawn (the director sets them to team 777): the survival director's
// tiers of Ai units, from tier 1's gunners and brawlers to the boss of the boss waves, each with its
// weapons (the AI kits of the weapons prefab, or shooters of its own), its power (what a wave counts,
// what a kill scores and pays in experience) and the bonuses it drops (BonusSpawner); the bonus
// pickups; and the training director's target, a plain unit of power 1 with no weapons or Ai.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.StandIn;

namespace Host
{
    public static partial class Prefabs
    {
        // The weapon ids of the enemies' own shooters, beside the AI kits of the weapons prefab.
        public const int ClawKit = 45, HackKit = 46, LauncherKit = 47, GunKit = 48;
        static GameObject[][] enemyTiers;
        static List<BonusPrefab> bonusDrops;

        // DirectorSurvive's actorPrefabsTier1..5 (index 0 is tier 1, index 4 the boss waves' tier 5).
        // A wave takes the first one or two of its tier, shuffled, each at its own spawn point.
        public static GameObject[][] EnemyTiers() => enemyTiers;

        // The bonus pickups with their weights, as a BonusSpawner's bonusPrefabs list holds them.
        public static List<BonusPrefab> BonusDrops() => bonusDrops;

        static GameObject RegisterEnemy() => Network("Enemy", () => Unit("Enemy", 50f, 3f));

        static void RegisterEnemies()
        {
            GameObject weapons = Engine.Prefab("PlayerWeapons");
            GameObject slowBullet = weapons.transform.Find("DroneGun").GetComponent<ShooterBullet>().bulletPrefab;
            List<BonusPrefab> drops = bonusDrops = Bonuses();
            // Gunners stop at range and shoot, and turn the beams kit on what comes near.
            GameObject gunner = Network("Gunner", () => EnemyGun(Enemy("Gunner", 1, 50f, 3f, drops, weapons, GunKit, BeamsKit, 15f, 10f), slowBullet));
            // Closes in and strikes with its claw.
            GameObject brawler = Network("Brawler", () =>
            {
                Ai ai = Enemy("Brawler", 1, 50f, 4f, drops, null, ClawKit, ClawKit, 2.5f, 1.5f);
                ai.GetComponent<NavMeshAgent>().stoppingDistance = 1.5f; // it walks up to its target, not into it
                BulletMelee claw = Bullet<BulletMelee>("Claw", 0f, 0f);
                claw.bulletType = global::Bullet.BulletType.Melee;
                claw.hitCapsuleRadius = 1f;
                claw.hitCapsulePoint1 = Build.Go("HitPoint1", claw.transform).transform;
                claw.hitCapsulePoint2 = Build.Go("HitPoint2", claw.transform).transform;
                claw.hitCapsulePoint2.localPosition = new Vector3(0f, 0f, 1.5f);
                ShooterBullet clawKit = Gun(ai.GetComponent<ComponentFinder>().weaponPlatform, "Claw", ClawKit, claw.gameObject, 60, null);
                clawKit.damage = 15f;
                clawKit.transform.Find("BarrelEnd").localPosition = Vector3.zero; // from its body, not from inside what it strikes
                return ai.gameObject;
            });
            // Runs at the nearest enemy and blows itself up there.
            GameObject kamikaze = Network("Kamikaze", () =>
            {
                Ai ai = Enemy("Kamikaze", 2, 40f, 5f, drops, weapons, KamikazeKit, KamikazeKit, 2.5f, 1f);
                ai.GetComponent<NavMeshAgent>().stoppingDistance = 1f;
                BulletExplosion boom = Bullet<BulletExplosion>("KamikazeBlast", 0f, 0f);
                boom.damage = 30f;
                boom.explosionRadius = 4f;
                boom.bulletType = global::Bullet.BulletType.Explosive;
                ai.GetComponent<CharacterStats>().deathEffectPrefab = boom.gameObject;
                return ai.gameObject;
            });
            // Circles its target as it shoots.
            GameObject drone = Network("EnemyDrone", () =>
            {
                Ai ai = Enemy("EnemyDrone", 2, 40f, 5f, drops, weapons, GunKit, BeamsKit, 12f, 6f);
                ai.alwaysMove = true;
                return EnemyGun(ai, slowBullet);
            });
            // Heals the most hurt of its team near it.
            GameObject medic = Network("Medic", () =>
            {
                Ai ai = Enemy("Medic", 3, 80f, 3f, drops, weapons, MedicKit, MedicKit, 8f, 4f);
                ai.healer = true;
                return ai.gameObject;
            });
            // Hacks the player's drones near it, which then fight for its team; shoots up close.
            GameObject hacker = Network("Hacker", () =>
            {
                Ai ai = Enemy("Hacker", 3, 80f, 3f, drops, null, HackKit, GunKit, 15f, 10f);
                HackField hack = Bullet<HackField>("EnemyHackField", 0f, 0f);
                hack.hitEffectPrefab = hitEffect;
                hack.hackDistance = 10f;
                hack.hackTime = 8f;
                hack.totalLifeTime = 1f;
                Gun(ai.GetComponent<ComponentFinder>().weaponPlatform, "Hacker", HackKit, hack.gameObject, 12, null);
                return EnemyGun(ai, slowBullet);
            });
            // Launches drones from afar, from its hatch on the ground; shoots up close.
            GameObject carrier = Network("Carrier", () =>
            {
                Ai ai = Enemy("Carrier", 4, 200f, 2f, drops, null, LauncherKit, GunKit, 20f, 15f);
                ShooterDrone launcher = Shooter<ShooterDrone>(ai.GetComponent<ComponentFinder>().weaponPlatform, "DroneLauncher", LauncherKit, drone, 6, null);
                launcher.transform.Find("BarrelEnd").localPosition = new Vector3(0f, -1f, 1.5f);
                return EnemyGun(ai, slowBullet);
            });
            // The boss waves' unit: the gun drone's kits, and bonuses on its death for sure.
            GameObject boss = Network("Boss", () =>
            {
                Ai ai = Enemy("Boss", 15, 300f, 2f, drops, weapons, GunsKit, BeamsKit, 15f, 10f);
                ai.GetComponent<CharacterStats>().isBoss = true;
                BonusSpawner bonuses = ai.GetComponent<BonusSpawner>();
                bonuses.overallDropChance = 100f;
                bonuses.bonusDropCount = 3;
                return ai.gameObject;
            });
            enemyTiers = new[]
            {
                new[] { gunner, brawler },
                new[] { gunner, kamikaze, drone },
                new[] { drone, medic, hacker },
                new[] { carrier, hacker, kamikaze },
                new[] { boss },
            };
        }

        // The enemies' own gun (GunKit): the gun drone's slow bullets, fewer and weaker.
        static GameObject EnemyGun(Ai ai, GameObject slowBullet)
        {
            ShooterBullet gun = Gun(ai.GetComponent<ComponentFinder>().weaponPlatform, "EnemyGun", GunKit, slowBullet, 90, null);
            gun.damage = 4f;
            return ai.gameObject;
        }

        // An Ai unit that hunts the nearest unit of another team: it closes to stop, fires within
        // shoot, with its primary weapon from afar and its energy weapon within a third of shoot.
        static Ai Enemy(string name, int power, float health, float speed, List<BonusPrefab> drops, GameObject weapons,
            int primary, int energy, float shoot, float stop)
        {
            GameObject go = Unit(name, health, speed);
            // Its pivot is the body's centre, which the nav mesh agent holds 1 above the ground (where
            // BonusSpawner lifts a unit spawned on it); its eyes are within the body.
            go.GetComponent<CapsuleCollider>().center = Vector3.zero;
            go.GetComponent<NavMeshAgent>().baseOffset = 1f;
            go.GetComponent<ComponentFinder>().eyePoint.localPosition = new Vector3(0f, 0.5f, 0f);
            go.GetComponent<CharacterStats>().power = power;
            WeaponManager wm = go.GetComponent<WeaponManager>();
            wm.weaponsPrefab = weapons;
            wm.primaryWeaponNum = primary;
            wm.energyWeaponNum = energy;
            BonusSpawner bonuses = go.AddComponent<BonusSpawner>();
            bonuses.overallDropChance = 50f;
            bonuses.bonusDropCount = 1;
            bonuses.bonusPrefabs = drops;
            Ai ai = go.AddComponent<Ai>();
            ai.autoWeaponChange = primary != energy;
            ai.scanRadius = 40f;
            ai.shootRadius = shoot;
            ai.stopRadius = stop;
            ai.rotationSpeed = 60f;
            StatusEffects(go);
            return ai;
        }

        // One pickup a bonus type, weighted for BonusSpawner's draw: health the likeliest.
        static List<BonusPrefab> Bonuses()
        {
            var drops = new List<BonusPrefab>();
            int[] weights = { 30, 15, 15, 10, 15, 15 }; // health, ammo_rocket, ammo_energy, ammo_drone, force_field, crystals
            for (int i = 0; i < weights.Length; i++)
            {
                var type = (Bonus.Bonus_type)i;
                drops.Add(new BonusPrefab { bp = Network("Bonus_" + type, () => BonusPickup(type)), dropChance = weights[i] });
            }
            return drops;
        }

        // Thrown aside when dropped, it slows to a stop 1 above the ground; a player entering its
        // 3-unit field draws it in.
        static GameObject BonusPickup(Bonus.Bonus_type type)
        {
            GameObject go = Build.Go("Bonus_" + type, null, typeof(SphereCollider), typeof(Rigidbody));
            go.layer = 2; // Ignore Raycast
            SphereCollider field = go.GetComponent<SphereCollider>();
            field.isTrigger = true;
            field.radius = 3f;
            Rigidbody rb = go.GetComponent<Rigidbody>();
            rb.useGravity = false;
            rb.drag = 3f;
            go.AddComponent<Bonus>().bonus_type = type;
            return go;
        }
    }
}
