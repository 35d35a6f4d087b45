// The skeleton every unit prefab shares (player models, enemies): its body, platforms, weapon socket
// and the components the unit scripts look up on it, wired as the prefab's inspector would, and the
// health bar shown over it.
using System;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.StandIn;

namespace Host
{
    public static partial class Prefabs
    {
        // Units stand on the layer both teams' bullets hit.
        public const int UnitLayer = 12;

        // A prefab that Networking.Instantiate (and Resources "NetworkPrefabs/<name>") can make.
        static GameObject Network(string name, Func<GameObject> build) => Engine.RegisterPrefab("NetworkPrefabs/" + name, build);

        static GameObject Unit(string name, float health, float speed)
        {
            GameObject go = Build.Go(name, null, typeof(CapsuleCollider));
            go.GetComponent<CapsuleCollider>().center = new Vector3(0f, 1f, 0f); // standing on the ground, 2 high
            go.layer = UnitLayer;
            go.AddComponent<NavMeshAgent>().speed = speed;
            CharacterStats cs = go.AddComponent<CharacterStats>();
            cs.maxHealth = health;
            cs.healthBarPrefab = Engine.Prefab("HealthBar") ?? Engine.RegisterPrefab("HealthBar", HealthBar);
            ComponentFinder cf = go.AddComponent<ComponentFinder>();
            Transform t = go.transform;
            Build.Go("Body", t, typeof(MeshRenderer));
            cf.battlePlatform = Build.Go("BattlePlatform", t).transform;
            cf.weaponPlatform = Build.Go("WeaponPlatform", t).transform;
            cf.eyePoint = Build.Go("EyePoint", cf.weaponPlatform).transform;
            cf.eyePoint.localPosition = new Vector3(0f, 1f, 0f);
            go.AddComponent<NetworkAgent>();
            go.AddComponent<WeaponManager>().gunSocket = Build.Go("GunSocket", cf.weaponPlatform).transform;
            return go;
        }

        // The bar over a unit that is not the local player (HealthSliderHover, on the HUD's health bars
        // canvas): shown for a while after each change of health.
        static GameObject HealthBar()
        {
            GameObject go = Build.Ui("HealthBar", null, typeof(CanvasGroup));
            UnityEngine.UI.Slider slider = Build.Ui("Slider", go.transform).AddComponent<UnityEngine.UI.Slider>();
            HealthSliderHover bar = go.AddComponent<HealthSliderHover>();
            bar.sliderImage = Build.Ui("Fill", slider.transform).AddComponent<UnityEngine.UI.Image>();
            return go;
        }
    }
}
