// The NotificationsManager and the panel prefabs it instantiates (wave, boss wave, crystal rows,
// mission complete, data saved, Google Play error, the red and blue team notices, base under attack,
// new level), for every scene that shows notices.
using System;
using UnityEngine;
using UnityEngine.StandIn;
using B = Host.Build;

namespace Host.Scenes
{
    public static class Notifications
    {
        public static NotificationsManager Build(Transform parent)
        {
            GameObject go = B.Ui("NotificationsManager", parent, typeof(Canvas));
            NotificationsManager nm = go.AddComponent<NotificationsManager>();
            nm.notificationsRowsPanel = (RectTransform)B.Ui("NotificationsRowsPanel", go.transform).transform;
            nm.notificationsScreenPanel = (RectTransform)B.Ui("NotificationsScreenPanel", go.transform).transform;
            nm.wavePanel = Row("WavePanel", "WaveNoticeText", true);
            nm.waveBossPanel = Row("WaveBossPanel", "BossWaveNoticeText", true);
            nm.minusCrystal = Row("MinusCrystalPanel", "CrystalsNoticeText", true);
            nm.plusCrystal = Row("PlusCrystalPanel", "CrystalsNoticeText", true, true);
            nm.missionComplete = Row("MissionCompletePanel", "MissionCompleteNoticeText");
            nm.dataSaved = Row("DataSavedPanel", "DataSavedNoticeText");
            nm.GPError = Row("GPErrorPanel", "GPErrorNoticeText");
            nm.redPanel = Row("RedPanel", "RedTeamNoticeText");
            nm.bluePanel = Row("BluePanel", "BlueTeamNoticeText");
            nm.baseUnderAttackPanel = Row("BaseUnderAttackPanel", "BaseUnderAttackNoticeText");
            nm.newLevelPanel = Panel("NewLevelPanel", p =>
            {
                NotificationPanelNewLevel n = p.AddComponent<NotificationPanelNewLevel>();
                p.AddComponent<Animator>();
                n.maxShowTime = 3f;
                n.rankImage = B.Ui("RankImage", p.transform).AddComponent<UnityEngine.UI.Image>();
                n.varText = B.Label("NewLevelValue", p.transform, "");
            });
            return nm;
        }

        // A row notice: its label, translated when it shows, and the value it is shown with.
        static GameObject Row(string name, string key, bool value = false, bool addPlus = false) => Panel(name, p =>
        {
            NotificationPanelRow row = p.AddComponent<NotificationPanelRow>();
            row.maxShowTime = 4f;
            row.addPlus = addPlus;
            B.Label(key, p.transform, key, "TranslatableText");
            if (value) row.varText = B.Label("Value", p.transform, "");
        });

        // A panel prefab (made once, kept across scenes): a UI object with the CanvasGroup it fades.
        static GameObject Panel(string name, Action<GameObject> fill) =>
            Engine.Prefab("Notifications/" + name) ?? Engine.RegisterPrefab("Notifications/" + name, () =>
            {
                GameObject p = B.Ui(name, null, typeof(CanvasGroup));
                fill(p);
                return p;
            });
    }
}
