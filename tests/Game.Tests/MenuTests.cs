/*
 * Checks the menu scene as it first boots, and how its screens open, close and stack. Each test
 * starts with Run.Start and compares Run.Screens, the open screens in order, after taps and Escape
 * key presses.
 */
using System;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        const string Lower = "MenuManager/MenuUI/AdaptivePanel/LowerButtonsPanel/";

        [Fact]
        public void BootLoadsTheMenuWithTheMainScreenAndTheStarterContent()
        {
            Run.Start();
            Assert.Equal("menu", SceneManager.GetActiveScene().name);
            Assert.Equal(new[] { "MenuUI" }, Run.Screens());
            // Boot unlocks levels 0 and 1 and weapons 20 and 30, sets CashCount to 2 daily claims,
            // and stores 1 under today's yyyyMMdd key. CrystalsTests deletes that key to make a
            // new day.
            Assert.Equal(1, PlayerPrefs.GetInt("game_level0"));
            Assert.Equal(1, PlayerPrefs.GetInt("game_level1"));
            Assert.Equal(1, PlayerPrefs.GetInt(ArmoryManager.wpUnl + 20));
            Assert.Equal(1, PlayerPrefs.GetInt(ArmoryManager.wpUnl + 30));
            Assert.Equal(2, PlayerPrefs.GetInt("CashCount"));
            Assert.Equal(1, PlayerPrefs.GetInt(DateTime.Now.ToString("yyyyMMdd")));
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void AButtonOpensItsScreenAloneAndBackGoesToThePreviousOne()
        {
            Run.Start();
            Assert.Equal("", Run.Do("tap " + Lower + "btnSingleplayer"));
            // Level select replaces MenuUI in the list rather than stacking over it.
            Assert.Equal(new[] { "LevelSelectUI" }, Run.Screens());
            Assert.NotNull(Host.Commands.At("MenuManager/LevelSelectUI/AdaptivePanel/LevelSelectPanel/Banners/SingleplayerBanner/SingleplayerBannerText"));
            Run.Do("tap MenuManager/LevelSelectUI/AdaptivePanel/btnBack");
            Assert.Equal(new[] { "MenuUI" }, Run.Screens());
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void EscapeClosesTheOpenDialogFirstThenReturnsToTheMainMenu()
        {
            Run.Start();
            Run.Do("tap MenuManager/MenuUI/AdaptivePanel/TopPanel/CrystalsPanel/btnGetCrystals");
            Run.Do("tap " + Lower + "btnArmory");
            // The crystal shop stays open when the armory opens and is listed after it. The first
            // Escape closes only the shop, after a one-second wait for its fade, and the second
            // returns to MenuUI.
            Assert.Equal(new[] { "ArmoryUI", "GetCrystalsUI" }, Run.Screens());
            Run.Do("key Escape");
            Run.Do("wait 1");
            Assert.Equal(new[] { "ArmoryUI" }, Run.Screens());
            Run.Do("key Escape");
            Assert.Equal(new[] { "MenuUI" }, Run.Screens());
            Assert.Empty(Run.Errors());
        }

        // A player who changes their mind within a fade (0.2 s): the crystal shop opened again while
        // it fades out stays.
        [Fact]
        public void ADialogOpenedAgainWhileItFadesOutStays()
        {
            Run.Start();
            const string GetCrystals = "MenuManager/MenuUI/AdaptivePanel/TopPanel/CrystalsPanel/btnGetCrystals";
            Run.Do("tap " + GetCrystals);
            // Commands.Run with three single frames, not a timed wait, puts the second tap inside
            // the fade-out.
            Commands.Run("key Escape", out _);
            Engine.RunFrames(3);
            Assert.Equal("", Commands.Run("tap " + GetCrystals, out _));
            Run.Do("wait 1");
            Assert.Equal(new[] { "MenuUI", "GetCrystalsUI" }, Run.Screens());
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void AFreeCrystalsClaimAddsTwoCrystalsAndClosesTheShop()
        {
            Run.Start();
            Run.Do("tap MenuManager/MenuUI/AdaptivePanel/TopPanel/CrystalsPanel/btnGetCrystals");
            Run.Do("tap MenuManager/ShopsUI/GetCrystalsUI/AdaptivePanel/Content/Animation/ShopElemAd");
            // One claim pays 2 crystals and uses one of the 2 daily claims, so CashCount drops to
            // 1.
            Assert.Equal(2, CrystalsManager.GetCrystalsCount());
            Assert.Equal(1, PlayerPrefs.GetInt("CashCount"));
            Assert.DoesNotContain("GetCrystalsUI", Run.Screens());
            Assert.Contains("MenuManager/MenuUI/AdaptivePanel/TopPanel/CrystalsPanel/CrystalCoutText: 2", Host.Commands.Show());
        }
    }
}
