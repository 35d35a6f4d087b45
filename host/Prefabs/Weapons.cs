// The weapons and what they fire, built as their prefabs would be (blank art, values of the kind the
// inspector holds; damage and heat from the game's data where it has them):
// - "PlayerWeapons" (WeaponManager.weaponsPrefab, made under the gun socket): a shooter "Weapon<id>"
//   per weapon id in the game's data, and the AI kits (ids from 40, not armory items) that drones and
//   other AI units pick by their WeaponManager's primary and energy ids;
// - the melee weapons ShooterSpecialMelee spawns, one per melee id in the data;
// - the class abilities' kits (the ShooterSpecialBullet "Special2" of each player model);
// - the drones (NetworkPrefabs) that ShooterSpecialDrone and ShooterDrone launch.
// Bullets sit on layer 2 (Ignore Raycast), so no ray or overlap of the game's masks meets one; a
// projectile carries a trigger and a kinematic body, as Unity needs for its trigger messages.
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    public static partial class Prefabs
    {
        // The AI kits' weapon ids.
        public const int GunsKit = 40, BeamsKit = 41, MedicKit = 42, KamikazeKit = 43, AuraKit = 44;
        // Where a shooter's BarrelEnd sits: half a unit up, a unit ahead of its unit's centre.
        static readonly Vector3 Barrel = new Vector3(0f, 0.5f, 1f);
        static GameObject hitEffect, explosionEffect;

        static GameObject RegisterWeapons() => Engine.RegisterPrefab("PlayerWeapons", () =>
        {
            hitEffect = Effect("HitEffect", 0.5f);
            explosionEffect = Effect("ExplosionEffect", 1f);
            Transform w = Build.Go("PlayerWeapons", null).transform;
            ItemStats[] stats = Data.weaponsStats;
            ShooterBullet rifle = Gun(w, "Weapon0", 0, Bullet<BulletRifle>("RifleBullet", 30f, 0f, 0f, typeof(LineRenderer)).gameObject, 600, stats[0]);
            rifle.spreadX = rifle.spreadY = 1f;
            ShooterBullet shotgun = Gun(w, "Weapon1", 1, Shrapnel(), 90, stats[1]);
            shotgun.bulletsAtOnce = 5;
            shotgun.chaoticSpread = false;
            shotgun.spreadY = 12f;
            shotgun.clipSize = 6;
            shotgun.reloadTime = 2f;
            Gun(w, "Weapon20", 20, Missile<BulletHomingMissile>("HomingMissile").gameObject, 60, stats[20]).spreadX = 0.5f;
            BulletNapalmMissile napalm = Missile<BulletNapalmMissile>("NapalmMissile");
            napalm.destroyWithDelay = true;
            napalm.maxBurnTime = 3f;
            napalm.burnEverySec = 0.5f;
            Gun(w, "Weapon21", 21, napalm.gameObject, 40, stats[21]).spreadX = 0.5f;
            BulletLaser laser = Bullet<BulletLaser>("LaserBeam", 35f, 0f, 0f, typeof(LineRenderer));
            laser.bulletType = global::Bullet.BulletType.Laser;
            ShooterBullet laserGun = Gun(w, "Weapon30", 30, laser.gameObject, 150, stats[30]);
            laserGun.spreadX = laserGun.spreadY = 1f;
            BulletRailgun rail = Bullet<BulletRailgun>("RailgunBeam", 50f, 0f, 0f, typeof(LineRenderer));
            rail.bulletType = global::Bullet.BulletType.Energy;
            rail.maxHitCount = 3f;
            ShooterBullet railgun = Gun(w, "Weapon31", 31, rail.gameObject, 60, stats[31]);
            railgun.spreadX = railgun.spreadY = 1f;

            ItemStats[] drones = Data.dronesStats;
            // The gun drone's far kit (a gun and smart rockets) and its near kit (lightning and flame).
            Gun(w, "DroneGun", GunsKit, Bullet<BulletSlow>("SlowBullet", 20f, 30f, 0.1f).gameObject, 300, drones[0]);
            Gun(w, "DroneRockets", GunsKit, Smart(), 30, drones[0]);
            StaticGun(w, "DroneLightning", BeamsKit, Lightning(), 120, drones[0]);
            StaticGun(w, "DroneFlamer", BeamsKit, Flame(), 60, drones[0]);
            // The medic drone heals the ally it aims at with its sticky beam.
            StaticGun(w, "MedicBeam", MedicKit, Sticky(-drones[1].Damage), 30, null);
            // The kamikaze drone burns what is near with its aura and blows itself up when closest.
            StaticGun(w, "KamikazeCharge", KamikazeKit, Bullet<BulletKamikadze>("KamikazeCharge", 0f, 0f, 0f).gameObject, 60, null);
            DamagingForceField aura = Bullet<DamagingForceField>("DamagingField", 4f, 0f);
            aura.damage = 8f;
            aura.myTeamId = 0; // the team the aura spares: the player's, whose drones carry it
            aura.maxDamageCooldown = 0.5f;
            StaticGun(w, "Aura", AuraKit, aura.gameObject, 30, null);
            return w.gameObject;
        });

        // A pooled effect that recycles itself after life seconds.
        static GameObject Effect(string name, float life)
        {
            GameObject go = Build.Go(name, null);
            go.AddComponent<HitEffect>().maxLifeTime = life;
            return go;
        }

        // A shooter of kind T with its barrel end; stats (null: the prefab's own values) give its
        // damage and heat.
        static T Shooter<T>(Transform parent, string name, int id, GameObject bullet, int fireRate, ItemStats stats) where T : Shooter
        {
            GameObject go = Build.Go(name, parent);
            Build.Go("BarrelEnd", go.transform).transform.localPosition = Barrel;
            T s = go.AddComponent<T>();
            s.weaponId = id;
            s.bulletPrefab = bullet;
            s.fireRate = fireRate;
            if (stats != null)
            {
                s.damage = stats.Damage;
                s.shootHeat = stats.Heat;
            }
            if (s is ShooterBullet b) b.bulletsAtOnce = 1;
            return s;
        }

        static ShooterBullet Gun(Transform parent, string name, int id, GameObject bullet, int fireRate, ItemStats stats) =>
            Shooter<ShooterBullet>(parent, name, id, bullet, fireRate, stats);

        // A shooter whose bullet is its own child, switched on again at every shot (beams, fields).
        static ShooterBullet StaticGun(Transform parent, string name, int id, GameObject bullet, int fireRate, ItemStats stats)
        {
            ShooterBullet s = Gun(parent, name, id, null, fireRate, stats);
            bullet.transform.SetParent(s.transform.Find("BarrelEnd"), false);
            bullet.SetActive(false);
            s.bulletStatic = bullet;
            return s;
        }

        // A bullet of kind T; radius > 0 makes it a projectile with its trigger and kinematic body.
        static T Bullet<T>(string name, float distance, float speed, float radius = 0f, params System.Type[] parts) where T : Component
        {
            GameObject go = Build.Go(name, null, parts);
            go.layer = 2; // Ignore Raycast
            if (radius > 0f)
            {
                SphereCollider c = go.AddComponent<SphereCollider>();
                c.radius = radius;
                c.isTrigger = true;
                Rigidbody rb = go.AddComponent<Rigidbody>();
                rb.isKinematic = true;
                rb.useGravity = false;
            }
            T t = go.AddComponent<T>();
            if (t is Bullet b)
            {
                b.shootDistance = distance;
                b.bulletSpeed = speed;
                b.hitEffectPrefab = hitEffect;
            }
            return t;
        }

        static GameObject Shrapnel()
        {
            BulletShrapnel b = Bullet<BulletShrapnel>("Shrapnel", 15f, 40f, 0.1f);
            b.chaoticSpeed = true;
            return b.gameObject;
        }

        static T Missile<T>(string name) where T : BulletHomingMissile
        {
            T m = Bullet<T>(name, 40f, 20f, 0.1f);
            m.homingSensitivity = 1.5f;
            m.explosionRadius = 3f;
            m.lockAngle = 30f;
            m.bulletType = global::Bullet.BulletType.Explosive;
            m.hitEffectPrefab = explosionEffect;
            return m;
        }

        // Smart rockets: home on the nearest enemy and leave a trail that fades after the hit.
        static GameObject Smart()
        {
            BulletSmart b = Bullet<BulletSmart>("SmartRocket", 30f, 15f, 0.05f, typeof(TrailRenderer));
            b.homingSensitivity = 4f;
            b.destroyWithDelay = true;
            b.trailDisappearTime = 0.3f;
            b.bulletType = global::Bullet.BulletType.Explosive;
            Gradient g = new Gradient();
            g.SetKeys(new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) },
                new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(0.8f, 0.5f), new GradientAlphaKey(0f, 1f) });
            b.GetComponent<TrailRenderer>().colorGradient = g;
            return b.gameObject;
        }

        static GameObject Lightning()
        {
            BeamLightning b = Bullet<BeamLightning>("LightningBeam", 12f, 0f);
            b.bulletType = global::Bullet.BulletType.Energy;
            b.maxLifeTime = 0.5f;
            b.lockAngle = 30f;
            b.lineRenderers = new[] { Build.Go("Bolt1", b.transform).AddComponent<LineRenderer>(), Build.Go("Bolt2", b.transform).AddComponent<LineRenderer>() };
            b.hitEffectStatic = Build.Go("HitEffectStatic", b.transform).transform;
            return b.gameObject;
        }

        static GameObject Flame()
        {
            BeamFlameThrower b = Bullet<BeamFlameThrower>("FlameBeam", 6f, 0f, 0f, typeof(ParticleSystem));
            b.bulletType = global::Bullet.BulletType.Energy;
            b.bulletSpecialEffect = global::Bullet.BulletSpecialEffect.Fire;
            b.effectPower = 3f;
            b.effectTime = 3f;
            return b.gameObject;
        }

        // The sticky beam; negative damage heals the ally it locks on.
        static GameObject Sticky(float damage)
        {
            BeamSticky b = Bullet<BeamSticky>("StickyBeam", 10f, 0f);
            b.damage = damage;
            b.healing = damage < 0f;
            b.lockAngle = 60f;
            b.segmentsCount = 5;
            b.lineRenderer = Build.Go("Arc", b.transform).AddComponent<LineRenderer>();
            b.centerTransform = Build.Go("ArcCenter", b.transform).transform;
            b.centerTransform.localPosition = new Vector3(0f, 2f, 3f);
            b.hitEffectStatic = Build.Go("HitEffectStatic", b.transform).transform;
            return b.gameObject;
        }
    }
}
