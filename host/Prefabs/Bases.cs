// The assault bases DirectorAssault places at "BaseSpawnPos1" (the ally's) and "BaseSpawnPos2" (the
// enemy's): a standing unit (power 0: it is not counted in the army it sends) with a BaseSpawner that
// sends the tiered Ai units of Enemies.cs out of its two gates and regenerates, and whose health
// shows on the HUD's base slider (CharacterStats takes a unit with a BaseSpawner for a base).
using UnityEngine;
using UnityEngine.AI;

namespace Host
{
    public static partial class Prefabs
    {
        static GameObject RegisterBase(string name, GameObject[][] tiers) => Network(name, () =>
        {
            GameObject go = Unit(name, 1000f, 0f);
            go.GetComponent<CapsuleCollider>().radius = 1f; // twice a unit's: a unit stopping by it stays outside
            go.GetComponent<NavMeshAgent>().radius = 1f; // as wide: the agents walking up to it stop outside
            go.GetComponent<CharacterStats>().power = 0;
            BaseSpawner spawner = go.AddComponent<BaseSpawner>();
            spawner.regenerate = true;
            spawner.respawnPositions = new[] { Gate(go.transform, -4f), Gate(go.transform, 4f) };
            spawner.actorPrefabsTier1 = tiers[0];
            spawner.actorPrefabsTier2 = tiers[1];
            spawner.actorPrefabsTier3 = tiers[2];
            spawner.actorPrefabsTier4 = tiers[3];
            spawner.actorPrefabsTier5 = tiers[4];
            return go;
        });

        // A spawn point in front of the base, to its left (x < 0) or right.
        static Transform Gate(Transform parent, float x)
        {
            Transform t = Build.Go("Gate", parent).transform;
            t.localPosition = new Vector3(x, 0f, 5f);
            return t;
        }
    }
}
