using System;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Players
{
    /// <summary>
    /// The level "1.1" as the start builds it, plus the objects a test's scene adds (built after
    /// the level's own, so their Awake and Start run after the players'). The console is captured
    /// so a test can check that no message, coroutine or callback threw.
    /// </summary>
    internal sealed class PlayerLevel : LevelTest
    {
        private PlayerLevel()
        {
        }

        /// <summary>Loads the level with the extra objects, then lets the players settle (30 frames).</summary>
        public static PlayerLevel Load(Action extras = null)
        {
            PlayerLevel level = new PlayerLevel();
            LoadLevel("1.1", extras, 32);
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
    }
}
