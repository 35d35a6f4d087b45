// The player's weapons prefab (WeaponManager.weaponsPrefab, made under the gun socket): one shooter
// per weapon id in the game's data, primary, explosive and energy alike, so the armory's equipped ids
// fill the weapon slots.
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    public static partial class Prefabs
    {
        static GameObject RegisterWeapons() => Engine.RegisterPrefab("PlayerWeapons", () =>
        {
            GameObject go = Build.Go("PlayerWeapons", null);
            ItemStats[] stats = Data.weaponsStats;
            for (int id = 0; id < stats.Length; id++)
                if (stats[id].Id == id)
                    Build.Go("Weapon" + id, go.transform).AddComponent<Shooter>().weaponId = id;
            return go;
        });
    }
}
