/*
 * Checks the end of a level and time trials: the slingshot cup's end sequence, what it writes to
 * save.sav in the test world's folder, the prompt leading to the cutscene, and how medals follow
 * the timer. ReadSave parses the save as JSON, retrying while it cannot yet be read.
 * ShortMedalTimes replaces the time-trial table with short medal times for every level slot. Tests
 * that use a time trial call ShortMedalTimes and ChooseTimeTrial before Load.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Level
{
    // Level end and save, Time trials and medals
    public class LevelEndTests : LevelWorld
    {
        private static EndLevelSlingshotCup Cup
        {
            // Looked up on each access, so after a second Load the cup of the newly loaded level
            // is found.
            get { return Object.FindObjectOfType<EndLevelSlingshotCup>(); }
        }

        private static void CollectSeedAt(float x)
        {
            // Teleports player one onto the seed's x at height 0.7 and steps three frames for the
            // pickup to register.
            Teleport(One, x, 0.7f);
            EngineLoop.Step(3);
        }

        private static JObject ReadSave(string folder)
        {
            string path = Path.Combine(folder, "save.sav");
            // A read that fails with an I/O or JSON parse error is retried every 10 ms, up to 200
            // times. The last read outside the loop lets the error reach the test if the file
            // still cannot be read.
            for (int i = 0; i < 200; i++)
            {
                try
                {
                    return JObject.Parse(File.ReadAllText(path));
                }
                catch (IOException)
                {
                }
                catch (Newtonsoft.Json.JsonException)
                {
                }
                Thread.Sleep(10);
            }
            return JObject.Parse(File.ReadAllText(path));
        }

        /// <summary>Medal times of a few seconds for every level, as the time-trial asset holds them.</summary>
        private static void ShortMedalTimes(float gold, float silver, float bronze)
        {
            TimeTrialTimes times = ScriptableObject.CreateInstance<TimeTrialTimes>();
            List<TimeTrialTimes.TimeTrialTime> levels = new List<TimeTrialTimes.TimeTrialTime>();
            // 28 entries, one per level slot, so every level index has the same medal times.
            for (int i = 0; i < 28; i++)
            {
                levels.Add(new TimeTrialTimes.TimeTrialTime { Gold = gold, Silver = silver, Bronze = bronze });
            }
            Serialized.Set(times, "LevelTimes", levels);
            // Overwrites the private static _instance field so time-trial lookups through that
            // field see these times instead of the asset's.
            typeof(TimeTrialTimes).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, times);
        }

        [Fact]
        public void EndingWorldOnesLastLevelSavesItAndAnyKeyButMovementLeadsToTheCutscene()
        {
            string folder = TestWorld.Fresh();
            EngineLoop.RegisterScene("PuttopolisCutscenes", () => new GameObject("Cutscene"));
            Load("1.10");
            // Only one seed is collected, so SecretsCollected for this level is expected to be 1.
            CollectSeedAt(LevelScene.SeedPositions[1]);

            Cup.TriggerEndLevelSequence();
            EngineLoop.Step();
            Assert.True(Cup.LevelComplete);
            Assert.True(One.PhysicsData.RigidBody.isKinematic);
            Assert.True(Two.MovementData.PlayerInputDisabled);
            Assert.True(PersistantSceneData.Instance.LastLevelFullyComplete);
            // No time trial was chosen, so no medal is recorded.
            Assert.Null(PersistantSceneData.Instance.LastAchievedMedal);
            JObject profile = (JObject)ReadSave(folder)["SaveProfiles"][0];
            // Level "1.10" is stored at index 9 of LevelData, as the index is zero-based, while
            // CurrentLevel is expected to read 10.
            Assert.Equal(10, (int)profile["CurrentLevel"]);
            Assert.Equal(1, (int)profile["LevelData"][9]["SecretsCollected"]);

            // The prompt waits 2.5 s; then a held direction does not skip it, but Return does.
            EngineLoop.Step(155);
            // A held direction during the prompt must leave the scene unchanged; only Return moves
            // to the cutscene scene registered above.
            EngineLoop.Press(KeyCode.RightArrow);
            EngineLoop.Step(60);
            Assert.Equal("1.10", SceneManager.GetActiveScene().name);
            EngineLoop.Press(KeyCode.Return);
            EngineLoop.Step(60);
            Assert.Equal("PuttopolisCutscenes", SceneManager.GetActiveScene().name);
            AssertNoExceptions();
        }

        [Fact]
        public void ReplayingALevelKeepsItsBestSeedsAndTime()
        {
            string folder = TestWorld.Fresh();
            Load();
            // The first run collects two seeds and ends after waiting 60 steps, which sets the
            // completion time kept for the level.
            CollectSeedAt(LevelScene.SeedPositions[0]);
            CollectSeedAt(LevelScene.SeedPositions[1]);
            EngineLoop.Step(60);
            Cup.TriggerEndLevelSequence();
            EngineLoop.Step();
            float firstTime = (float)ReadSave(folder)["SaveProfiles"][0]["LevelData"][0]["CompletionTime"];

            Load();
            // The replay collects no seeds and waits 120 steps, so it is slower; the save should
            // keep 2 secrets and the first time, and CurrentLevel stays 1.
            EngineLoop.Step(120);
            Cup.TriggerEndLevelSequence();
            EngineLoop.Step();
            EngineLoop.Step(30);
            JObject level = (JObject)ReadSave(folder)["SaveProfiles"][0]["LevelData"][0];
            Assert.Equal(2, (int)level["SecretsCollected"]);
            Assert.Equal(firstTime, (float)level["CompletionTime"]);
            Assert.Equal(1, (int)ReadSave(folder)["SaveProfiles"][0]["CurrentLevel"]);
            AssertNoExceptions();
        }

        [Fact]
        public void ATimeTrialCountsDownRunsTheClockAndAwardsTheMedalItsTimeEarns()
        {
            string folder = TestWorld.Fresh();
            ShortMedalTimes(2f, 3f, 4f);
            ChooseTimeTrial();
            CollectableTimeTrialSeed timeTrialSeed = null;
            Load(extras: () =>
            {
                GameObject go = Place("Time Trial Seed", 3f, 0.7f);
                go.AddComponent<CircleCollider2D>().isTrigger = true;
                go.AddComponent<AreaTriggerComponent>();
                timeTrialSeed = go.AddComponent<CollectableTimeTrialSeed>();
            });
            Timer timer = Object.FindObjectOfType<Timer>();
            // Unity's overloaded == reports a destroyed component as null, so in a time trial the
            // placed time-trial seed and all ordinary seeds are expected to be gone after loading.
            Assert.True(timeTrialSeed == null);
            Assert.Empty(Object.FindObjectsOfType<CollectableSeed>());
            // With gold set to 2 seconds, the gold time label reads "0:02".
            Assert.Equal("0:02", GameObject.Find("Gold Time").GetComponent<Text>().text);

            // The countdown holds the players for three seconds.
            Hold(KeyCode.RightArrow, 60);
            Assert.True(One.PhysicsData.PositionLocked);
            Assert.Equal(0f, timer.CurrentTime);
            // 60 held steps plus 130 more cover the three-second countdown, after which the
            // players are free and the clock runs.
            EngineLoop.Step(130);
            Assert.False(One.PhysicsData.PositionLocked);
            Assert.False(One.MovementData.PlayerInputDisabled);

            Hold(KeyCode.RightArrow, 150);
            // With gold at 2, silver at 3 and bronze at 4, a time between 2.1 and 2.9 beats the
            // silver limit but not gold, so silver is expected.
            Assert.InRange(timer.CurrentTime, 2.1f, 2.9f);
            Assert.Equal(TimeTrialTimes.TimeTrialMedal.Silver, timer.AchievedMedal);
            Cup.TriggerEndLevelSequence();
            EngineLoop.Step();
            Assert.Equal(TimeTrialTimes.TimeTrialMedal.Silver, PersistantSceneData.Instance.LastAchievedMedal);
            Assert.Equal("Silver", GameObject.Find("Medal").GetComponent<Image>().sprite.name);
            // The saved time-trial time must equal the timer's value when the level ended.
            Assert.Equal(timer.CurrentTime, (float)ReadSave(folder)["SaveProfiles"][0]["LevelData"][0]["TimeTrialCompleteTime"]);
            // The clock stops with the level.
            float final = timer.CurrentTime;
            EngineLoop.Step(30);
            Assert.Equal(final, timer.CurrentTime);
            AssertNoExceptions();
        }

        [Fact]
        public void TheClockStandsStillWhilePausedAndLosesOneMedalAFrame()
        {
            TestWorld.Fresh();
            // Gold and silver share a 0.5 second limit, with bronze at 5, so passing 0.5 should
            // drop two medals.
            ShortMedalTimes(0.5f, 0.5f, 5f);
            ChooseTimeTrial();
            Load();
            Timer timer = Object.FindObjectOfType<Timer>();
            // 200 steps run past the countdown so the clock has started before pausing.
            EngineLoop.Step(200);
            float running = timer.CurrentTime;
            Assert.True(running > 0f);
            // Escape pauses; after two steps the time is taken, and 30 further steps must not
            // change it. A second Escape resumes.
            EngineLoop.Press(KeyCode.Escape);
            EngineLoop.Step(2);
            float paused = timer.CurrentTime;
            EngineLoop.Step(30);
            Assert.Equal(paused, timer.CurrentTime);
            EngineLoop.Press(KeyCode.Escape);
            EngineLoop.Step(2);

            // Gold and silver run out together: gold goes one frame, silver the next.
            StepUntil(() => timer.AchievedMedal != TimeTrialTimes.TimeTrialMedal.Gold, 60);
            Assert.Equal(TimeTrialTimes.TimeTrialMedal.Silver, timer.AchievedMedal);
            EngineLoop.Step();
            Assert.Equal(TimeTrialTimes.TimeTrialMedal.Bronze, timer.AchievedMedal);
            // The lookup for level 0 at the current time is expected to agree with the timer's own
            // medal.
            Assert.Equal(TimeTrialTimes.TimeTrialMedal.Bronze, TimeTrialTimes.Instance.GetMedal(0, timer.CurrentTime));
            AssertNoExceptions();
        }
    }
}
