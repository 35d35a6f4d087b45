// The Resources prefabs the boot and menu scenes' scripts load (Resources.Load), built as their asset would be.
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    public static class Prefabs
    {
        public static void Register()
        {
            // ObjectFinder.instance, when no finder is in the scene.
            Engine.RegisterPrefab("ObjectFinder", () => Build.Go("ObjectFinder", null, typeof(ObjectFinder)));
            // CrystalsManager.instance and LocalisationManager.Instance: kept across scenes once made.
            Engine.RegisterPrefab("CrystalsManager", () => Build.Go("CrystalsManager", null, typeof(CrystalsManager)));
            Engine.RegisterPrefab("LocalisationManager", () => Build.Go("LocalisationManager", null, typeof(LocalisationManager)));
        }
    }
}
