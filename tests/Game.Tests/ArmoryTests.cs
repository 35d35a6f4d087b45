/*
 * Drives the armory menu end to end through host commands: each test begins with Run.Start, sets
 * crystals or PlayerPrefs keys directly, then taps objects by their hierarchy path with Run.Do. It
 * checks the results through the saved PlayerPrefs keys, the crystal count, the open screens
 * listed by Run.Screens and the "path: text" lines from Commands.Show. The item buttons panel
 * keeps its buttons in place and judges the one shown by an anchored y of zero, so a tap on a
 * hidden one is refused as off screen. Every test ends by asserting that Run.Errors is empty.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ArmoryTests
    {
        /// <summary>
        /// Path prefix of the armory manager; it ends in a slash so child paths such as
        /// "TypeButtonsPanel/btnPrimary" append directly.
        /// </summary>
        const string A = "MenuManager/ArmoryUI/AdaptivePanel/ArmoryManager/";

        /// <summary>
        /// Opens the armory from the main menu, then the list for one item type: "Primary" taps
        /// TypeButtonsPanel/btnPrimary.
        /// </summary>
        static void OpenList(string type)
        {
            Run.Do("tap MenuManager/MenuUI/AdaptivePanel/LowerButtonsPanel/btnArmory");
            Run.Do("tap " + A + "TypeButtonsPanel/btn" + type);
        }

        // The buy, equip and level-requirement buttons: the one in place is the one shown.
        static bool Shown(string button) =>
            ((RectTransform)Commands.At(A + "ItemButtonsPanel/" + button).transform).anchoredPosition.y == 0f;

        [Fact]
        public void BuyingAnItemWithEnoughCrystalsChargesItsPriceUnlocksAndEquipsIt()
        {
            Run.Start();
            // The count starts at 0 here: 10 crystals against Item1's price of 8, checked below,
            // leaves 10 − 8 = 2 after the purchase.
            CrystalsManager.ChangeCrystalsCount(10);
            OpenList("Primary");
            // Opening the armory moves the main camera onto the ArmoryCameraPosition object.
            Assert.Equal(Commands.At("ArmoryCameraPosition").transform.position, Commands.At("Main Camera").transform.position);
            Run.Do("tap " + A + "PrimaryList/Content/Item1");
            Assert.True(Shown("btnBuy"));
            // Commands.Show yields "path: text" lines, so each Contains pins both the text object
            // and what it shows.
            Assert.Contains(A + "ItemButtonsPanel/btnBuy/PriceText: 8", Commands.Show());
            Assert.Contains(A + "PrimaryList/InfoPanel/DamageText: 25", Commands.Show());
            Assert.Contains(A + "PrimaryList/InfoPanel/NameText: Heavy cannon", Commands.Show());
            Assert.Contains(A + "PrimaryList/InfoPanel/AbilityText: Slower shots that hit much harder.", Commands.Show());
            // Every text tagged TranslatableText shows its key's English text.
            Assert.All(Commands.At(A.TrimEnd('/')).GetComponentsInChildren<Text>(true).Where(t => t.CompareTag("TranslatableText")),
                t => Assert.NotEqual(t.name, t.text));

            // The buy tap must come back with an empty reply, meaning the host raised no complaint
            // about it.
            Assert.Equal("", Run.Do("tap " + A + "ItemButtonsPanel/btnBuy"));
            // The equip button it hides now is off the screen: a tap on it charges nothing more.
            Assert.Contains("off screen", Run.Do("tap " + A + "ItemButtonsPanel/btnActivate"));
            Assert.Equal(2, CrystalsManager.GetCrystalsCount());
            // The key is wpUnl with the item number appended as a string, so Item1 gives wpUnl +
            // "1"; the value 1 marks it unlocked.
            Assert.Equal(1, PlayerPrefs.GetInt(ArmoryManager.wpUnl + 1));
            // The suffix 0 is the set, as with playerKey + 0 below: set 0, active at the start,
            // now holds primary weapon 1.
            Assert.Equal(1, PlayerPrefs.GetInt(ArmoryManager.primaryWeaponKey + 0));
            // Equipping went back to the overview; the list shows the item owned and equipped.
            Run.Do("tap " + A + "TypeButtonsPanel/btnPrimary");
            // An owned item hides its price panel; for EquippedPanel only its existence is
            // checked, not whether it is active.
            Assert.False(Commands.At(A + "PrimaryList/Content/Item1/PricePanel").activeSelf);
            Assert.NotNull(Commands.At(A + "PrimaryList/Content/Item1/EquippedPanel"));
            // The preview's model holds the weapon now equipped.
            Assert.True(Commands.At("ArmoryDemo/PlayerModelPreview/PlayerModel0/WeaponPlatform/GunSocket/PlayerWeapons(Clone)/Weapon1").activeSelf);
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void TooFewCrystalsOpenTheCrystalShopAndAnItemAboveThePlayersLevelShowsItsRequirementInstead()
        {
            Run.Start();
            // 7 crystals is one short of Item1's price of 8, so the buy tap opens the crystal shop
            // instead of charging anything.
            CrystalsManager.ChangeCrystalsCount(7);
            OpenList("Primary");
            Run.Do("tap " + A + "PrimaryList/Content/Item1");
            Run.Do("tap " + A + "ItemButtonsPanel/btnBuy");
            // The crystal shop is listed after the armory, which stays open beneath it.
            Assert.Equal(new[] { "ArmoryUI", "GetCrystalsUI" }, Run.Screens());
            Assert.Equal(7, CrystalsManager.GetCrystalsCount());
            Assert.False(PlayerPrefs.HasKey(ArmoryManager.wpUnl + 1));
            Run.Do("tap MenuManager/ShopsUI/GetCrystalsUI/AdaptivePanel/btnClose");

            // Weapon 21 needs level 1 (shown as 2); the player is at level 0.
            CrystalsManager.ChangeCrystalsCount(100);
            Run.Do("tap " + A + "TypeButtonsPanel/btnExplosive");
            Run.Do("tap " + A + "ExplosiveList/Content/Item21");
            Assert.True(Shown("btnLevelReq"));
            Assert.False(Shown("btnBuy"));
            Assert.Contains(A + "ItemButtonsPanel/btnLevelReq/LevelReqText: 2", Commands.Show());
            Assert.Contains(A + "ExplosiveList/InfoPanel/NameText: Rocket launcher", Commands.Show());
            Assert.Contains(A + "ExplosiveList/InfoPanel/AbilityText: Rockets with a wide blast.", Commands.Show());
            // The hidden buy button takes no tap: the level requirement holds.
            Assert.Contains("off screen", Run.Do("tap " + A + "ItemButtonsPanel/btnBuy"));
            // The level requirement button opens GetExpUi; nothing is spent and no unlock key is
            // written for weapon 21.
            Run.Do("tap " + A + "ItemButtonsPanel/btnLevelReq");
            Assert.Contains("GetExpUi", Run.Screens());
            Assert.Equal(107, CrystalsManager.GetCrystalsCount());
            Assert.False(PlayerPrefs.HasKey(ArmoryManager.wpUnl + 21));
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void EquippingSavesTheItemForTheCurrentSetAndASetSwitchRestoresEachSetsItems()
        {
            Run.Start();
            // Model 1 is unlocked through its plUnl key, so the armory offers to equip it
            // (btnActivate) rather than to buy it.
            PlayerPrefs.SetInt(ArmoryManager.plUnl + 1, 1);
            OpenList("PlayerModel");
            Run.Do("tap " + A + "PlayerModelList/Content/Item1");
            Assert.True(Shown("btnActivate"));
            Run.Do("tap " + A + "ItemButtonsPanel/btnActivate");
            // playerKey holds the active set's model and playerKey + 0 holds set 0's own copy;
            // both become 1 after equipping.
            Assert.Equal(1, PlayerPrefs.GetInt(ArmoryManager.playerKey));
            Assert.Equal(1, PlayerPrefs.GetInt(ArmoryManager.playerKey + 0));
            Assert.True(Commands.At("ArmoryDemo/PlayerModelPreview/PlayerModel1").activeSelf);
            Assert.False(Commands.At("ArmoryDemo/PlayerModelPreview/PlayerModel0").activeSelf);

            // Switching to set 1 stores 1 in actSetKey and loads set 1's model, 0, since nothing
            // was equipped there; switching back restores model 1.
            Run.Do("tap " + A + "SetsPanel/toggleSet1");
            Assert.Equal(1, PlayerPrefs.GetInt(ArmoryManager.actSetKey));
            Assert.Equal(0, PlayerPrefs.GetInt(ArmoryManager.playerKey));
            Assert.True(Commands.At("ArmoryDemo/PlayerModelPreview/PlayerModel0").activeSelf);
            Run.Do("tap " + A + "SetsPanel/toggleSet0");
            Assert.Equal(0, PlayerPrefs.GetInt(ArmoryManager.actSetKey));
            Assert.Equal(1, PlayerPrefs.GetInt(ArmoryManager.playerKey));
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void ALevelSpawnsThePlayerWithTheEquippedSetAndItsRespawnScreenSwitchesSets()
        {
            Run.Start();
            ScreensTests.SeenTutorials();
            // Weapon 31 is unlocked directly so that it can be equipped into set 0, after which
            // set 1 is made active before leaving the armory.
            PlayerPrefs.SetInt(ArmoryManager.wpUnl + 31, 1);
            OpenList("Energy");
            Run.Do("tap " + A + "EnergyList/Content/Item31");
            Run.Do("tap " + A + "ItemButtonsPanel/btnActivate");
            Run.Do("tap " + A + "SetsPanel/toggleSet1");
            // Escape leaves the armory before the main menu's singleplayer button is tapped.
            Run.Do("key Escape");
            Run.Do("tap MenuManager/MenuUI/AdaptivePanel/LowerButtonsPanel/btnSingleplayer");
            Run.Do("tap MenuManager/LevelSelectUI/AdaptivePanel/LevelSelectPanel/LevelScrollGrid/Content/LevelRow_1/game_level1");
            Run.Do("wait 1");
            // The respawn screen opens with set 1 on, the set chosen last in the armory.
            Assert.True(Commands.At("GameManager/GameRespawnUIPVE/AdaptivePanel/SetsPanel/toggleSet1").GetComponent<Toggle>().isOn);

            // The respawn screen's set toggle must also be tappable without complaint; set 0 is
            // the one holding weapon 31.
            Assert.Equal("", Run.Do("tap GameManager/GameRespawnUIPVE/AdaptivePanel/SetsPanel/toggleSet0"));
            Run.Do("tap GameManager/GameRespawnUIPVE/AdaptivePanel/btnRespawn");
            Run.Do("wait 4");
            // Weapon numbers in the order of Player_0's WeaponSlot components: 31 in the second
            // slot is the energy weapon equipped in set 0; this test sets neither of the other
            // two.
            Assert.Equal(new[] { 0, 31, 20 }, Commands.At("Player_0").GetComponents<WeaponSlot>().Select(s => s.weaponNum));
            Assert.Empty(Run.Errors());
        }
    }
}
