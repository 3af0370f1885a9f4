/*
 * Tests the main menu's save slots against a save file written beforehand.
 * SaveWithSecondSlotPlayed writes progress to profile 1 and waits for the file. It then restarts
 * the engine on the same data folder, so the menu reads that file. The tests check the slot
 * labels, entering a slot, relabelling on a language change, deleting with confirmation, and world
 * completion percentages.
 */
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Flow.MenuFlow;

namespace Game.Tests.Flow
{
    // Save slots
    public class SaveSlotTests
    {
        /// <summary>A save file whose second slot has finished world one with level 1.1's three seeds.</summary>
        private static void SaveWithSecondSlotPlayed()
        {
            TestWorld.Fresh();
            SaveSystem.Instance.Load();
            // Profile index 1 is the second slot.
            SaveSystem.Instance.SetSaveProfile(1);
            SaveSystem.Instance.UpdateCurrentLevel(10);
            SaveSystem.Instance.UpdateLevelData(0, 3, 50f, null);
            SaveSystem.Instance.Save();
            // Save writes on a worker thread, so this polls until the file shows CurrentLevel 10
            // before the menu reads it.
            WaitForFile("save.sav", text => (int)JObject.Parse(text)["SaveProfiles"][1]["CurrentLevel"] == 10);
            LoadMainMenu();
        }

        private static string SlotText(int slot)
        {
            return Find("Slot " + slot).GetComponentInChildren<Text>().text;
        }

        [Fact]
        public void TheSlotsReadTheSaveFileAsEmptyOrDateAndPercent()
        {
            SaveWithSecondSlotPlayed();
            OpenSaveSlots();

            Assert.Equal("Slot 1", Selected());
            Assert.Equal("Empty", SlotText(1));
            // The label is a leading space, a two-digit day, a month word, a year starting with
            // 20, and then the completion percent.
            Assert.Matches(new Regex(@"^ \d\d \w+ 20\d\d - 7%$"), SlotText(2));
            Assert.Equal("Empty", SlotText(3));
            // An empty slot's delete button is disabled.
            Assert.False(Find("Delete 1").GetComponent<Button>().enabled);
            Assert.True(Find("Delete 2").GetComponent<Button>().enabled);
        }

        [Fact]
        public void ASlotWithProgressGoesToTheOverworldWithThatProfile()
        {
            SaveWithSecondSlotPlayed();
            OpenSaveSlots();

            // Down moves from Slot 1 to Slot 2, and Return with 60 frames enters the overworld
            // under profile 1.
            Press(KeyCode.DownArrow);
            Press(KeyCode.Return, 60);
            Assert.Equal("Overworld", ActiveScene());
            Assert.Equal(1, SaveSystem.Instance.GetSaveProfileIndex());
        }

        [Fact]
        public void ALanguageChangeRelabelsTheOpenSlotsOnce()
        {
            SaveWithSecondSlotPlayed();
            OpenSaveSlots();
            try
            {
                CustomQuality.Instance.UpdateLanguage(Language.German);
                // Listeners are counted after one change, so a second change that added listeners
                // again would show here.
                int listeners = CustomQuality.Instance.LanguageUpdated.TotalListeners;
                CustomQuality.Instance.UpdateLanguage(Language.French);

                Assert.Equal("Vide", SlotText(1));
                Assert.Equal(listeners, CustomQuality.Instance.LanguageUpdated.TotalListeners);
            }
            finally
            {
                // Back to English in finally, whether or not the asserts pass.
                CustomQuality.Instance.UpdateLanguage(Language.English);
            }
        }

        [Fact]
        public void DeletingASlotAfterConfirmingResetsItAndWritesTheSaveFile()
        {
            SaveWithSecondSlotPlayed();
            OpenSaveSlots();
            GameObject confirm = Find("Delete Confirm");

            Press(KeyCode.DownArrow);
            Press(KeyCode.RightArrow);
            // Right moves to Slot 2's delete button, and Return opens the confirmation with No
            // selected; Left then moves to the other choice, which deletes.
            Press(KeyCode.Return);
            Assert.True(confirm.activeSelf);
            Assert.Equal("No", Selected());
            Press(KeyCode.LeftArrow);
            Press(KeyCode.Return);

            Assert.False(confirm.activeSelf);
            Assert.Equal("Slot 1", Selected());
            Assert.Equal("Empty", SlotText(2));
            // Waits for the worker thread's write that shows the cleared profile, then checks that
            // level 0's seeds are cleared too.
            JObject save = JObject.Parse(WaitForFile("save.sav", text => (int)JObject.Parse(text)["SaveProfiles"][1]["CurrentLevel"] == 0));
            Assert.Equal(0, (int)save["SaveProfiles"][1]["LevelData"][0]["SecretsCollected"]);
        }

        [Fact]
        public void WorldOneAndThreeCompletionCountTheirFirstAndLastMiniLevels()
        {
            TestWorld.Fresh();
            SaveSystem.Instance.Load();

            // "1.9 Mini Level" is world one's ninth mini level, "3.1 Mini Level" world three's first.
            SaveSystem.Instance.GetMiniLevelData(SaveSystem.Instance.GetMiniLevelIndex("1.9 Mini Level")).TimeTrialUnlocked = true;
            // One unlocked mini level at each end of its world's range is enough for 3 percent, so
            // both the ninth and the first are counted.
            Assert.Equal(3, SaveSystem.Instance.GetWorld1PercentageComplete());
            SaveSystem.Instance.GetMiniLevelData(SaveSystem.Instance.GetMiniLevelIndex("3.1 Mini Level")).TimeTrialUnlocked = true;
            Assert.Equal(3, SaveSystem.Instance.GetWorld3PercentageComplete());
        }
    }
}
