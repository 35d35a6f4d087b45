// The player's abilities, by ShooterSpecial slot (the number in the object's name): 1 launches the
// drone chosen in the armory, 2 is the player model's class kit, 3 swings the melee weapon chosen in
// the armory; and what they launch: the melee weapons, the drones (Ai units in drone mode, following
// the player's formation) and the kamikaze drone of the "Tech" kit.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Prefabs
    {
        /// <summary>
        /// RegisterAbilities fills these and Abilities copies them onto each player model, so a
        /// model built before registration gets null arrays in its slots.
        /// </summary>
        static ShooterMelee[] meleeWeapons;
        static GameObject[] droneModels;
        static GameObject kamikazeDrone;

        /// <summary>
        /// The weapons object goes to every drone's WeaponManager, which picks its kits from it by
        /// number.
        /// </summary>
        static void RegisterAbilities(GameObject weapons)
        {
            ItemStats[] melee = Data.meleeWeaponsStats;
            meleeWeapons = new ShooterMelee[melee.Length];
            for (int id = 0; id < melee.Length; id++)
            {
                // Each lambda captures its own copy of the index; if it captured the loop
                // variable, every lambda would see its final value, melee.Length, and index past
                // the end.
                int i = id;
                meleeWeapons[i] = UnityEngine.StandIn.Engine.RegisterPrefab("Melee/Melee" + i, () => Melee(i, melee[i]).gameObject).GetComponent<ShooterMelee>();
            }
            ItemStats[] drones = Data.dronesStats;
            droneModels = new GameObject[drones.Length];
            for (int id = 0; id < drones.Length; id++)
            {
                int i = id;
                // Drone id 1 is built as the medic drone and every other id as a gun drone.
                droneModels[i] = Network("Drone" + i, () => Drone("Drone" + i, drones[i], weapons, i == 1));
            }
            kamikazeDrone = Network("KamikazeDrone", () => Kamikaze(weapons));
        }

        // The ability slots on a player model's turret, its shield, drone formation and status effects.
        static void Abilities(GameObject player, int modelId)
        {
            ComponentFinder cf = player.GetComponent<ComponentFinder>();
            // The slots hang under the turret that ComponentFinder names, so the model must
            // already carry a ComponentFinder with weaponPlatform set.
            Transform turret = cf.weaponPlatform;

            ShooterSpecialDrone drone = Build.Go("Special1", turret).AddComponent<ShooterSpecialDrone>();
            // The launch point sits 1.5 ahead of the slot and 0.5 above it.
            Build.Go("BarrelEnd", drone.transform).transform.localPosition = new Vector3(0f, 0.5f, 1.5f);
            drone.droneModels = droneModels;
            drone.startAmmo = 2;
            drone.regularCooldownTime = 3f;
            drone.regenCooldownTime = 10f;

            ShooterSpecialBullet kit = Build.Go("Special2", turret).AddComponent<ShooterSpecialBullet>();
            kit.startAmmo = 1;
            kit.regularCooldownTime = 10f;
            kit.regenCooldownTime = 20f;
            kit.shootingTime = 2.5f;
            // Model 0 gets the strike kit and every other model id the tech kit.
            if (modelId == 0) StrikeKit(kit.transform); else TechKit(kit.transform);

            ShooterSpecialMelee melee = Build.Go("Special3", turret).AddComponent<ShooterSpecialMelee>();
            melee.startAmmo = 999;
            melee.shootersMelee = meleeWeapons;

            GameObject shield = Build.Go("ForceField", player.transform, typeof(SphereCollider), typeof(MeshRenderer));
            shield.layer = 21;
            shield.GetComponent<SphereCollider>().radius = 1.5f;
            shield.AddComponent<ForceFieldNetworked>();
            cf.forceField = shield.transform;

            Transform formation = Build.Go("DroneFormation", player.transform).transform;
            cf.droneFormationHelper = formation.gameObject.AddComponent<DroneFormationHelper>();
            // Two side slots one unit back and one centre slot three back; rearPosition is true
            // only for the centre slot, the one with x of 0.
            foreach (Vector3 p in new[] { new Vector3(-2f, 0f, -1f), new Vector3(2f, 0f, -1f), new Vector3(0f, 0f, -3f) })
            {
                DronePositionHelper slot = Build.Go("DronePosition", formation).AddComponent<DronePositionHelper>();
                slot.transform.localPosition = p;
                slot.rearPosition = p.x == 0f;
            }
            StatusEffects(player);
        }

        // What frost, fire and healing bullets show on a unit.
        static void StatusEffects(GameObject unit)
        {
            // Frost, fire and healing each get an effect prefab from the same Effect helper with
            // the same argument.
            SpecialBulletEffectApplyer e = unit.AddComponent<SpecialBulletEffectApplyer>();
            e.iceCubePrefab = Effect("IceCube", 1f);
            e.fireEffectPrefab = Effect("FireEffect", 1f);
            e.healingEffectPrefab = Effect("HealingEffect", 1f);
        }

        // Model 0's class kit: air, artillery and mortar strikes ahead, a sweeping laser, and a cloak.
        static void StrikeKit(Transform kit)
        {
            BulletAirStrike air = Bullet<BulletAirStrike>("AirStrike", 0f, 8f);
            air.maxLifeTime = 2.5f;
            air.explosionRadius = 3f;
            air.hitEffectPrefab = explosionEffect;
            // Two strike points, each paired with an upper point.
            air.hitPositions = new Transform[2];
            air.upperHitPositions = new Transform[2];
            for (int i = 0; i < 2; i++)
            {
                air.hitPositions[i] = Build.Go("HitPosition", air.transform).transform;
                // i * 3 - 1.5 gives x of -1.5 for i = 0 and 1.5 for i = 1, placing the hits on
                // either side of the centre.
                air.hitPositions[i].localPosition = new Vector3(i * 3f - 1.5f, 0f, 0f);
                air.upperHitPositions[i] = Build.Go("UpperHitPosition", air.transform).transform;
                air.upperHitPositions[i].localPosition = new Vector3(i * 3f - 1.5f, 10f, 0f);
                // The upper points sit 10 above their hit points, and the 90-degree turn about x
                // points their forward axis straight down.
                air.upperHitPositions[i].localRotation = Quaternion.Euler(90f, 0f, 0f);
            }
            Special(kit, "AirStrike", air.gameObject, 20, 60f);

            BulletArtStrike art = Bullet<BulletArtStrike>("ArtStrike", 0f, 0f);
            art.timeBetweenHits = 0.3f;
            art.explosionRadius = 4f;
            art.hitEffectPrefab = explosionEffect;
            // Four shells landing 6, 9, 12 and 15 ahead, alternating from the centre to either
            // side and back.
            Vector3[] shells = { new Vector3(0f, 0f, 6f), new Vector3(1.5f, 0f, 9f), new Vector3(-1.5f, 0f, 12f), new Vector3(0f, 0f, 15f) };
            art.hitPositions = new Transform[shells.Length];
            for (int i = 0; i < shells.Length; i++)
            {
                art.hitPositions[i] = Build.Go("HitPosition", art.transform).transform;
                art.hitPositions[i].localPosition = shells[i];
            }
            Special(kit, "ArtStrike", art.gameObject, 20, 50f);

            BulletMortar mortar = Bullet<BulletMortar>("MortarShell", 0f, 0f);
            mortar.maxLifeTime = 1.5f;
            mortar.explosionRadius = 4f;
            mortar.hitEffectPrefab = explosionEffect;
            // The shell lands 10 ahead of its launch, and the targeting image hangs under that
            // landing point.
            mortar.hitPlace = Build.Go("HitPlace", mortar.transform).transform;
            mortar.hitPlace.localPosition = new Vector3(0f, 0f, 10f);
            mortar.targetingSystem = Build.Go("TargetingSystem", mortar.hitPlace, typeof(Image)).transform;
            Special(kit, "Mortar", mortar.gameObject, 20, 80f);

            BeamLaser laser = Bullet<BeamLaser>("SweepingLaser", 25f, 0f, 0f, typeof(LineRenderer));
            laser.bulletType = global::Bullet.BulletType.Laser;
            laser.maxLifeTime = 1.5f;
            laser.rotateAngle = 20f;
            // The laser carries its own damage because StaticSpecial, unlike Special, sets no
            // damage on the shooter.
            laser.damage = 20f;
            StaticSpecial(kit, "OrbitalLaser", laser.gameObject, 30);

            InvisibilityField cloak = Bullet<InvisibilityField>("Cloak", 0f, 0f);
            cloak.invisibleMaterial = new Material { name = "Invisible" };
            cloak.totalLifeTime = 4f;
            StaticSpecial(kit, "Cloak", cloak.gameObject, 10);
        }

        // Model 1's class kit: kamikaze drones, freezing, hacking and healing fields, mines, a shield.
        static void TechKit(Transform kit)
        {
            // The launcher's bullet is the registered kamikaze drone, so firing it sends out a
            // drone.
            Shooter<ShooterDrone>(kit, "KamikazeLauncher", 0, kamikazeDrone, 60, null).specialWeapon = true;

            FrozenField frost = Bullet<FrozenField>("FrozenField", 0f, 0f);
            frost.iceCubePrefab = Effect("IceCube", 1f);
            frost.freezeDistance = 8f;
            frost.freezeTime = 4f;
            frost.totalLifetime = 1f;
            Special(kit, "Freezer", frost.gameObject, 20, -999f);

            HackField hack = Bullet<HackField>("HackField", 0f, 0f);
            hack.hackDistance = 8f;
            hack.hackTime = 10f;
            hack.totalLifeTime = 1f;
            Special(kit, "Hacker", hack.gameObject, 20, -999f);

            HealingField heal = Bullet<HealingField>("HealingField", 0f, 0f);
            heal.healingDistance = 5f;
            heal.healingPower = 10f;
            heal.totalLifetime = 3.5f;
            Special(kit, "Healer", heal.gameObject, 20, -999f);

            // The mine takes a NavMeshAgent and an AudioSource at creation; the AudioSource is
            // wired below as its jump sound.
            BulletMine mine = Bullet<BulletMine>("Mine", 0f, 0f, 1.5f, typeof(UnityEngine.AI.NavMeshAgent), typeof(AudioSource));
            mine.explosionRadius = 4f;
            mine.hitEffectPrefab = explosionEffect;
            mine.bulletType = global::Bullet.BulletType.Explosive;
            mine.mineBody = Build.Go("MineBody", mine.transform, typeof(MeshRenderer)).transform;
            mine.myRenderer = mine.mineBody.GetComponent<MeshRenderer>();
            mine.jumpEffect = Build.Go("JumpEffect", mine.transform);
            mine.jumpSuound = mine.GetComponent<AudioSource>();
            Special(kit, "MineLayer", mine.gameObject, 60, 60f);

            // The shield is made with no parent, so it stands alone as the shooter's bullet.
            ForceFieldSimple shield = Build.Go("Shield", null, typeof(SphereCollider)).AddComponent<ForceFieldSimple>();
            shield.GetComponent<SphereCollider>().radius = 2.5f;
            shield.totalLifeTime = 4f;
            StaticSpecial(kit, "Shield", shield.gameObject, 10);
        }

        /// <summary>
        /// Every special goes in shooter slot 0 with no spread, so its shots go straight ahead, and
        /// its damage sits on the shooter.
        /// </summary>
        static void Special(Transform kit, string name, GameObject bullet, int fireRate, float damage)
        {
            ShooterBullet s = Gun(kit, name, 0, bullet, fireRate, null);
            s.specialWeapon = true;
            s.damage = damage;
            s.spreadX = s.spreadY = 0f;
        }

        /// <summary>
        /// The bullet keeps whatever damage it was given; only the special flag is set here.
        /// </summary>
        static void StaticSpecial(Transform kit, string name, GameObject bullet, int fireRate) =>
            StaticGun(kit, name, 0, bullet, fireRate, null).specialWeapon = true;

        // A melee weapon: its swing (a melee hit, then the blade's spinning blades or the hammer's
        // shock wave) and the model shown in the gun socket while it swings.
        static ShooterMelee Melee(int id, ItemStats stats)
        {
            GameObject hitBullet = Bullet<BulletMelee>("MeleeHit", 0f, 0f).gameObject;
            BulletMelee hit = hitBullet.GetComponent<BulletMelee>();
            hit.bulletType = global::Bullet.BulletType.Melee;
            hit.hitCapsuleRadius = 1f;
            // The hit capsule runs from HitPoint1 at the bullet's origin to HitPoint2 two units
            // ahead, with a radius of 1.
            hit.hitCapsulePoint1 = Build.Go("HitPoint1", hitBullet.transform).transform;
            hit.hitCapsulePoint2 = Build.Go("HitPoint2", hitBullet.transform).transform;
            hit.hitCapsulePoint2.localPosition = new Vector3(0f, 0f, 2f);

            // A null parent makes the weapon a root object of its own, as the registered
            // Melee/MeleeN prefab needs.
            ShooterMelee m = Shooter<ShooterMelee>(null, "Melee" + id, id, hitBullet, 60, stats);
            m.specialWeapon = true;
            m.animationIndex = id;
            // The cooldown grows with the id: melee 0 waits 2 seconds, melee 1 waits 3.
            m.meleeCooldownTime = 2f + id;
            GameObject model = Build.Go("MeleeModel", m.transform, typeof(MeshRenderer), typeof(Animator));
            m.meleeWeaponModel = model;
            WeaponCustomizerMelee look = m.gameObject.AddComponent<WeaponCustomizerMelee>();
            look.meshRenderers = new[] { model.GetComponent<MeshRenderer>() };
            // The melee look has no particle systems, so an empty array is set.
            look.psRenderers = new ParticleSystem[0];
            // Melee 0 gets spinning blades and every other id a shock wave.
            if (id == 0)
            {
                BulletBlades blades = Bullet<BulletBlades>("Blades", 0f, 0f, 0f, typeof(BoxCollider), typeof(Rigidbody));
                // The blades are a flat 6 by 6 trigger box; the kinematic body keeps physics from
                // moving it, yet a Rigidbody on it still lets triggers fire.
                blades.GetComponent<BoxCollider>().size = new Vector3(6f, 0.5f, 6f);
                blades.GetComponent<BoxCollider>().isTrigger = true;
                blades.GetComponent<Rigidbody>().isKinematic = true;
                blades.damage = 15f;
                blades.totalDamageTime = 3f;
                blades.totalDamage = 100f;
                blades.bulletType = global::Bullet.BulletType.Melee;
                StaticSpecial(m.transform, "Blades", blades.gameObject, 60);
            }
            else
            {
                BulletShockWave wave = Bullet<BulletShockWave>("ShockWave", 10f, 12f, 0f, typeof(BoxCollider), typeof(Rigidbody));
                wave.GetComponent<BoxCollider>().isTrigger = true;
                wave.GetComponent<Rigidbody>().isKinematic = true;
                wave.expansionCoeff = 3f;
                wave.maxDamage = 40f;
                wave.minDamage = 10f;
                wave.totalDamage = 100f;
                wave.bulletType = global::Bullet.BulletType.Explosive;
                // The shock wave's shooter deals the wave's maxDamage, 40.
                Special(m.transform, "ShockWave", wave.gameObject, 60, wave.maxDamage);
            }
            // The swing reaches the other peers by the ability's RPC: its shooters send no shot RPC (made
            // after the player's shooters were numbered, each would go out as shooter 0).
            foreach (ShooterBullet s in m.GetComponentsInChildren<ShooterBullet>(true)) s.sendRpc = false;
            return m;
        }

        // A drone of the armory's drone ids: the gun drone fights with the guns and beams kits, the
        // medic drone (a healer) with the medic kit; both guard the player in the defensive mode.
        static GameObject Drone(string name, ItemStats stats, GameObject weapons, bool medic)
        {
            GameObject go = Unit(name, stats.Health, stats.Speed);
            WeaponManager wm = go.GetComponent<WeaponManager>();
            wm.weaponsPrefab = weapons;
            // The medic drone uses its one kit for both slots; the gun drone has guns as primary
            // and beams as energy.
            wm.primaryWeaponNum = medic ? MedicKit : GunsKit;
            wm.energyWeaponNum = medic ? MedicKit : BeamsKit;
            Ai ai = go.AddComponent<Ai>();
            ai.Protector = true;
            ai.healer = medic;
            // The medic has a single kit, so it has no weapon to switch to.
            ai.autoWeaponChange = !medic;
            ai.scanRadius = 25f;
            ai.shootRadius = 12f;
            ai.stopRadius = 3f; // in the offensive mode it closes in, near enough for the beams
            ai.rotationSpeed = 100f;
            StatusEffects(go);
            return go;
        }

        // The kamikaze drone (power 0): hunts the nearest enemy, burns it with its aura, blows itself
        // up when closest, and does so anyway when its lifetime ends.
        static GameObject Kamikaze(GameObject weapons)
        {
            GameObject go = Unit("KamikazeDrone", 30f, 5f);
            CharacterStats cs = go.GetComponent<CharacterStats>();
            cs.power = 0;
            BulletExplosion boom = Bullet<BulletExplosion>("KamikazeExplosion", 0f, 0f);
            boom.damage = 40f;
            boom.explosionRadius = 4f;
            boom.bulletType = global::Bullet.BulletType.Explosive;
            // The explosion is the drone's death effect, so every way it dies, whether on the
            // enemy or at the end of its lifetime, ends in the blast.
            cs.deathEffectPrefab = boom.gameObject;
            WeaponManager wm = go.GetComponent<WeaponManager>();
            wm.weaponsPrefab = weapons;
            // The aura is its primary weapon and the kamikaze kit its energy weapon, and
            // autoWeaponChange below lets the Ai switch between them.
            wm.primaryWeaponNum = AuraKit;
            wm.energyWeaponNum = KamikazeKit;
            Ai ai = go.AddComponent<Ai>();
            ai.autoWeaponChange = true;
            ai.scanRadius = 30f;
            ai.shootRadius = 6f;
            ai.stopRadius = 1f;
            ai.rotationSpeed = 200f;
            // After 15 seconds DroneSelfDestrucor ends the drone's life whether or not it has
            // reached a target.
            go.AddComponent<DroneSelfDestrucor>().totalLifeTime = 15f;
            StatusEffects(go);
            return go;
        }
    }
}
