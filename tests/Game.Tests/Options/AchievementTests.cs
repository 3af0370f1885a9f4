/*
 * Tests achievement tracking. DrawBridge must unlock on the tenth bridge and be reported only once
 * even when more bridges follow. Completing all seeds in levels 10 to 16 must count as having all
 * of world two's seeds.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests.Options
{
    // Achievements
    public class AchievementTests : OptionsWorld
    {
        [Fact]
        public void TheTenthBridgeUnlocksDrawBridgeOnceUnderItsSteamName()
        {
            TestWorld.Fresh();
            using (ConsoleCapture console = new ConsoleCapture())
            {
                for (int i = 0; i < 9; i++)
                {
                    // Nine bridges leave the achievement locked.
                    PlayerAchievementTracker.Instance.TrackAddedObjectCount(PlayerAchievementTracker.CreatedObjectAchievementTrack.Bridge);
                }
                Assert.False(SaveSystem.Instance.GetAchievementCompleted(Achievement.DrawBridge));

                PlayerAchievementTracker.Instance.TrackAddedObjectCount(PlayerAchievementTracker.CreatedObjectAchievementTrack.Bridge);
                PlayerAchievementTracker.Instance.TrackAddedObjectCount(PlayerAchievementTracker.CreatedObjectAchievementTrack.Bridge);

                Assert.True(SaveSystem.Instance.GetAchievementCompleted(Achievement.DrawBridge));
                Assert.Equal(11, SaveSystem.Instance.GetAchievementStats().CreatedBridges);
                // Steam is not running: the game reaches it with the platform name and goes on offline.
                Assert.Single(Regex.Matches(console.Text, "Achievement Draw_bridge not marked, Steam is not running"));
            }
        }

        // Mend 2: TotalWorld2SeedsCollected sums levels 10-16, so all seeds make 21.
        [Fact]
        public void AllWorldTwoSeedsMeansThreeInEachOfTheSevenLevelsCounted()
        {
            TestWorld.Fresh();
            SaveSystem save = SaveSystem.Instance;
            // The save is loaded before any level data is updated.
            save.Load();
            // The bound of 17 is exclusive, so level 16 is the last one filled.
            for (int level = 10; level < 17; level++)
            {
                save.UpdateLevelData(level, 3, 100f, null);
            }

            Assert.True(save.AllWorldTwoSeedsCollected);
        }
    }
}
