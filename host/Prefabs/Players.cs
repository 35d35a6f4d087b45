// The player models, one per player-model id in the game's data (PlayerSpawner.models, by
// "ActivePlayerModel"): a unit with the player's controls, the armory's weapons, abilities (see
// Abilities.cs), perks and materials, and the points the camera follows. Model 1 has a humanoid body.
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    public static partial class Prefabs
    {
        public static GameObject[] PlayerModels()
        {
            var models = new GameObject[Data.playerModelStats.Length];
            for (int id = 0; id < models.Length; id++) models[id] = Engine.Prefab("NetworkPrefabs/PlayerModel" + id);
            return models;
        }

        static void RegisterPlayerModels()
        {
            GameObject weapons = RegisterWeapons();
            RegisterAbilities(weapons);
            ItemStats[] stats = Data.playerModelStats;
            for (int i = 0; i < stats.Length; i++)
            {
                int id = i;
                Network("PlayerModel" + id, () => PlayerModel(id, stats[id], weapons));
            }
        }

        static GameObject PlayerModel(int id, ItemStats stats, GameObject weapons)
        {
            GameObject go = Unit("PlayerModel" + id, stats.Health, stats.Speed);
            // Power 0: a player is not one of its own drones, which are counted and switched by power.
            go.GetComponent<CharacterStats>().power = 0;
            Transform t = go.transform;
            go.GetComponent<WeaponManager>().weaponsPrefab = weapons;
            go.AddComponent<AbilitiesManager>();
            go.AddComponent<PerksManager>();
            go.AddComponent<MaterialManager>().renderers = new System.Collections.Generic.List<Transform> { t };

            ComponentFinder cf = go.GetComponent<ComponentFinder>();
            cf.collisionChecker = Build.Go("CollisionChecker", t, typeof(CollisionChecker)).transform;
            cf.bonusField = Build.Go("BonusField", t).transform;
            cf.healthField = Build.Go("HealthField", t).transform;
            cf.lookControlHorizontal = Build.Go("LookControlHorizontal", t).transform;
            cf.cameraPosThirdPerson = Build.Go("CameraPosThirdPerson", cf.lookControlHorizontal).transform;
            cf.cameraPosThirdPerson.localPosition = new Vector3(0f, 4f, -7f);
            cf.cameraPosTwinStick = Build.Go("CameraPosTwinStick", Build.Go("CameraTwinStick", t).transform).transform;
            if (id == 1)
            {
                Transform body = t.Find("Body");
                body.gameObject.AddComponent<Animator>();
                body.gameObject.AddComponent<HumanoidAnimationControl>();
            }
            Abilities(go, id);
            go.AddComponent<PlayerController>();
            // The menu's autopilot (PlayerSpawner enables it in the demo): fights with the armory's
            // primary weapon from afar and its energy weapon up close.
            Ai ai = go.AddComponent<Ai>();
            ai.enabled = false;
            ai.autoWeaponChange = true;
            ai.scanRadius = 40f;
            ai.shootRadius = 15f;
            ai.stopRadius = 10f;
            ai.rotationSpeed = 60f;
            return go;
        }
    }
}
