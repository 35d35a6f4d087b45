/*
 * Checks the battle the menu scene runs behind its main screen, and that an armory change respawns
 * the player in that battle. Gunners polls PlayTests.Enemies up to twenty times, half a second
 * apart, until it reports the wanted count. It then returns whatever Enemies reports, so each
 * caller asserts the length itself.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    // The menu's battle behind its screens: DirectorDemo's gunners against the autopilot player.
    public class DemoTests
    {
        const string A = "MenuManager/ArmoryUI/AdaptivePanel/ArmoryManager/";

        static CharacterStats[] Gunners(int count)
        {
            // 20 polls of 0.5 s give the director up to 10 seconds.
            for (int i = 0; i < 20 && PlayTests.Enemies().Length != count; i++) Run.Do("wait 0.5");
            return PlayTests.Enemies();
        }

        // The director keeps three gunners on the field, the Ai player (its controls off) fights them
        // with the camera behind it, a gunner shot down is replaced, and the battle makes no sound.
        [Fact]
        public void TheDemoDirectorsGunnersAndTheAutopilotPlayerFightBehindTheMainScreen()
        {
            Run.Start();
            Assert.NotNull(Object.FindObjectOfType<DirectorDemo>());
            GameObject player = Commands.At("Player_0");
            Assert.True(player.GetComponent<Ai>().enabled);
            Assert.False(player.GetComponent<PlayerController>().enabled);
            Assert.False(SettingsManager.enableSounds);
            // SettingsManager's sound flag is off while the saved enableSounds stays 1, so the
            // silent battle leaves the player's setting as it was.
            Assert.Equal(1, PlayerPrefs.GetInt("enableSounds"));

            CharacterStats[] units = Gunners(3).Append(player.GetComponent<CharacterStats>()).ToArray();
            Assert.Equal(4, units.Length);
            // Waits up to 20 s (40 × 0.5) for any of the three gunners or the player to lose
            // health.
            for (int i = 0; i < 40 && units.All(u => u.currentHealth == u.maxHealth); i++) Run.Do("wait 0.5");
            Assert.Contains(units, u => u.currentHealth < u.maxHealth);
            Assert.InRange(Vector3.Distance(Commands.At("Main Camera").transform.position, player.transform.position), 0f, 10f);
            // Steps single frames, up to 2400, so the count is caught at 2 in the gap before the
            // director sends a replacement.
            for (int f = 0; f < 60 * 40 && PlayTests.Enemies().Length == 3; f++) Engine.RunFrames(1);
            Assert.Equal(2, PlayTests.Enemies().Length); // one shot down
            Assert.Equal(3, Gunners(3).Length); // and replaced
            Assert.Equal(new[] { "MenuUI" }, Run.Screens());
            Assert.Empty(Run.Errors());
        }

        [Fact]
        public void AModelEquippedInTheArmoryRespawnsTheAutopilotPlayerAsThatModel()
        {
            Run.Start();
            // Setting plUnl with 1 unlocks model 1, so the armory's activate button can equip it.
            PlayerPrefs.SetInt(ArmoryManager.plUnl + 1, 1);
            GameObject before = Commands.At("Player_0");
            Assert.Equal(Prefabs.Data.playerModelStats[0].Health, before.GetComponent<CharacterStats>().maxHealth);
            Run.Do("tap MenuManager/MenuUI/AdaptivePanel/LowerButtonsPanel/btnArmory");
            Run.Do("tap " + A + "TypeButtonsPanel/btnPlayerModel");
            Run.Do("tap " + A + "PlayerModelList/Content/Item1");
            Run.Do("tap " + A + "ItemButtonsPanel/btnActivate");
            GameObject after = Commands.At("Player_0");
            // Unity's == reports a destroyed object as null, so this proves the old player was
            // destroyed and a new object took its name.
            Assert.True(before == null);
            Assert.Equal(Prefabs.Data.playerModelStats[1].Health, after.GetComponent<CharacterStats>().maxHealth);
            Assert.NotNull(after.transform.Find("Body").GetComponent<HumanoidAnimationControl>());
            Assert.True(after.GetComponent<Ai>().enabled);
            Assert.Empty(Run.Errors());
        }
    }
}
