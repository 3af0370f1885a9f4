/*
 * Plays the "1.1" level built by LevelScene through the engine loop with keyboard keys. xUnit
 * creates a new instance for every test, so the constructor gives each test a reset engine,
 * registered prefabs, its own temporary persistent-data folder, a Resources root, console output
 * captured into log, and a loaded level. Tests step frames, hold or press keys, and check
 * positions, states and events through PlayerInfo. Each test ends with AssertNoExceptions scanning
 * the captured log. Dispose only restores the console writer.
 */
using System;
using System.IO;
using System.Threading;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Level
{
    /// <summary>
    /// The level the start builds for "1.1", played with the keys CustomQuality binds by default:
    /// player one arrows (up jumps) and Space merges, player two W/A/S/D and F.
    /// </summary>
    public class LevelSceneTest : IDisposable
    {
        /// <summary>
        /// The writer that was in place before the redirect, put back by Dispose.
        /// </summary>
        private readonly TextWriter console = Console.Out;
        private readonly StringWriter log = new StringWriter();
        /// <summary>
        /// A folder unique to this test, which also lets the slingshot test locate save.sav.
        /// </summary>
        private readonly string dataFolder;

        public LevelSceneTest()
        {
            EngineLoop.Reset();
            Prefabs.RegisterAll();
            // The GUID in "N" format is 32 hex digits with no hyphens, so every test gets a new
            // folder name.
            dataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataFolder);
            EngineLoop.PersistentDataPath = dataFolder;
            EngineLoop.ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
            // The redirect happens before the level loads, so exceptions logged during loading are
            // also caught.
            Console.SetOut(log);
            LevelScene.Load("1.1");
        }

        public void Dispose()
        {
            Console.SetOut(console);
        }

        /// <summary>
        /// Read through PlayerInfo.Instance on each access, so it always follows the currently
        /// loaded level's players.
        /// </summary>
        private static PlayerData One
        {
            get { return PlayerInfo.Instance.PlayerOneData; }
        }

        private static PlayerData Two
        {
            get { return PlayerInfo.Instance.PlayerTwoData; }
        }

        /// <summary>No message, coroutine or callback threw (the engine logs those as "Exception: ...").</summary>
        private void AssertNoExceptions()
        {
            string[] lines = log.ToString().Split('\n');
            // Only the first line containing "Exception" is reported. The message adds the line
            // after it, or an empty string when that line is the last. The message is null when
            // the check passes.
            int index = Array.FindIndex(lines, l => l.Contains("Exception"));
            Assert.True(index < 0, index < 0 ? null : lines[index] + " " + (index + 1 < lines.Length ? lines[index + 1] : string.Empty));
        }

        [Fact]
        public void PlayersStandOnTheGroundAndWalkWithTheirKeys()
        {
            EngineLoop.Step(30);
            Assert.Equal("1.1", SceneManager.GetActiveScene().name);
            // After 30 settling frames both players rest half a unit above GroundTop, compared to
            // one decimal place.
            Assert.Equal(LevelScene.GroundTop + 0.5f, One.Transform.position.y, 1);
            Assert.Equal(LevelScene.GroundTop + 0.5f, Two.Transform.position.y, 1);
            Assert.True(One.State.OnGround);
            Assert.True(Two.State.OnGround);

            float oneStart = One.Transform.position.x;
            EngineLoop.SetKey(KeyCode.RightArrow, true);
            EngineLoop.Step(30);
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            // Holding a key for 30 frames must move a player more than 1 unit: right for player
            // one on RightArrow, left for player two on A.
            Assert.True(One.Transform.position.x > oneStart + 1f);

            float twoStart = Two.Transform.position.x;
            EngineLoop.SetKey(KeyCode.A, true);
            EngineLoop.Step(30);
            EngineLoop.SetKey(KeyCode.A, false);
            Assert.True(Two.Transform.position.x < twoStart - 1f);
            AssertNoExceptions();
        }

        [Fact]
        public void UpJumpsAndThePlayerLandsAgain()
        {
            EngineLoop.Step(30);
            bool jumped = false;
            One.MovementData.MovementEvents.PlayerJumped.AddListener(() => jumped = true);
            float ground = One.Transform.position.y;

            EngineLoop.Press(KeyCode.UpArrow);
            // The highest y over 40 frames is tracked, because a single sample could miss the peak
            // of the jump.
            float top = ground;
            for (int i = 0; i < 40; i++)
            {
                EngineLoop.Step();
                top = Mathf.Max(top, One.Transform.position.y);
            }
            Assert.True(jumped);
            Assert.True(top > ground + 1.5f);

            EngineLoop.Step(60);
            // Sixty more frames bring player one back to the starting height and on the ground.
            Assert.Equal(ground, One.Transform.position.y, 1);
            Assert.True(One.State.OnGround);

            EngineLoop.Press(KeyCode.W);
            EngineLoop.Step(20);
            // Player one's ground height is used as the baseline for player two. This relies on
            // both players standing at the same height, as the first test checks.
            Assert.True(Two.Transform.position.y > ground + 1f);
            AssertNoExceptions();
        }

        [Fact]
        public void MergeKeysMergeAndSplitThePlayers()
        {
            EngineLoop.Step(30);
            int merged = 0;
            int split = 0;
            PlayerInfo.Instance.MergeData.PlayersMerged.AddListener(() => merged++);
            PlayerInfo.Instance.MergeData.PlayersSplit.AddListener(() => split++);

            // Space is player one's merge key. After it the players are merged and PlayersMerged
            // has fired once.
            EngineLoop.Press(KeyCode.Space);
            EngineLoop.Step(30);
            Assert.True(PlayerInfo.Instance.PlayersMerged);
            Assert.Equal(1, merged);

            EngineLoop.Step(30);
            EngineLoop.Press(KeyCode.F);
            EngineLoop.Step(5);
            // Pressing F while merged splits the players within 5 frames. Pressing F again after
            // 30 frames merges them a second time, so the counts end at merged 2 and split 1.
            Assert.False(PlayerInfo.Instance.PlayersMerged);
            Assert.Equal(1, split);

            EngineLoop.Step(30);
            EngineLoop.Press(KeyCode.F);
            EngineLoop.Step(30);
            Assert.True(PlayerInfo.Instance.PlayersMerged);
            Assert.Equal(2, merged);
            AssertNoExceptions();
        }

        [Fact]
        public void EscapePausesAndTheMenuLeadsBackToTheOverworld()
        {
            EngineLoop.Step(30);
            EngineLoop.Press(KeyCode.Escape);
            EngineLoop.Step(20);
            Assert.True(PauseControl.Instance.IsPaused);
            Assert.True(One.MovementData.PlayerInputDisabled);
            // Pausing disables player input and selects Resume. DownArrow then moves to the
            // Overworld button, and Return loads that scene within 90 frames.
            Assert.Equal("Resume", EventSystem.current.currentSelectedGameObject.name);

            EngineLoop.Press(KeyCode.DownArrow);
            EngineLoop.Step(3);
            Assert.Equal("Overworld", EventSystem.current.currentSelectedGameObject.name);
            EngineLoop.Press(KeyCode.Return);
            EngineLoop.Step(90);
            Assert.Equal("Overworld", SceneManager.GetActiveScene().name);
            AssertNoExceptions();
        }

        [Fact]
        public void SlingshottingFromTheEndCupCompletesTheLevelAndSaves()
        {
            EngineLoop.Step(30);
            // Both walk right until player one is held by the cup's podium.
            EngineLoop.SetKey(KeyCode.RightArrow, true);
            EngineLoop.SetKey(KeyCode.D, true);
            // Both players walk right for at most 600 frames, stopping as soon as the cup's
            // slingshot holds someone. It must be player one, and the walk must have picked up 3
            // seeds.
            for (int i = 0; i < 600 && PlayerInfo.Instance.SlingshotController.AimingPlayer == null; i++)
            {
                EngineLoop.Step();
            }
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            EngineLoop.SetKey(KeyCode.D, false);
            Assert.Same(One, PlayerInfo.Instance.SlingshotController.AimingPlayer);
            Assert.Equal(3, CollectableSeedManager.Instance.CollectedSeeds);

            // Merged at the cup, player two pulls back until charged, then lets go.
            EngineLoop.Step(30);
            EngineLoop.Press(KeyCode.Space);
            EngineLoop.Step(30);
            // Space merges the players at the cup, which leaves the slingshot Primed. Player two
            // then holds A for at most 300 frames until the shot is fully charged.
            Assert.Equal(SlingshotController.SlingshotState.Primed, PlayerInfo.Instance.SlingshotController.CurrentState);
            EngineLoop.SetKey(KeyCode.A, true);
            for (int i = 0; i < 300 && !PlayerInfo.Instance.SlingshotController.FullyCharged; i++)
            {
                EngineLoop.Step();
            }
            EngineLoop.SetKey(KeyCode.A, false);
            Assert.True(PlayerInfo.Instance.SlingshotController.FullyCharged);

            EndLevelSlingshotCup cup = UnityEngine.Object.FindObjectOfType<EndLevelSlingshotCup>();
            // The launch is given at most 300 frames to complete the level.
            for (int i = 0; i < 300 && !cup.LevelComplete; i++)
            {
                EngineLoop.Step();
            }
            Assert.True(cup.LevelComplete);
            // SaveSystem writes the file on a background thread.
            string saveFile = Path.Combine(dataFolder, "save.sav");
            // The save file is polled 100 times at 20 ms intervals, which waits up to about 2 s.
            for (int i = 0; i < 100 && !File.Exists(saveFile); i++)
            {
                Thread.Sleep(20);
            }
            Assert.True(File.Exists(saveFile));
            int level = SaveSystem.Instance.GetLevelIndex("1.1");
            // The save records the level as complete, along with its 3 collected seeds.
            Assert.True(SaveSystem.Instance.LevelComplete(level));
            Assert.Equal(3, SaveSystem.Instance.GetLevelSecretsCollected(level));

            // Once the end screen lets go, any key leads on to the overworld.
            EngineLoop.Step(180);
            EngineLoop.Press(KeyCode.Return);
            EngineLoop.Step(90);
            Assert.Equal("Overworld", SceneManager.GetActiveScene().name);
            AssertNoExceptions();
        }
    }
}
