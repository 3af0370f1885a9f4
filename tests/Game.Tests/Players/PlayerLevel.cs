using System;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Players
{
    /// <summary>
    /// The level "1.1" as the start builds it, plus the objects a test's scene adds (built after
    /// the level's own, so their Awake and Start run after the players'). The console is captured
    /// so a test can check that no message, coroutine or callback threw.
    /// </summary>
    internal sealed class PlayerLevel : IDisposable
    {
        private readonly TextWriter console = Console.Out;
        private readonly StringWriter log = new StringWriter();

        private PlayerLevel()
        {
            Console.SetOut(log);
        }

        public static PlayerData One
        {
            get { return PlayerInfo.Instance.PlayerOneData; }
        }

        public static PlayerData Two
        {
            get { return PlayerInfo.Instance.PlayerTwoData; }
        }

        /// <summary>Loads the level with the extra objects, then lets the players settle (30 frames).</summary>
        public static PlayerLevel Load(Action extras = null)
        {
            PlayerLevel level = new PlayerLevel();
            EngineLoop.RegisterScene("1.1", () =>
            {
                LevelScene.Build("1.1");
                if (extras != null)
                {
                    extras();
                }
            });
            SceneManager.LoadScene("1.1");
            EngineLoop.Step(32);
            return level;
        }

        /// <summary>A child object at the given local position.</summary>
        public static GameObject Child(GameObject parent, string name, Vector2 localPosition = default(Vector2))
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = localPosition;
            return go;
        }

        /// <summary>Steps until the condition holds, at most the given number of frames.</summary>
        public static bool StepUntil(Func<bool> condition, int frames)
        {
            for (int i = 0; i < frames && !condition(); i++)
            {
                EngineLoop.Step();
            }
            return condition();
        }

        /// <summary>Holds the key for the given number of frames.</summary>
        public static void Hold(KeyCode key, int frames)
        {
            EngineLoop.SetKey(key, true);
            EngineLoop.Step(frames);
            EngineLoop.SetKey(key, false);
        }

        /// <summary>Holds the key until the condition holds (asserting it does within the given frames).</summary>
        public static void Walk(KeyCode key, Func<bool> until, int frames)
        {
            EngineLoop.SetKey(key, true);
            Assert.True(StepUntil(until, frames));
            EngineLoop.SetKey(key, false);
        }

        /// <summary>No message, coroutine or callback threw (the engine logs those as "Exception: ...").</summary>
        public void AssertNoExceptions()
        {
            string[] lines = log.ToString().Split('\n');
            int index = Array.FindIndex(lines, l => l.Contains("Exception"));
            Assert.True(index < 0, index < 0 ? null : lines[index] + " " + (index + 1 < lines.Length ? lines[index + 1] : string.Empty));
        }

        public void Dispose()
        {
            Console.SetOut(console);
        }
    }
}
