using System;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Movement
{
    /// <summary>
    /// Base of the movement tests: a level as the start builds it ("n.m"), plus the level objects a
    /// test adds in the same builder (so they wake with the scene, as a scene file's objects do).
    /// The console is captured so a test can check that no message or callback threw.
    /// </summary>
    public abstract class MovementWorld : LevelTest
    {
        /// <summary>Loads the level with the extra objects, then lets the players settle.</summary>
        protected static void Load(string sceneName, Action extra = null)
        {
            LoadLevel(sceneName, extra, 20);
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
    }
}
