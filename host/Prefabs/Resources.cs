// The prefabs the scenes' scripts load (Resources.Load) or that their objects reference, built as
// their asset would be; the game's other prefabs are in the files beside this one.
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    public static partial class Prefabs
    {
        public static void Register()
        {
            // ObjectFinder.instance, when no finder is in the scene.
            Engine.RegisterPrefab("ObjectFinder", () => Build.Go("ObjectFinder", null, typeof(ObjectFinder)));
            // CrystalsManager.instance and LocalisationManager.Instance: kept across scenes once made.
            Engine.RegisterPrefab("CrystalsManager", () => Build.Go("CrystalsManager", null, typeof(CrystalsManager)));
            Engine.RegisterPrefab("LocalisationManager", () => Build.Go("LocalisationManager", null, typeof(LocalisationManager)));
            // ScoreManager.instance, made by the level's GameManager and kept across scenes.
            Engine.RegisterPrefab("ScoreManager", () => Build.Go("ScoreManager", null, typeof(ScoreManager)));
            // GameDataContainer.instance; the prefabs below take their counts from it.
            Engine.RegisterPrefab("GameDataContainer", GameDataContainer);
            // MaterialCollectionManager.instance: one material set per material id in the game's data.
            Engine.RegisterPrefab("MaterialCollectionManager", MaterialCollectionManager);
            RegisterPlayerModels();
            RegisterEnemies();
            RegisterMultiplayer();
            RegisterDirectors(RegisterEnemy());
        }

        static GameObject MaterialCollectionManager()
        {
            GameObject go = Build.Go("MaterialCollectionManager", null);
            var sets = new MaterialSet[Data.materialsStats.Length];
            for (int i = 0; i < sets.Length; i++)
            {
                sets[i] = Build.Go("MaterialSet" + i, go.transform).AddComponent<MaterialSet>();
                sets[i].materialMesh = new Material { name = "Mesh" + i };
                sets[i].materialLaser = new Material { name = "Laser" + i };
            }
            go.AddComponent<MaterialCollectionManager>().materialSets = sets;
            return go;
        }
    }
}
