/*
 * Checks the console lines for analytics progression events and the gameplay log file. The first
 * test builds its own 1.1 scene with a camera, an end cup and a GameManager with logging enabled.
 * It then checks the start event, confirms the log file is active, fires the cup's completion
 * event, and reads the start and completion lines back from the file. The other tests load the
 * full level and check the progression start of a mini level and the completion score.
 */
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Options
{
    // Analytics and logging
    public class AnalyticsTests : OptionsWorld
    {
        // Mend 12: GameManager starts the gameplay log (InitLogging) as the level starts.
        [Fact]
        public void ALevelWithLoggingOnReportsItsStartAndLogsStartAndCompletion()
        {
            TestWorld.Fresh();
            LevelScene.RegisterPrefabs();
            EndLevelSlingshotCup cup = null;
            EngineLoop.RegisterScene("1.1", () =>
            {
                new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera";
                cup = new GameObject("End Cup").AddComponent<EndLevelSlingshotCup>();
                cup.enabled = false;
                GameObject manager = new GameObject("GameManager");
                manager.SetActive(false);
                GameManager gameManager = manager.AddComponent<GameManager>();
                Serialized.Set(gameManager, "PauseMenu", Resources.Load<GameObject>(LevelScene.PauseMenuPrefab));
                Serialized.Set(gameManager, "enableLogging", true);
                manager.SetActive(true);
            });
            try
            {
                using (ConsoleCapture console = new ConsoleCapture())
                {
                    SceneManager.LoadScene("1.1");
                    EngineLoop.Step(2);
                    Assert.Contains("GameAnalytics: progression Start:World One:1.1", console.Text);
                }
                Assert.True(FileLogger.LoggingActive);
                // Broadcasting the cup's OnLevelComplete is what writes the completion line.
                cup.OnLevelComplete.Broadcast(null);
            }
            finally
            {
                // Closed even if an assertion fails, so the file is complete before it is read
                // below.
                FileLogger.CloseLogging();
            }

            // Single requires exactly one file in the Logs folder.
            string log = File.ReadAllText(Directory.GetFiles(DataFile("Logs")).Single());
            // Log fields are tab-separated.
            Assert.Contains("\tlevel started\t1.1", log);
            Assert.Contains("\tlevel complete\t1.1:", log);
        }

        // World one's mini levels are 0 to 8, so "1.9 Mini Level" reports world one.
        [Fact]
        public void AWorldOneMiniLevelReportsWorldOne()
        {
            TestWorld.Fresh();
            using (ConsoleCapture console = new ConsoleCapture())
            {
                LevelScene.Load("1.9 Mini Level");
                Assert.Contains("GameAnalytics: progression Start:World One Mini levels:1.9 Mini Level", console.Text);
            }
        }

        // The level-complete progression event carries the level and the score.
        [Fact]
        public void TheLevelCompleteEventCarriesTheLevelAndTheSeedsCollected()
        {
            TestWorld.Fresh();
            LevelScene.Load("1.1");
            using (ConsoleCapture console = new ConsoleCapture())
            {
                // Collecting one seed before the end sequence makes the expected score 1.
                CollectableSeedManager.Instance.AddCollectedSeed(Object.FindObjectOfType<CollectableSeed>());
                Object.FindObjectOfType<EndLevelSlingshotCup>().TriggerEndLevelSequence();

                Assert.Contains("GameAnalytics: progression Complete:World One:1.1 score 1", console.Text);
            }
        }
    }
}
