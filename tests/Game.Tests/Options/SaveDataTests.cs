/*
 * Checks that SaveSystem writes progress to save.sav as JSON and reads it back after a restart,
 * per save profile. Files are read with ReadWhenWritten because Save may finish writing on another
 * thread. One test corrupts a level entry and expects the whole save to be replaced by fresh data.
 * Another trims the level lists as in an older save and expects the kept entries to survive
 * alongside new empty ones.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Options
{
    // Save data
    public class SaveDataTests : OptionsWorld
    {
        [Fact]
        public void ProgressIsSavedAsJsonAndTheNextRunLoadsItOffline()
        {
            TestWorld.Fresh();
            SaveSystem save = SaveSystem.Instance;
            save.Load();
            // Progress goes to profile 1 only. Profile 0 stays untouched, and its JSON entry and
            // percentage check that.
            save.SetSaveProfile(1);
            for (int level = 0; level < 10; level++)
            {
                // Levels 0 to 9 each get 3 secrets, then the current level is set to 10.
                save.UpdateLevelData(level, 3, 100f, null);
            }
            save.UpdateCurrentLevel(10);
            save.Save();

            JObject file = JObject.Parse(ReadWhenWritten(DataFile("save.sav")));
            Assert.Equal(10, (int)file["SaveProfiles"][1]["CurrentLevel"]);
            Assert.Equal(0, (int)file["SaveProfiles"][0]["CurrentLevel"]);

            // Next run: Steam is not running, so there is no cloud copy and the local file wins.
            EngineLoop.Reset();
            using (ConsoleCapture console = new ConsoleCapture())
            {
                save = SaveSystem.Instance;
                save.Load();
                // The logged line is how the test tells which copy of the save was loaded.
                Assert.Contains("design loadedsave:local", console.Text);
            }
            save.SetSaveProfile(1);
            Assert.True(save.World1Complete);
            // World one: progress 20 + all 28 seeds 20; no gold times, no mini levels.
            Assert.Equal(40, save.GetWorld1PercentageComplete());
            Assert.Equal(0, save.GetWorld2PercentageComplete());
            save.SetSaveProfile(0);
            Assert.Equal(0, save.GetWorld1PercentageComplete());
        }

        // Mend 4: ValidateSaveData checks each level entry (LevelData[j]).
        [Fact]
        public void ASaveWithABadLevelEntryIsReplacedByFreshData()
        {
            TestWorld.Fresh();
            SaveSystem.Instance.Load();
            SaveSystem.Instance.UpdateCurrentLevel(5);
            SaveSystem.Instance.Save();
            JObject file = JObject.Parse(ReadWhenWritten(DataFile("save.sav")));
            // A negative SecretsCollected on level index 4 of profile 0 makes that entry invalid.
            file["SaveProfiles"][0]["LevelData"][4]["SecretsCollected"] = -1;
            File.WriteAllText(DataFile("save.sav"), file.ToString());

            EngineLoop.Reset();
            SaveSystem.Instance.Load();

            // The expected 0 shows that the level-5 progress was dropped along with the rest of
            // the save.
            Assert.Equal(0, SaveSystem.Instance.CompleteLevelIndex);
        }

        [Fact]
        public void AnOlderSaveWithFewerLevelsKeepsItsDataAndGainsEmptyOnes()
        {
            TestWorld.Fresh();
            SaveSystem.Instance.Load();
            SaveSystem.Instance.UpdateLevelData(2, 3, 50f, null);
            SaveSystem.Instance.Save();
            JObject file = JObject.Parse(ReadWhenWritten(DataFile("save.sav")));
            foreach (JToken profile in file["SaveProfiles"])
            {
                // Each profile keeps only its first 18 level entries and first 9 mini-level
                // entries.
                profile["LevelData"] = new JArray(profile["LevelData"].Take(18));
                profile["MiniLevelData"] = new JArray(profile["MiniLevelData"].Take(9));
            }
            File.WriteAllText(DataFile("save.sav"), file.ToString());

            EngineLoop.Reset();
            SaveSystem save = SaveSystem.Instance;
            save.Load();

            // Index 2 is within the kept 18, so its 3 secrets survive. Index 27 and mini level 24
            // lie past the cut and must come back as empty entries.
            Assert.Equal(3, save.GetLevelSecretsCollected(2));
            Assert.Equal(0, save.GetLevelSecretsCollected(27));
            Assert.False(save.GetMiniLevelData(24).TimeTrialUnlocked);
            Assert.Equal(0, save.GetWorld3PercentageComplete());
        }
    }
}
