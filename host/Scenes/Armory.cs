// The menu's armory (part of the "menu" scene): ArmoryManager's type tabs, one item list a type with
// one button an item of the game's data and the info panel the list fills, and the preview models
// in front of the armory camera position.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using B = Host.Build;
using static Host.Build;
using AT = ArmoryManager.ItemType;

namespace Host.Scenes
{
    public static partial class Menu
    {
        static GameObject armoryDemo;

        // Each type the manager offers: the name of its tab and list, the prefix of its items' keys
        // and the ArmoryItemList texts its info panel shows.
        static readonly (AT type, string name, string itemKey, string[] stats)[] ArmoryTypes =
        {
            (AT.Primary, "Primary", "Weapon", new[] { "damage", "speed", "accuracy", "heat" }),
            (AT.Explosive, "Explosive", "Weapon", new[] { "damage", "speed", "accuracy", "heat" }),
            (AT.Energy, "Energy", "Weapon", new[] { "damage", "speed", "accuracy", "heat" }),
            (AT.PlayerModel, "PlayerModel", "PlayerModel", new[] { "armor", "speed" }),
            (AT.SuppotDrone, "Drone", "Drone", new[] { "armor", "damage", "speed", "accuracy" }),
            (AT.Material, "Material", "Material", new string[0]),
            (AT.Perk, "Perk", "Perk", new string[0]),
            (AT.Melee, "Melee", "MeleeWeapon", new[] { "damage", "speed" }),
        };

        static void ArmoryContents(ArmoryManager am)
        {
            Transform t = am.transform;
            am.demotransform = armoryDemo;
            am.itemPriceText = B.Label("PriceText", am.btnBuy, "");
            am.itemLevelReqImage = B.Ui("LevelReqImage", am.btnLevelReq, typeof(Image)).GetComponent<Image>();
            am.itemLevelReqText = B.Label("LevelReqText", am.btnLevelReq, "");
            Key("EquipText", am.btnActivate);
            // The mark ArmoryItemButton moves onto the equipped item's button.
            am.equippedPanel = (RectTransform)Key("EquippedText", B.Ui("EquippedPanel", t).transform).transform.parent;

            Transform tabs = B.Ui("TypeButtonsPanel", t).transform;
            foreach (var type in ArmoryTypes)
            {
                Button tab = B.Button("btn" + type.name, tabs);
                ArmoryTypeButton tb = tab.gameObject.AddComponent<ArmoryTypeButton>();
                tb.itemType = type.type;
                tb.bgImage = tab.GetComponent<Image>();
                tab.onClick.AddPersistentListener(tb, "ChangeMode");
                Key(type.name + "TabText", tab.transform);
                ItemList(type, am);
            }
        }

        static void ItemList((AT type, string name, string itemKey, string[] stats) type, ArmoryManager am)
        {
            ArmoryItemList list = B.Ui(type.name + "List", am.transform).AddComponent<ArmoryItemList>();
            list.itemType = type.type;
            Transform content = B.Ui("Content", list.transform).transform;
            foreach (int id in ItemIds(type.type))
            {
                Button b = B.Button("Item" + id, content);
                ArmoryItemButton ib = b.gameObject.AddComponent<ArmoryItemButton>();
                ib.itemType = type.type;
                ib.itemId = id;
                b.onClick.AddPersistentListener(ib, "Activate");
                Transform bt = b.transform;
                string key = type.itemKey + id;
                ib.itemImage = B.Ui("ItemImage", bt, typeof(Image)).GetComponent<Image>();
                ib.itemImage.sprite = new Sprite { name = key };
                ib.acteveImage = B.Ui("SelectedImage", bt, typeof(Image)).GetComponent<Image>();
                ib.pricePanel = B.Ui("PricePanel", bt);
                ib.priceText = B.Label("PriceText", ib.pricePanel.transform, "");
                ib.levReqImage = B.Ui("LevelReqImage", bt, typeof(Image)).GetComponent<Image>();
                ib.levReqText = B.Label("LevelReqText", bt, "");
            }

            Transform info = B.Ui("InfoPanel", list.transform).transform;
            list.nameText = B.Label("NameText", info, "");
            list.abilityText = B.Label("AbilityText", info, "");
            foreach (string stat in type.stats)
                typeof(ArmoryItemList).GetField(stat + "Text").SetValue(list, B.Label(char.ToUpper(stat[0]) + stat.Substring(1) + "Text", info, ""));
            Labelled("btnClose", list.transform, "CloseText", am, "CloseShop");
        }

        // The ids of a type's items in the game's data; a weapon's tab follows the ids the weapon
        // slots start from (primary 0.., explosive 20.., energy 30..), and an empty entry is no item.
        static IEnumerable<int> ItemIds(AT type)
        {
            GameDataContainer d = Prefabs.Data;
            ItemStats[] stats = type == AT.PlayerModel ? d.playerModelStats : type == AT.SuppotDrone ? d.dronesStats
                : type == AT.Material ? d.materialsStats : type == AT.Perk ? d.perkStats
                : type == AT.Melee ? d.meleeWeaponsStats : d.weaponsStats;
            for (int id = 0; id < stats.Length; id++)
                if (stats[id].Id == id && (stats != d.weaponsStats || (id < 20 ? AT.Primary : id < 30 ? AT.Explosive : AT.Energy) == type))
                    yield return id;
        }

        // The preview the visualisers switch: the player models (the prefabs, standing still: their
        // controls, network agent, stats and navigation off) with their weapons, abilities and
        // materials, and the drones. Six units in front of ArmoryCameraPosition (0, 2, -6), which
        // faces +z; built first, so its visualisers have woken when the manager first shows the
        // equipped items.
        static GameObject ArmoryPreview()
        {
            GameObject demo = B.Go("ArmoryDemo", null);
            ArmoryItemVisualiser models = Visualiser(AT.PlayerModel, demo.transform);
            var managers = new List<WeaponManager>();
            foreach (GameObject prefab in Prefabs.PlayerModels())
            {
                GameObject m = Object.Instantiate(prefab, models.transform);
                m.name = prefab.name;
                foreach (Behaviour b in new Behaviour[] { m.GetComponent<PlayerController>(), m.GetComponent<NetworkAgent>(), m.GetComponent<CharacterStats>(), m.GetComponent<UnityEngine.AI.NavMeshAgent>() })
                    b.enabled = false;
                managers.Add(m.GetComponent<WeaponManager>());
            }
            models.weaponManagers = managers.ToArray();

            ArmoryItemVisualiser drones = Visualiser(AT.SuppotDrone, demo.transform);
            managers.Clear();
            foreach (int id in ItemIds(AT.SuppotDrone))
            {
                GameObject drone = B.Go("Drone" + id, drones.transform, typeof(ComponentFinder));
                B.Go("Body", drone.transform, typeof(MeshRenderer));
                managers.Add(drone.AddComponent<WeaponManager>());
            }
            drones.weaponManagers = managers.ToArray();
            return demo;
        }

        static ArmoryItemVisualiser Visualiser(AT type, Transform parent)
        {
            ArmoryItemVisualiser v = B.Go(type + "Preview", parent).AddComponent<ArmoryItemVisualiser>();
            v.itemType = type;
            v.spawnEffect = B.Go("SpawnEffect", v.transform, typeof(ParticleSystem));
            v.spawnEffect.SetActive(false);
            return v;
        }
    }
}
