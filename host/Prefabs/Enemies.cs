// The enemy units the directors spawn: a plain unit of power 1 (no weapons or AI), which fills every
// tier of the survival director and is the training director's target.
using UnityEngine;

namespace Host
{
    public static partial class Prefabs
    {
        static GameObject RegisterEnemy() => Network("Enemy", () => Unit("Enemy", 50f, 3f));
    }
}
