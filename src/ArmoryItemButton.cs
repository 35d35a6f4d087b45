/*
 * Drives one armory shop button for the item given by itemType and itemId. SetPrice fills the
 * price and level-requirement display once from GameDataContainer. RefreshStatus hides the price
 * panel once ArmoryManager reports the item unlocked, then shows equipped state by moving the
 * manager's equippedPanel into this button. Since that panel is a single shared object, it can
 * only sit under one button at a time.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArmoryItemButton : MonoBehaviour
{
    public int itemId;
    public ArmoryManager.ItemType itemType;

    public Image itemImage;

    [Space(10)]
    public Image acteveImage;

    public Text priceText;

    [Space(10)]
    public Image levReqImage;
    public Text levReqText;

    [Space(10)]
    public GameObject pricePanel;

    private ArmoryManager armoryManager;
    /// <summary>
    /// Makes SetPrice a one-time setup; later calls return early even if the stats have changed.
    /// </summary>
    bool priceIsSetup;
    /// <summary>
    /// Only ever goes from false to true; once set, RefreshStatus stops asking the manager about
    /// unlocks.
    /// </summary>
    bool unlocked;
    int price;
    int levelReq;

    UIManager uiManager;

    void Awake()
    {
        armoryManager = ObjectFinder.GetArmorymanager();
        uiManager = ObjectFinder.GetUIManager();
    }

    public void RefreshStatus()
    {
        // Looks the manager up again if Awake has not set it yet.
        if(armoryManager==null)
        {
            armoryManager = ObjectFinder.GetArmorymanager();
        }

        if(!unlocked)
        {
            if (armoryManager.CheckIsUnlocked(itemType, itemId))
            {
                VisualiseUnlock();
            }
        }

        VisualiseEquip(armoryManager.CheckIsEquiped(itemType,itemId));
    }

    public void SetPrice()
    {
        if(priceIsSetup)
        {
            return;
        }

        ItemStats itemStats=GameDataContainer.GetItemStats(itemType,itemId);
        price = itemStats.Price;
        levelReq = itemStats.LevelRequirement;

        priceText.text = price.ToString();
        // A requirement of 0 hides the badge; otherwise the text is one higher than the stored
        // value, so 4 displays as "5" while the sprite is chosen with 4.
        if (levelReq == 0)
        {
            levReqText.enabled = false;
            levReqImage.enabled = false;
        }
        else
        {
            levReqText.text = (levelReq + 1).ToString();
            levReqImage.sprite=ExperienceVisualizer.GetLevelSprite(levelReq);
        }

        priceIsSetup = true;
    }

    public Sprite GetItemSprite()
    {
        return itemImage.sprite;
    }

    public bool GetUnlockedStatus()
    {
        return unlocked;
    }

    public int GetPrice()
    {
        return price;
    }

    public void Activate()
    {
        armoryManager.SelectItem(itemType, itemId);
        uiManager.clickPlay();
    }

    public void VisualiseActivation(bool activate)
    {
        acteveImage.enabled = activate;
    }

    public void VisualiseUnlock()
    {
        unlocked = true;
        pricePanel.SetActive(false);
    }

    public void VisualiseEquip(bool equipped)
    {
        if (equipped)
        {
            // An unequipped item does nothing here; the shared panel only leaves a button when
            // another equipped button takes it.
            SetActiveSprite(armoryManager.equippedPanel);
        }
    }

    public void SetActiveSprite(RectTransform _rectTransform)
    {
        _rectTransform.SetParent(transform);
        _rectTransform.SetSiblingIndex(5);
        _rectTransform.anchorMin = new Vector2(0, 0);
        _rectTransform.anchorMax = new Vector2(1, 1);
        _rectTransform.offsetMin = new Vector2(0, 10);
        // The panel stretches over the whole button except a 10-unit strip at the bottom.
        _rectTransform.offsetMax = new Vector2(0, 0);
    }
}
