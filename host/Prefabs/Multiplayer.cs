// The networked match's prefabs: a player's ScoreCounter (the host spawns one a player), the kill
// feed's message row (KillMessage: "killer destroyed killed", fading) and PVP's bonus dispenser, a
// still unit of its own team that DirectorPVP keeps spawning at the Respawn points.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    public static partial class Prefabs
    {
        public static GameObject ScoreCounter() => Engine.Prefab("NetworkPrefabs/ScoreCounter");

        public static GameObject KillMessage() => Engine.Prefab("KillMessage");

        static void RegisterMultiplayer()
        {
            Network("ScoreCounter", () => Build.Go("ScoreCounter", null, typeof(ScoreCounter)));
            Engine.RegisterPrefab("KillMessage", () =>
            {
                GameObject row = Build.Ui("KillMessage", null, typeof(CanvasGroup));
                KillMessage m = row.AddComponent<KillMessage>();
                m.killerText = Build.Label("KillerText", row.transform, "");
                m.messageTextGo = Build.Label("DestroyedText", row.transform, "DestroyedText", "TranslatableText").gameObject;
                m.killedText = Build.Label("KilledText", row.transform, "");
                m.neutralColor = Color.white;
                m.enemyColor = new Color(1f, 0f, 0f, 1f);
                m.allyColor = Color.green;
                return row;
            });
        }

        // Shot down, it drops one of the bonus pickups (Enemies.cs).
        static GameObject RegisterBonusDispenser() => Network("BonusDispenser", () =>
        {
            GameObject go = Unit("BonusDispenser", 100f, 0f);
            BonusSpawner drops = go.AddComponent<BonusSpawner>();
            drops.bonusPrefabs = BonusDrops();
            drops.overallDropChance = 100f;
            drops.bonusDropCount = 1;
            return go;
        });
    }
}
