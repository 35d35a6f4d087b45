/*
 * Manages the armory buttons for one item type that sit under this object. It collects them once
 * from its children, refreshes their unlock and equip state each time the list is enabled, and
 * marks which one is selected. On request it also fills their prices and writes a chosen item's
 * stats into whichever info text fields are assigned and active.
 */
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class ArmoryItemList : MonoBehaviour
{
    public ArmoryManager.ItemType itemType;
    /// <summary>
    /// Scratch variable reused by the loops below; it holds only the last button visited.
    /// </summary>
    ArmoryItemButton armoryItemButton;
    ArmoryItemButton activeItemButton;
    List<ArmoryItemButton> armoryItemButtons = new List<ArmoryItemButton>();

    ItemStats itemStats;

    void Awake()
    {
        FindMyButtons();
    }

    void OnEnable()
    {
        RefreshButtons();
    }

    void FindMyButtons()
    {
        // The cache is filled only once, so buttons added as children later are never picked up.
        if(armoryItemButtons.Count!=0)
        {
            return;
        }

        // Passing true includes inactive children, so hidden buttons are still priced and
        // refreshed.
        ArmoryItemButton[] buttons = transform.GetComponentsInChildren<ArmoryItemButton>(true);

        foreach (ArmoryItemButton iB in buttons)
        {
            armoryItemButtons.Add(iB);
        }
    }

    public void VisualiseButtonSelection(int id)
    {
        // Every button is toggled: matching ids on and the rest off. If several share the id the
        // last one becomes active, and if none matches activeItemButton keeps its earlier value.
        for(int i=0;i<armoryItemButtons.Count;i++)
        {
            armoryItemButton = armoryItemButtons[i];
            if (armoryItemButton.itemId == id)
            {
                activeItemButton = armoryItemButton;
                armoryItemButton.VisualiseActivation(true);
            }
            else
            {
                armoryItemButton.VisualiseActivation(false);
            }
        }
    }

    public ArmoryItemButton GetActiveArmItemButton()
    {
        // Null until a selection has matched some button's id.
        return activeItemButton;
    }

    public void SetButtonsPrices()
    {
        // Fills the list if prices are requested before Awake has run.
        if (armoryItemButtons.Count == 0)
        {
            FindMyButtons();
        }

        for (int i = 0; i < armoryItemButtons.Count; i++)
        {
            armoryItemButton = armoryItemButtons[i];
            armoryItemButton.SetPrice();
        }
    }

    public void RefreshButtons()
    {
        FindMyButtons();

        for (int i=0;i<armoryItemButtons.Count;i++)
        {
            armoryItemButton = armoryItemButtons[i];
            armoryItemButton.RefreshStatus();
        }
    }

    public Text nameText;
    public Text abilityText;
    public Text armorText;
    public Text damageText;
    public Text speedText;
    public Text accuracyText;
    public Text heatText;
     
    /// <summary>
    /// Each field is written only if assigned and active in the hierarchy, so a list can show a
    /// subset of stats; skipped fields keep their previous text.
    /// </summary>
    public void UpdateInfoPanel(int itemId)
    {
        itemStats = GameDataContainer.GetItemStats(itemType, itemId);

        if (nameText != null && nameText.isActiveAndEnabled)
        {
            nameText.text = itemStats.Name;
        }

        if (abilityText != null && abilityText.isActiveAndEnabled)
        {
            itemStats.LocaliseDescription();
            abilityText.text = itemStats.Description;
        }

        if (armorText != null && armorText.isActiveAndEnabled)
        {
            armorText.text = itemStats.Health.ToString();
        }

        if (damageText != null && damageText.isActiveAndEnabled)
        {
            damageText.text = itemStats.Damage.ToString();
        }

        if (speedText != null && speedText.isActiveAndEnabled)
        {
            speedText.text = itemStats.Speed.ToString();
        }

        if (accuracyText != null && accuracyText.isActiveAndEnabled)
        {
            accuracyText.text = itemStats.Accuracy.ToString();
        }

        if (heatText != null && heatText.isActiveAndEnabled)
        {
            heatText.text = itemStats.Heat.ToString();
        }
    }
}
