/*
 * Category button of the armory: on click it switches ArmoryManager to its itemType and calls
 * UIManager.clickPlay, and the manager sends back the equipped item's sprite through SetImage.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArmoryTypeButton : MonoBehaviour
{
    public ArmoryManager.ItemType itemType;
    public Image bgImage;

    ArmoryManager armoryManager;
    UIManager uiManager;
    void Awake()
    {
        armoryManager = ObjectFinder.GetArmorymanager();
        uiManager = ObjectFinder.GetUIManager();
    }

    public void ChangeMode()
    {
        armoryManager.ChangeMode(itemType);
        uiManager.clickPlay();
    }

    public void SetImage(Sprite sprite)
    {
        // Without a background image the sprite is dropped.
        if (bgImage != null)
        {
            bgImage.sprite = sprite;
        }
    }
}
