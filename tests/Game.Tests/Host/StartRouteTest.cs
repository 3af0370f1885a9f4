using System;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Start
{
    /// <summary>
    /// The start's route, through the host's own scene builders and typed keys: title, any key,
    /// Play, an empty slot, the intro (skipped by a key), level 1.1 (walk, jump, merge), pause and
    /// back out to the overworld.
    /// </summary>
    public class StartRouteTest : IDisposable
    {
        private readonly TextWriter console = Console.Out;
        private readonly StringWriter log = new StringWriter();

        public StartRouteTest()
        {
            EngineLoop.Reset();
            string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            EngineLoop.PersistentDataPath = data;
            Console.SetOut(log);
        }

        public void Dispose()
        {
            Console.SetOut(console);
        }

        private static void Press(KeyCode key, int frames)
        {
            EngineLoop.Press(key);
            EngineLoop.Step(frames);
        }

        private static string Selected()
        {
            GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            return selected != null ? selected.name : null;
        }

        [Fact]
        public void TitleToLevelOneAndBackToTheOverworld()
        {
            HostScenes.RegisterAll();
            SceneManager.LoadScene("Main Menu");
            EngineLoop.Step(2);
            Assert.Equal("Main Menu", SceneManager.GetActiveScene().name);

            // Any key: the menu animation ends, the buttons fade in and Play is selected.
            Press(KeyCode.Return, 90);
            Assert.Equal("Play", Selected());

            // Play opens the save slots; all three are empty.
            Press(KeyCode.Return, 5);
            Assert.Equal("Slot 1", Selected());
            Assert.Equal("Empty", GameObject.Find("Slot 1").GetComponentInChildren<UnityEngine.UI.Text>().text);

            // An empty slot starts the intro; after 2 s any key skips it to 1.1.
            Press(KeyCode.Return, 150);
            Assert.False(GameObject.Find("Menu Canvas") != null);
            Press(KeyCode.Space, 120);
            Assert.Equal("1.1", SceneManager.GetActiveScene().name);
            EngineLoop.Step(30);

            PlayerData one = PlayerInfo.Instance.PlayerOneData;
            PlayerData two = PlayerInfo.Instance.PlayerTwoData;
            float oneX = one.Transform.position.x;
            float twoX = two.Transform.position.x;
            EngineLoop.SetKey(KeyCode.RightArrow, true);
            EngineLoop.SetKey(KeyCode.D, true);
            EngineLoop.Step(20);
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            EngineLoop.SetKey(KeyCode.D, false);
            EngineLoop.Step(30);
            Assert.True(one.Transform.position.x > oneX + 1f);
            Assert.True(two.Transform.position.x > twoX + 1f);

            float ground = one.Transform.position.y;
            EngineLoop.Press(KeyCode.UpArrow);
            float top = ground;
            for (int i = 0; i < 30; i++)
            {
                EngineLoop.Step();
                top = Mathf.Max(top, one.Transform.position.y);
            }
            Assert.True(top > ground + 1f);
            EngineLoop.Step(60);

            Press(KeyCode.Space, 30);
            Assert.True(PlayerInfo.Instance.PlayersMerged);

            // Escape pauses; the pause menu's second button goes back to the overworld.
            Press(KeyCode.Escape, 10);
            Assert.True(PauseControl.Instance.IsPaused);
            Press(KeyCode.DownArrow, 2);
            Press(KeyCode.Return, 90);
            Assert.Equal("Overworld", SceneManager.GetActiveScene().name);
            OverworldWorldManager worlds = UnityEngine.Object.FindObjectOfType<OverworldWorldManager>();
            Assert.True(worlds.WorldSelected);
            Assert.Equal("1.1", worlds.SelectedLevel.transform.parent.name);

            // No message, coroutine or callback threw (the engine logs those as "Exception: ...").
            string output = log.ToString();
            int at = output.IndexOf("Exception", StringComparison.Ordinal);
            Assert.True(at < 0, at < 0 ? null : output.Substring(at, Math.Min(600, output.Length - at)));
        }
    }
}
