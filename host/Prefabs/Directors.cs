// The directors PlayerSpawner makes by game mode (tagged "Director", as SpawnDirector finds them):
// survival waves for single and PVE, assault, training, PVP and the menu's demo battle.
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    public static partial class Prefabs
    {
        static void RegisterDirectors(GameObject enemy)
        {
            // Each wave marks its spawn points with this effect and clears the marks by their tag.
            GameObject spawnEffect = Engine.RegisterPrefab("SpawnEffect", () => new GameObject("SpawnEffect") { tag = "Spawner" });
            GameObject[][] tiers = EnemyTiers();
            RegisterDirector<DirectorSurvive>("DirectorPVE", d =>
            {
                d.spawnEffect = spawnEffect;
                d.actorPrefabsTier1 = tiers[0];
                d.actorPrefabsTier2 = tiers[1];
                d.actorPrefabsTier3 = tiers[2];
                d.actorPrefabsTier4 = tiers[3];
                d.actorPrefabsTier5 = tiers[4];
            });
            GameObject allyBase = RegisterBase("AllyBase", tiers), enemyBase = RegisterBase("EnemyBase", tiers);
            RegisterDirector<DirectorAssault>("DirectorAssault", d =>
            {
                d.allyBasePrefab = allyBase;
                d.enemyBasePrefab = enemyBase;
            });
            RegisterDirector<DirectorTraining>("DirectorTraining", d => d.targetPrefab = enemy);
            RegisterDirector<DirectorPVP>("DirectorPVP", d => d.BonusDispencerPrefab = RegisterBonusDispenser());
            // The menu's battle: tier 1 gunners for the autopilot player, each with a flash.
            RegisterDirector<DirectorDemo>("DirectorDemo", d =>
            {
                d.EnemyPrefab = tiers[0][0];
                d.flashPrefab = hitEffect;
            });
        }

        public static GameObject DirectorPrefab(string name) => Engine.Prefab("Directors/" + name);

        static GameObject RegisterDirector<T>(string name, System.Action<T> wire) where T : Director =>
            Engine.RegisterPrefab("Directors/" + name, () =>
            {
                GameObject go = new GameObject(name) { tag = "Director" };
                wire(go.AddComponent<T>());
                return go;
            });
    }
}
