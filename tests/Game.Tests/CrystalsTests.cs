/*
 * Drives the menu's crystal and experience shops with Run.Do taps, then reads the results back
 * from CrystalsManager, PlayerPrefs, the rank label, the Show dump and the list of open screens.
 * Each test starts the game with Run.Start and seeds crystals or experience straight through
 * CrystalsManager, so only the shop logic decides what happens next. Claim is the shared path
 * through the crystal shop's ad offer, and it is what the daily-limit and consent tests repeat.
 */
using System;
using Assets.Scripts.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class CrystalsTests
    {
        const string Top = "MenuManager/MenuUI/AdaptivePanel/TopPanel/";
        const string Crystals = "MenuManager/ShopsUI/GetCrystalsUI/AdaptivePanel/Content/Animation/";
        const string Exp = "MenuManager/ShopsUI/GetExpUi/AdaptivePanel/Content/Animation/";
        const string Consent = "GDPRmanager/GDPRconsentMain/AdaptivePanel/";

        /// <summary>
        /// Reads the label text, so the level comes back as a string: "1" on a fresh start.
        /// </summary>
        static string Rank() => Host.Commands.At(Top + "ExpPanel/RankText").GetComponent<UnityEngine.UI.Text>().text;
        /// <summary>
        /// activeInHierarchy is false when the object or any of its parents is inactive, so a
        /// hidden panel hides all of its buttons.
        /// </summary>
        static bool Shown(string path) => Host.Commands.At(path).activeInHierarchy;

        static void Claim()
        {
            Run.Do("tap " + Top + "CrystalsPanel/btnGetCrystals");
            Run.Do("tap " + Crystals + "ShopElemAd");
            // The one-second wait comes before the caller's checks, so a claim's payout and any
            // dialog it opens can be seen.
            Run.Do("wait 1");
        }

        [Fact]
        public void AnExperienceTierWithTooFewCrystalsOpensTheCrystalShopAndWithEnoughRaisesTheLevelAndCharges()
        {
            Run.Start();
            // 99 crystals are too few for tier 0, so the tap below changes neither the count nor
            // the rank, and the crystal shop opens over the experience shop.
            CrystalsManager.ChangeCrystalsCount(99);
            Run.Do("tap " + Top + "ExpPanel/btnGetExp");
            Assert.Contains(Exp + "ExpBonusButton0/LevelText: Level 5", Host.Commands.Show());
            Run.Do("tap " + Exp + "ExpBonusButton0");
            Assert.Equal(new[] { "MenuUI", "GetExpUi", "GetCrystalsUI" }, Run.Screens());
            Assert.Equal(99, CrystalsManager.GetCrystalsCount());
            Assert.Equal("1", Rank());

            // The free offer adds enough crystals that the same tier then sells: the count falls
            // to 19 and the rank goes from 1 to 5, the level the button advertised.
            Run.Do("tap " + Crystals + "ShopElemFree");
            Assert.Contains("NotificationsRowsPanel/PlusCrystalPanel(Clone)/CrystalsNoticeText: Crystals", Host.Commands.Show());
            Run.Do("tap " + Exp + "ExpBonusButton0");
            Assert.Equal(19, CrystalsManager.GetCrystalsCount());
            Assert.Equal("5", Rank());
            // A bought tier hides its own button and shows the next one.
            Assert.False(Shown(Exp + "ExpBonusButton0"));
            Assert.True(Shown(Exp + "ExpBonusButton1"));
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void TheMaxLevelCostsAThousandCrystals()
        {
            Run.Start();
            // 999 is one short of the 1000 price, so the max tier opens the crystal shop and
            // charges nothing.
            CrystalsManager.ChangeCrystalsCount(999);
            Run.Do("tap " + Top + "ExpPanel/btnGetExp");
            Assert.Contains(Exp + "ExpBonusButton2/PricePanel/PriceText: 1000", Host.Commands.Show());
            Run.Do("tap " + Exp + "ExpBonusButton2");
            Assert.Contains("GetCrystalsUI", Run.Screens());
            Assert.Equal(999, CrystalsManager.GetCrystalsCount());
            Assert.Equal("1", Rank());

            // One more crystal makes exactly 1000, so buying leaves 0 and sets the rank to
            // maxLevel.
            CrystalsManager.ChangeCrystalsCount(1);
            Run.Do("tap " + Exp + "ExpBonusButton2");
            Assert.Equal(0, CrystalsManager.GetCrystalsCount());
            Assert.Equal(ExperienceVisualizer.maxLevel.ToString(), Rank());
            Assert.False(Shown(Exp + "ExpBonusButton2"));
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void ALevelGainedShowsTheNewLevelNoticeUntilItsTimeIsOut()
        {
            const string Notice = "NotificationsManager/NotificationsScreenPanel/NewLevelPanel(Clone)/NewLevelValue: ";
            Run.Start();
            // 4999 experience stays at level 1 with no notice; the next point makes 5000, which
            // reaches level 2.
            CrystalsManager.ChangeExperienceCount(4999);
            Assert.DoesNotContain(Notice, Host.Commands.Show());
            CrystalsManager.ChangeExperienceCount(1);
            Run.Do("wait 1");
            Assert.Contains(Notice + "New level: 2", Host.Commands.Show());
            Assert.Equal("2", Rank());
            // The notice is gone within four seconds of the level gain.
            Run.Do("wait 3");
            Assert.DoesNotContain(Notice, Host.Commands.Show());
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void TheDaysClaimsRunOutThenComeBackOnANewDay()
        {
            Run.Start();
            Claim();
            Run.Do("tap " + Consent + "btnDecline");
            Claim();
            // CashCount is the number of claims left for the day. It starts at 2 at boot, and the
            // two claims above use it up.
            Assert.Equal(0, PlayerPrefs.GetInt("CashCount"));
            Assert.DoesNotContain(Engine.Log, l => l.Contains("每日领取次数已达上限"));
            Claim();
            // The third claim finds no claims left, so it writes this log line instead of paying.
            Assert.Contains(Engine.Log, l => l.Contains("每日领取次数已达上限"));
            Assert.Equal(2 + 2 + 1 + 1, CrystalsManager.GetCrystalsCount());

            // A new day: today's key is not stored yet when the menu loads.
            PlayerPrefs.DeleteKey(DateTime.Now.ToString("yyyyMMdd"));
            // With today's date key deleted, reloading the menu scene refills CashCount to 2 as on
            // a fresh day.
            SceneManager.LoadScene("menu");
            Run.Do("wait 1");
            Assert.Equal(2, PlayerPrefs.GetInt("CashCount"));
            Claim();
            // The 6 from before, plus 2 for one more claim, plus 1.
            Assert.Equal(6 + 2 + 1, CrystalsManager.GetCrystalsCount());
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void WithConsentUnknownTheAdAsksFirstThenAcceptingStoresItAndTheAdPays()
        {
            Run.Start();
            Claim();
            // With no consent stored, the ad stops at the consent dialog before paying.
            Assert.Equal(new[] { "MenuUI", "GDPRconsentMain" }, Run.Screens());
            Run.Do("tap " + Consent + "btnAccept");
            // Accepting stores 2 under the consent key and pays the first claim's 2 crystals.
            Assert.Equal(2, PlayerPrefs.GetInt(GDPRmanager.GDPRConsentKey));
            Assert.Equal(new[] { "MenuUI", "GDPRconsentYes" }, Run.Screens());
            Assert.Equal(2, CrystalsManager.GetCrystalsCount());

            Run.Restart();
            // After the restart, the stored consent reaches the ad library's initialization, so
            // the next claim pays 3 more without asking, for 5 in all.
            Assert.Contains("Appodeal: initialized, consent True", Engine.Log);
            Claim();
            Assert.Equal(new[] { "MenuUI" }, Run.Screens());
            Assert.Equal(5, CrystalsManager.GetCrystalsCount());
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void CrystalsAndExperienceSurviveARestartInTheirEncryptedForm()
        {
            Run.Start();
            // 350 crystals buy tier 1, which leaves 50 and rank 10 once the game restarts.
            CrystalsManager.ChangeCrystalsCount(350);
            Run.Do("tap " + Top + "ExpPanel/btnGetExp");
            Run.Do("tap " + Exp + "ExpBonusButton1");

            Run.Restart();
            Assert.Contains(Top + "CrystalsPanel/CrystalCoutText: 50", Host.Commands.Show());
            Assert.Equal("10", Rank());
            // Neither value is stored as plain text. Each decrypts with B64X.Decrypt, using its
            // password field joined to a MenuManager state string as the key, to a fixed prefix, a
            // colon and the count.
            Assert.Equal("DxtgfQybF:50", B64X.Decrypt(PlayerPrefs.GetString("networkPingStats"), CrystalsManager.ccPswd + MenuManager.MidState));
            Assert.Equal("DxtgfQybF:" + ExperienceVisualizer.GetExpCount(9),
                B64X.Decrypt(PlayerPrefs.GetString("networkDnsStats"), CrystalsManager.expPswd + MenuManager.EndState));
        }
    }
}
