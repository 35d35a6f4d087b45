/*
 * Drives the armory menu, switching between a category overview and one category's item list,
 * previewing items and buying or equipping them. Awake gathers the child type buttons, item lists,
 * item buttons and the preview visualisers once; every later method works on those lists.
 * Selecting an item previews it on each visualiser and brings one of three action buttons into
 * view by moving it on or off screen. Equipped ids live in fields mirrored to PlayerPrefs twice,
 * under a plain key and under that key plus the set number, so three toggles can swap whole
 * loadouts. Unlocks are PlayerPrefs flags keyed by a per-type prefix plus the item id.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;

public class ArmoryManager : MonoBehaviour
{
    /// <summary>
    /// Armory stands for the category overview rather than a kind of item: GetPlayerPrefsPrefics
    /// returns null for it and GetActItemIdByType falls back to the primary weapon id.
    /// </summary>
    public enum ItemType { Primary, Explosive, Energy, PlayerModel, SuppotDrone, Material, Perk, Melee, Armory }
    /// <summary>
    /// SetButtonMode shows the one button matching the mode; None leaves all three hidden.
    /// </summary>
    public enum ArmoryButtonMode { None, Buy, Activate, LevelReq }

    public Text itemPriceText;
    public Text itemLevelReqText;
    public Image itemLevelReqImage;

    /// <summary>
    /// Root searched for ArmoryItemVisualiser components in FindComponents; if it is null no
    /// visualisers are collected and every preview call does nothing.
    /// </summary>
    public GameObject demotransform;

    /// <summary>
    /// These are hidden by moving their anchoredPosition to btnHidePos, not by deactivating them.
    /// </summary>
    public RectTransform btnActivate;
    public RectTransform btnBuy;
    public RectTransform btnLevelReq;

    public RectTransform equippedPanel;

    public Toggle toggleSet0;
    public Toggle toggleSet1;
    public Toggle toggleSet2;

    /// <summary>
    /// Type, id, price, level requirement and unlock state of the item on show, filled in by
    /// SelectItem and read by EquipItem.
    /// </summary>
    [SerializeField] ItemType activeItemType;
    [SerializeField] ArmoryItemList activeArmoryItemList;
    [SerializeField] int activeItemId;
    /// <summary>
    /// Copied from activeItemId in OnDisable so that OnEnable can reselect the same item.
    /// </summary>
    int lastActivatedItemId;
    [SerializeField] int activeItemPrice;
    [SerializeField] int activeItemLevReq;
    [SerializeField] bool activeItemUnlocked;
    [SerializeField] int activeSetNum;

    /// <summary>
    /// Starts as Armory so the first enabled view is the overview; ChangeMode overwrites it on
    /// every call and ActivateItem reads it.
    /// </summary>
    ItemType lastActivatedItemType = ItemType.Armory;
    ArmoryItemButton activeArmoryItemButton;

    /// <summary>
    /// Equipped id per type, loaded by FindComponents or SetEquipment and changed by
    /// SetActItemIdByType.
    /// </summary>
    int activePrimaryWeaponId;
    int activeExplosiveWeaponId;
    int activeEnergyWeaponId;
    int activePlayerModelId;
    int activeSupportDroneId;
    int activePlayerMaterial;
    int activePlayerPerk;
    int activeMeleeWeaponId;
    public delegate void SelectWeaponEvent(int weaponId);
    /// <summary>
    /// Raised by ChangeAutopilotEquipment with the new id when a weapon type is equipped, only if
    /// it has subscribers.
    /// </summary>
    public static event SelectWeaponEvent OnSelectWeaponEvent;

    List<ArmoryTypeButton> armoryTypeButtons = new List<ArmoryTypeButton>();
    List<ArmoryItemList> armoryItemLists = new List<ArmoryItemList>();
    List<ArmoryItemButton> armoryItemButtons = new List<ArmoryItemButton>();
    List<ArmoryItemVisualiser> armoryItemVisualisers = new List<ArmoryItemVisualiser>();

    /// <summary>
    /// Action buttons are shown at the origin and pushed 500 units down to hide them.
    /// </summary>
    Vector2 btnActivePos = new Vector2(0, 0);
    Vector2 btnHidePos = new Vector2(0, -500);

    /// <summary>
    /// OnEnable does nothing until this is true.
    /// </summary>
    public bool initialized;
    /// <summary>
    /// False while FindComponents sets the first toggle, so the SetEquipment call that triggers
    /// does not respawn the player; set true at the end of FindComponents.
    /// </summary>
    bool setSelectedOnStart;

    /// <summary>
    /// Plain keys hold the current loadout; the same key with the set number appended holds each
    /// set's copy, e.g. primaryWeaponKey + "1" for set 1.
    /// </summary>
    public static string primaryWeaponKey = "ActivePrimaryWeaponId";
    public static string explosiveWeaponKey = "ActiveExplosiveWeaponId";
    public static string energyWeaponKey = "ActiveEnergyWeaponId";
    public static string meleeWeaponKey = "ActiveMeleeWeaponId";
    public static string droneKey = "ActiveDroneModel";
    public static string playerKey = "ActivePlayerModel";
    public static string matSetKey = "ActivePlayerMatSet";
    public static string perkKey = "ActivePlayerPerk";

    /// <summary>
    /// Unlock flag key is prefix plus id, e.g. wpUnl + 5 gives "WeapUnl_5"; a stored value above 0
    /// means unlocked.
    /// </summary>
    public static string drUnl = "DroneModelUnlocked_";
    public static string plUnl = "PlayerModelUnlocked_";
    public static string mtUnl = "MatUnl_";
    public static string wpUnl = "WeapUnl_";
    public static string peUnl = "PerkUnl_";
    public static string mwUnl = "MWUnl_";

    /// <summary>
    /// Index of the chosen set; FindComponents treats a missing key as the first run.
    /// </summary>
    public static string actSetKey = "ActiveSet";
    public static string set0 = "Set0";
    public static string set1 = "Set1";
    public static string set2 = "Set2";

    void Awake()
    {
        FindComponents();
    }

    void OnEnable()
    {
        if (!initialized)
            return;
        // Coming back to the overview resets the preview to the equipped primary weapon; otherwise
        // the same category is reopened.
        if (lastActivatedItemType == ItemType.Armory)
        {
            ChangeMode(ItemType.Armory);
            activeItemType = ItemType.Primary;
            activeItemId = activePrimaryWeaponId;
            ActivateItem(activeItemType, activeItemId);
        }
        else
        {
            ChangeMode(lastActivatedItemType);
            // Every id, 0 included, is a valid item to reselect on reopen.
            if (lastActivatedItemId >= 0)
                SelectItem(lastActivatedItemType, lastActivatedItemId);
        }

        // Shows again the visualisers that OnDisable hid.
        for (int i = 0; i < armoryItemVisualisers.Count; i++)
        {
            armoryItemVisualisers[i].gameObject.SetActive(true);
        }
    }

    public void CloseShop()
    {
        ChangeMode(ItemType.Armory);
    }

    /// <summary>
    /// An unlocked item is simply equipped; a locked one is bought first if the crystal count
    /// covers the price, otherwise only the get-crystals screen opens and nothing is saved.
    /// </summary>
    public void EquipItem()
    {
        if (activeItemUnlocked)
        {
            SetActItemIdByType(activeItemType, activeItemId);
            ChangeMode(ItemType.Armory);
            ChangeAutopilotEquipment(activeItemType, activeItemId);
        }
        else
        {
            // Example: with 150 crystals a 200 price opens the crystals screen, while a 100 price
            // equips, saves the unlock, passes -100 to ChangeCrystalsCount and on Android requests
            // a cloud sync.
            if (CrystalsManager.GetCrystalsCount() >= activeItemPrice)
            {
                SetActItemIdByType(activeItemType, activeItemId);
                SaveUnlock(activeItemType, activeItemId);
                CrystalsManager.ChangeCrystalsCount(-activeItemPrice);
                ChangeMode(ItemType.Armory);
                ChangeAutopilotEquipment(activeItemType, activeItemId);
                if (Application.platform == RuntimePlatform.Android)
                    GooglePGSHelper.CloudSynchronise(false);
            }
            else
            {
                ObjectFinder.GetMenuManager().ShowGetCrystalsScreen();
            }

        }
    }

    /// <summary>
    /// Needs activeArmoryItemList to be set by ChangeMode first; the list highlights the id and
    /// hands back its button, whose unlock status decides which action button appears. The item is
    /// previewed whether or not it is unlocked.
    /// </summary>
    public void SelectItem(ItemType it, int id)
    {
        activeItemType = it;
        activeItemId = id;
        activeArmoryItemList.VisualiseButtonSelection(id);
        activeArmoryItemButton = activeArmoryItemList.GetActiveArmItemButton();
        activeItemUnlocked = activeArmoryItemButton.GetUnlockedStatus();
        UpdateInfoPannel();
        ActivateItem(activeItemType, activeItemId);

        if (activeItemUnlocked)
        {
            SetButtonMode(ArmoryButtonMode.Activate);
        }
        else
        {
            ItemStats s = GameDataContainer.GetItemStats(it, id);
            activeItemPrice = s.Price;
            activeItemLevReq = s.LevelRequirement;

            // Example: a requirement of 4 at current level 4 shows Buy with the price; at level 3
            // it shows LevelReq with the text "5", the stored requirement plus one.
            if ((activeItemLevReq) <= ExperienceVisualizer.GetCurrentLevel())
            {
                itemPriceText.text = activeItemPrice.ToString();
                SetButtonMode(ArmoryButtonMode.Buy);
            }
            else
            {
                itemLevelReqText.text = (activeItemLevReq + 1).ToString();
                itemLevelReqImage.sprite = ExperienceVisualizer.GetLevelSprite(activeItemLevReq);
                SetButtonMode(ArmoryButtonMode.LevelReq);
            }
        }
    }

    /// <summary>
    /// Ignored while the armory is inactive in the hierarchy, so calls made while the menu is
    /// closed do not change the selection or the preview.
    /// </summary>
    public void ReselectItem()
    {
        if (!gameObject.activeInHierarchy)
            return;
        SelectItem(activeItemType, activeItemId);
    }

    /// <summary>
    /// While the overview is showing, melee items are not previewed; any other call is passed to
    /// every visualiser.
    /// </summary>
    void ActivateItem(ItemType it, int id)
    {
        if (lastActivatedItemType == ItemType.Armory && it == ItemType.Melee)
            return;

        for (int i = 0; i < armoryItemVisualisers.Count; i++)
        {
            armoryItemVisualisers[i].ActivateItem(it, id);
        }
    }

    /// <summary>
    /// Only the lists whose itemType equals the new mode stay active, and the last match becomes
    /// activeArmoryItemList; if none match, the previous list stays referenced.
    /// </summary>
    public void ChangeMode(ItemType itemType)
    {
        lastActivatedItemType = itemType;

        for (int i = 0; i < armoryItemLists.Count; i++)
        {
            if (armoryItemLists[i].itemType == itemType)
            {
                armoryItemLists[i].gameObject.SetActive(true);
                activeArmoryItemList = armoryItemLists[i];
            }
            else
            {
                armoryItemLists[i].gameObject.SetActive(false);
            }
        }

        // In the overview each type button gets the sprite of its equipped item and the
        // visualisers are set back to the equipped drone, model, material, perk and melee item.
        // The weapon preview is refreshed only when activeItemType is Primary, Explosive or
        // Energy.
        if (itemType == ItemType.Armory)
        {
            HideButtons();
            for (int i = 0; i < armoryTypeButtons.Count; i++)
            {
                armoryTypeButtons[i].SetImage(GetActiveSpriteByType(armoryTypeButtons[i].itemType));

                ActivateItem(ItemType.SuppotDrone, activeSupportDroneId);
                ActivateItem(ItemType.PlayerModel, activePlayerModelId);
                ActivateItem(ItemType.Material, activePlayerMaterial);
                ActivateItem(ItemType.Perk, activePlayerPerk);
                ActivateItem(ItemType.Melee, activeMeleeWeaponId);
                if (IsWeaponType(activeItemType))
                    ActivateItem(activeItemType, GetActItemIdByType(activeItemType));
            }
        }
        else
        {
            // Opening a category selects the item currently equipped in it.
            activeItemType = itemType;
            SelectItem(itemType, GetActItemIdByType(itemType));
        }
    }

    /// <summary>
    /// Applies a newly equipped item to the live player: a new model respawns the player, a
    /// material is set as the default on the owner's MaterialManager, drones, perks and melee do
    /// nothing here, and every other type raises OnSelectWeaponEvent.
    /// </summary>
    void ChangeAutopilotEquipment(ItemType it, int id)
    {
        if (it == ItemType.PlayerModel)
        {
            if (ObjectFinder.GetPlayerSpawner() != null)
                ObjectFinder.GetPlayerSpawner().PlayerSpawn();
        }
        else if (it == ItemType.Material)
        {
            PlayerSpawner _spawner = ObjectFinder.GetPlayerSpawner();
            if (_spawner != null && _spawner.OwnerPlayerController != null)
            {
                _spawner.OwnerPlayerController.GetComponent<MaterialManager>().SetDefaultMaterial(id);
            }
        }
        else if (it == ItemType.SuppotDrone || it == ItemType.Perk || it == ItemType.Melee)
        {
            return;
        }
        else
        {
            if (OnSelectWeaponEvent != null)
                OnSelectWeaponEvent(id);
        }
    }

    /// <summary>
    /// All three buttons are hidden first so at most one is ever in view.
    /// </summary>
    void SetButtonMode(ArmoryButtonMode mode)
    {
        btnActivate.GetComponent<RectTransform>().anchoredPosition = btnHidePos;
        btnBuy.GetComponent<RectTransform>().anchoredPosition = btnHidePos;
        btnLevelReq.GetComponent<RectTransform>().anchoredPosition = btnHidePos;

        switch (mode)
        {
            case ArmoryButtonMode.Buy:
                btnBuy.GetComponent<RectTransform>().anchoredPosition = btnActivePos;
                break;
            case ArmoryButtonMode.Activate:
                btnActivate.GetComponent<RectTransform>().anchoredPosition = btnActivePos;
                break;
            case ArmoryButtonMode.LevelReq:
                btnLevelReq.GetComponent<RectTransform>().anchoredPosition = btnActivePos;
                break;
        }
    }

    void UpdateInfoPannel()
    {
        activeArmoryItemList.UpdateInfoPanel(activeItemId);
    }

    void HideButtons()
    {
        btnActivate.GetComponent<RectTransform>().anchoredPosition = btnHidePos;
        btnBuy.GetComponent<RectTransform>().anchoredPosition = btnHidePos;
        btnLevelReq.GetComponent<RectTransform>().anchoredPosition = btnHidePos;
    }

    /// <summary>
    /// Linear search for the button whose type and id match the equipped item; returns null when no
    /// button matches.
    /// </summary>
    public Sprite GetActiveSpriteByType(ItemType it)
    {
        int _id = GetActItemIdByType(it);

        for (int i = 0; i < armoryItemButtons.Count; i++)
        {
            if (armoryItemButtons[i].itemType == it && armoryItemButtons[i].itemId == _id)
            {
                return armoryItemButtons[i].GetItemSprite();
            }
        }
        return null;
    }

    /// <summary>
    /// Armory and any type not listed fall through to the primary weapon id.
    /// </summary>
    int GetActItemIdByType(ItemType it)
    {
        switch (it)
        {
            case ItemType.Primary: return activePrimaryWeaponId;
            case ItemType.Explosive: return activeExplosiveWeaponId;
            case ItemType.Energy: return activeEnergyWeaponId;
            case ItemType.Melee: return activeMeleeWeaponId;
            case ItemType.SuppotDrone: return activeSupportDroneId;
            case ItemType.PlayerModel: return activePlayerModelId;
            case ItemType.Material: return activePlayerMaterial;
            case ItemType.Perk: return activePlayerPerk;
        }
        return activePrimaryWeaponId;
    }

    bool IsWeaponType(ItemType it)
    {
        if (it == ItemType.Primary || it == ItemType.Explosive || it == ItemType.Energy)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Updates the field and writes both the plain key and the active set's copy, so the loadout
    /// survives both restarts and set switches. A material change also tells
    /// MaterialCollectionManager. Armory writes nothing but still saves.
    /// </summary>
    void SetActItemIdByType(ItemType it, int id)
    {
        switch (it)
        {
            case ItemType.Primary:
                {
                    activePrimaryWeaponId = id;
                    PlayerPrefs.SetInt(primaryWeaponKey, activePrimaryWeaponId);
                    PlayerPrefs.SetInt(primaryWeaponKey + activeSetNum.ToString(), activePrimaryWeaponId);
                } break;
            case ItemType.Explosive:
                {
                    activeExplosiveWeaponId = id;
                    PlayerPrefs.SetInt(explosiveWeaponKey, activeExplosiveWeaponId);
                    PlayerPrefs.SetInt(explosiveWeaponKey + activeSetNum.ToString(), activeExplosiveWeaponId);
                } break;
            case ItemType.Energy:
                {
                    activeEnergyWeaponId = id;
                    PlayerPrefs.SetInt(energyWeaponKey, activeEnergyWeaponId);
                    PlayerPrefs.SetInt(energyWeaponKey + activeSetNum.ToString(), activeEnergyWeaponId);
                } break;
            case ItemType.Melee:
                {
                    activeMeleeWeaponId = id;
                    PlayerPrefs.SetInt(meleeWeaponKey, activeMeleeWeaponId);
                    PlayerPrefs.SetInt(meleeWeaponKey + activeSetNum.ToString(), activeMeleeWeaponId);
                } break;
            case ItemType.SuppotDrone:
                {
                    activeSupportDroneId = id;
                    PlayerPrefs.SetInt(droneKey, activeSupportDroneId);
                    PlayerPrefs.SetInt(droneKey + activeSetNum.ToString(), activeSupportDroneId);
                } break;
            case ItemType.PlayerModel:
                {
                    activePlayerModelId = id;
                    PlayerPrefs.SetInt(playerKey, activePlayerModelId);
                    PlayerPrefs.SetInt(playerKey + activeSetNum.ToString(), activePlayerModelId);
                } break;
            case ItemType.Material:
                {
                    activePlayerMaterial = id;
                    PlayerPrefs.SetInt(matSetKey, activePlayerMaterial);
                    PlayerPrefs.SetInt(matSetKey + activeSetNum.ToString(), activePlayerMaterial);
                    MaterialCollectionManager.UpdateActiveMaterial();
                } break;
            case ItemType.Perk:
                {
                    activePlayerPerk = id;
                    PlayerPrefs.SetInt(perkKey, activePlayerPerk);
                    PlayerPrefs.SetInt(perkKey + activeSetNum.ToString(), activePlayerPerk);
                } break;
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A key that was never written reads as 0, so the item counts as locked.
    /// </summary>
    public bool CheckIsUnlocked(ItemType it, int id)
    {
        if (PlayerPrefs.GetInt(GetPlayerPrefsPrefics(it) + id, 0) > 0)
            return true;
        return false;
    }

    /// <summary>
    /// True only when the id equals the equipped id for that type.
    /// </summary>
    public bool CheckIsEquiped(ItemType it, int id)
    {
        if (GetActItemIdByType(it) == id)
            return true;
        return false;
    }

    void SaveUnlock(ItemType it, int id)
    {
        if (PlayerPrefs.GetInt("DamageShown", 0) == 0)
        {
            PlayerPrefs.SetInt(GetPlayerPrefsPrefics(it) + id, 1);
            PlayerPrefs.Save();
        }
    }

    void SaveAllActiveIds()
    {
        PlayerPrefs.SetInt(primaryWeaponKey + activeSetNum.ToString(), activePrimaryWeaponId);
        PlayerPrefs.SetInt(explosiveWeaponKey + activeSetNum.ToString(), activeExplosiveWeaponId);
        PlayerPrefs.SetInt(energyWeaponKey + activeSetNum.ToString(), activeEnergyWeaponId);
        PlayerPrefs.SetInt(meleeWeaponKey + activeSetNum.ToString(), activeMeleeWeaponId);
        PlayerPrefs.SetInt(droneKey + activeSetNum.ToString(), activeSupportDroneId);
        PlayerPrefs.SetInt(playerKey + activeSetNum.ToString(), activePlayerModelId);
        PlayerPrefs.SetInt(matSetKey + activeSetNum.ToString(), activePlayerMaterial);
        PlayerPrefs.SetInt(perkKey + activeSetNum.ToString(), activePlayerPerk);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Primary, Explosive and Energy all share wpUnl, so two weapon types with the same id share
    /// one unlock flag.
    /// </summary>
    string GetPlayerPrefsPrefics(ItemType it)
    {
        if (it == ItemType.Armory)
        {
            return null;
        }
        else if (it == ItemType.SuppotDrone)
        {
            return drUnl;
        }
        else if (it == ItemType.PlayerModel)
        {
            return plUnl;
        }
        else if (it == ItemType.Material)
        {
            return mtUnl;
        }
        else if (it == ItemType.Perk)
        {
            return peUnl;
        }
        else if (it == ItemType.Melee)
        {
            return mwUnl;
        }
        return wpUnl;
    }

    public void SetActiveSlot(int _slotId)
    {
    }

    /// <summary>
    /// Listener for all three toggles; it also runs when a toggle turns off, and returns early
    /// unless the toggle for this set is on, so only the newly chosen set is loaded.
    /// </summary>
    public void SetEquipment(int _setNum)
    {
        activeSetNum = _setNum;
        if (activeSetNum == 0 && !toggleSet0.isOn)
            return;
        if (activeSetNum == 1 && !toggleSet1.isOn)
            return;
        if (activeSetNum == 2 && !toggleSet2.isOn)
            return;

        // Missing set keys use the same defaults as the first-run path in FindComponents: 20 for
        // explosive, 30 for energy and 0 for the rest.
        activePrimaryWeaponId = PlayerPrefs.GetInt(primaryWeaponKey + _setNum.ToString(), 0);
        activeExplosiveWeaponId = PlayerPrefs.GetInt(explosiveWeaponKey + _setNum.ToString(), 20);
        activeEnergyWeaponId = PlayerPrefs.GetInt(energyWeaponKey + _setNum.ToString(), 30);
        activeMeleeWeaponId = PlayerPrefs.GetInt(meleeWeaponKey + _setNum.ToString(), 0);
        activeSupportDroneId = PlayerPrefs.GetInt(droneKey + _setNum.ToString(), 0);
        activePlayerModelId = PlayerPrefs.GetInt(playerKey + _setNum.ToString(), 0);
        activePlayerMaterial = PlayerPrefs.GetInt(matSetKey + _setNum.ToString(), 0);
        activePlayerPerk = PlayerPrefs.GetInt(perkKey + _setNum.ToString(), 0);

        // The chosen set's ids are copied into the plain keys, which hold the current loadout.
        PlayerPrefs.SetInt(actSetKey, activeSetNum);

        PlayerPrefs.SetInt(primaryWeaponKey, activePrimaryWeaponId);
        PlayerPrefs.SetInt(explosiveWeaponKey, activeExplosiveWeaponId);
        PlayerPrefs.SetInt(energyWeaponKey, activeEnergyWeaponId);
        PlayerPrefs.SetInt(meleeWeaponKey, activeMeleeWeaponId);
        PlayerPrefs.SetInt(droneKey, activeSupportDroneId);
        PlayerPrefs.SetInt(playerKey, activePlayerModelId);
        PlayerPrefs.SetInt(matSetKey, activePlayerMaterial);
        PlayerPrefs.SetInt(perkKey, activePlayerPerk);
        PlayerPrefs.Save();

        ActivateItem(ItemType.SuppotDrone, activeSupportDroneId);
        ActivateItem(ItemType.PlayerModel, activePlayerModelId);
        ActivateItem(ItemType.Material, activePlayerMaterial);
        ActivateItem(ItemType.Primary, activePrimaryWeaponId);

        // Returns to the overview so the type buttons show the sprites of the new set.
        ChangeMode(ItemType.Armory);

        if (setSelectedOnStart && ObjectFinder.GetPlayerSpawner() != null)
            ObjectFinder.GetPlayerSpawner().PlayerSpawn();
    }

    /// <summary>
    /// Child components are searched including inactive ones, so lists hidden by ChangeMode are
    /// still found.
    /// </summary>
    protected void FindComponents()
    {
        armoryTypeButtons.Clear();
        foreach (ArmoryTypeButton typeButton in transform.GetComponentsInChildren<ArmoryTypeButton>(true))
        {
            armoryTypeButtons.Add(typeButton);
        }

        foreach (ArmoryItemList itemList in transform.GetComponentsInChildren<ArmoryItemList>(true))
        {
            armoryItemLists.Add(itemList);
        }

        foreach (ArmoryItemButton itemButton in transform.GetComponentsInChildren<ArmoryItemButton>(true))
        {
            armoryItemButtons.Add(itemButton);
        }

        if (demotransform != null)
        {
            foreach (ArmoryItemVisualiser visualiser in demotransform.GetComponentsInChildren<ArmoryItemVisualiser>(true))
            {
                armoryItemVisualisers.Add(visualiser);
            }
        }

        // Clearing first keeps each toggle at exactly one SetEquipment listener.
        toggleSet0.onValueChanged.RemoveAllListeners();
        toggleSet1.onValueChanged.RemoveAllListeners();
        toggleSet2.onValueChanged.RemoveAllListeners();
        toggleSet0.onValueChanged.AddListener(delegate { SetEquipment(0); });
        toggleSet1.onValueChanged.AddListener(delegate { SetEquipment(1); });
        toggleSet2.onValueChanged.AddListener(delegate { SetEquipment(2); });

        // First run: the plain keys, or their defaults, become set 0 and toggle 0 is switched on,
        // which runs SetEquipment(0) if the toggle was off.
        if (!PlayerPrefs.HasKey(actSetKey))
        {
            activeSetNum = 0;
            activePrimaryWeaponId = PlayerPrefs.GetInt(primaryWeaponKey, 0);
            activeExplosiveWeaponId = PlayerPrefs.GetInt(explosiveWeaponKey, 20);
            activeEnergyWeaponId = PlayerPrefs.GetInt(energyWeaponKey, 30);
            activeMeleeWeaponId = PlayerPrefs.GetInt(meleeWeaponKey, 0);
            activeSupportDroneId = PlayerPrefs.GetInt(droneKey, 0);
            activePlayerModelId = PlayerPrefs.GetInt(playerKey, 0);
            activePlayerMaterial = PlayerPrefs.GetInt(matSetKey, 0);
            activePlayerPerk = PlayerPrefs.GetInt(perkKey, 0);

            PlayerPrefs.SetInt(actSetKey, activeSetNum);
            PlayerPrefs.SetInt(primaryWeaponKey + "0", activePrimaryWeaponId);
            PlayerPrefs.SetInt(explosiveWeaponKey + "0", activeExplosiveWeaponId);
            PlayerPrefs.SetInt(energyWeaponKey + "0", activeEnergyWeaponId);
            PlayerPrefs.SetInt(meleeWeaponKey + "0", activeMeleeWeaponId);
            PlayerPrefs.SetInt(droneKey + "0", activeSupportDroneId);
            PlayerPrefs.SetInt(playerKey + "0", activePlayerModelId);
            PlayerPrefs.SetInt(matSetKey + "0", activePlayerMaterial);
            PlayerPrefs.SetInt(perkKey + "0", activePlayerPerk);
            PlayerPrefs.Save();
            toggleSet0.isOn = true;
        }
        else
        {
            // Any stored value other than 0 or 1 selects the third toggle.
            activeSetNum = PlayerPrefs.GetInt(actSetKey, 0);
            switch (activeSetNum)
            {
                case 0: toggleSet0.isOn = true; break;
                case 1: toggleSet1.isOn = true; break;
                default: toggleSet2.isOn = true; break;
            }
        }

        // Added after the toggles are set, so the initial toggle change does not call clickPlay.
        toggleSet0.onValueChanged.AddListener(delegate { ObjectFinder.GetMenuManager().clickPlay(); });
        toggleSet1.onValueChanged.AddListener(delegate { ObjectFinder.GetMenuManager().clickPlay(); });
        toggleSet2.onValueChanged.AddListener(delegate { ObjectFinder.GetMenuManager().clickPlay(); });

        string setText = LocalisationManager.Translate("SetText");
        // Labels count from 1 while set indexes count from 0.
        toggleSet0.GetComponentInChildren<Text>().text = setText + " 1";
        toggleSet1.GetComponentInChildren<Text>().text = setText + " 2";
        toggleSet2.GetComponentInChildren<Text>().text = setText + " 3";

        for (int i = 0; i < armoryItemLists.Count; i++)
        {
            armoryItemLists[i].SetButtonsPrices();
        }

        // From here on, switching sets respawns the player.
        setSelectedOnStart = true;
        LocalisationManager.Initialise(gameObject);
    }

    void OnDisable()
    {
        // Destroyed visualisers are skipped when hiding them.
        lastActivatedItemId = activeItemId;
        for (int i = 0; i < armoryItemVisualisers.Count; i++)
        {
            if (armoryItemVisualisers[i] != null)
                armoryItemVisualisers[i].gameObject.SetActive(false);
        }
    }
}
