using System;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Movement
{
    /// <summary>
    /// Base of the movement tests: a level as the start builds it ("n.m"), plus the level objects a
    /// test adds in the same builder (so they wake with the scene, as a scene file's objects do).
    /// The console is captured so a test can check that no message or callback threw.
    /// </summary>
    public abstract class MovementWorld : IDisposable
    {
        private readonly TextWriter console = Console.Out;
        private readonly StringWriter log = new StringWriter();

        protected MovementWorld()
        {
            Console.SetOut(log);
        }

        public void Dispose()
        {
            Console.SetOut(console);
        }

        protected static PlayerData One
        {
            get { return PlayerInfo.Instance.PlayerOneData; }
        }

        protected static PlayerData Two
        {
            get { return PlayerInfo.Instance.PlayerTwoData; }
        }

        /// <summary>Loads the level with the extra objects, then lets the players settle.</summary>
        protected static void Load(string sceneName, Action extra = null)
        {
            EngineLoop.RegisterScene(sceneName, () =>
            {
                LevelScene.Build(sceneName);
                if (extra != null)
                {
                    extra();
                }
            });
            SceneManager.LoadScene(sceneName);
            EngineLoop.Step(20);
        }

        /// <summary>The trampoline ability, unlocked for both players as the level's event does.</summary>
        protected static void UnlockTrampoline()
        {
            AddPlayerAbilityEventResponder unlock = ScriptableObject.CreateInstance<AddPlayerAbilityEventResponder>();
            Serialized.Set(unlock, "abilityName", Ability.Name.Trampoline);
            unlock.HandleEvent(null, null);
        }

        /// <summary>A solid box on layer "Environment".</summary>
        protected static GameObject Block(string name, Vector2 center, Vector2 size)
        {
            return LevelScene.CreateGround(name, center, size);
        }

        /// <summary>A zone (trigger box) of the given group.</summary>
        protected static Zone NewZone(string name, string group, Vector2 center, Vector2 size, string layer = "Default")
        {
            GameObject go = new GameObject(name);
            go.layer = LayerMask.NameToLayer(layer);
            go.transform.position = center;
            go.AddComponent<BoxCollider2D>().size = size;
            Zone zone = go.AddComponent<Zone>();
            Serialized.Set(zone, "zoneGroup", group);
            return zone;
        }

        /// <summary>A water zone: a trigger box on layer "Water" with Zone (group "water") and WaterZone.</summary>
        protected static WaterZone Water(Vector2 center, Vector2 size)
        {
            return NewZone("Water", "water", center, size, "Water").gameObject.AddComponent<WaterZone>();
        }

        /// <summary>A sticky wall (kinematic body, box collider) 1 wide and 4 tall.</summary>
        protected static StickySurface StickyWall(Vector2 center)
        {
            GameObject wall = Block("Sticky Wall", center, new Vector2(1f, 4f));
            wall.AddComponent<Rigidbody2D>().isKinematic = true;
            return wall.AddComponent<StickySurface>();
        }

        /// <summary>Moves a player (as when it arrives there), at rest.</summary>
        protected static void Place(PlayerData player, Vector2 position)
        {
            player.Transform.position = position;
            player.PhysicsData.RigidBody.velocity = Vector2.zero;
        }

        /// <summary>Steps one frame at a time until the condition holds (at most the given frames).</summary>
        protected static bool StepUntil(Func<bool> condition, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                if (condition())
                {
                    return true;
                }
                EngineLoop.Step();
            }
            return condition();
        }

        protected void AssertNoExceptions()
        {
            string[] lines = log.ToString().Split('\n');
            int index = Array.FindIndex(lines, l => l.Contains("Exception"));
            Assert.True(index < 0, index < 0 ? null : lines[index] + " " + (index + 1 < lines.Length ? lines[index + 1] : string.Empty));
        }
    }
}
