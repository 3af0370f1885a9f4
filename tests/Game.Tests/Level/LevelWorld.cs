using System;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Level
{
    /// <summary>
    /// Base of the level tests: loads a level the start builds ("1.1" by default), with extra
    /// objects of a test created by the same scene builder, so their Awake runs with the level's.
    /// Console output is captured to find exceptions the engine or an EventBroadcaster logged.
    /// Game statics a test may change are put back afterwards, so order does not matter.
    /// </summary>
    public abstract class LevelWorld : LevelTest
    {
        private const BindingFlags StaticField = BindingFlags.NonPublic | BindingFlags.Static;

        protected LevelWorld()
        {
            LevelSection.SectionStarted.ClearListeners();
        }

        public override void Dispose()
        {
            base.Dispose();
            typeof(PersistantSceneData).GetField("isTimeTrial", StaticField).SetValue(null, false);
            typeof(TimeTrialTimes).GetField("_instance", StaticField).SetValue(null, null);
            LevelSection.SectionStarted.ClearListeners();
            LevelSection.CurrentLevelSection = null;
        }

        /// <summary>Loads the level as the start does; extras adds a test's objects to the scene.</summary>
        protected static void Load(string scene = "1.1", Action extras = null)
        {
            LoadLevel(scene, extras, 2);
        }

        /// <summary>Picks time-trial mode as the overworld does before it loads a level.</summary>
        protected static void ChooseTimeTrial()
        {
            PersistantSceneData.InitInstance();
            EngineLoop.Step();
            PersistantSceneData.Instance.EnableTimeTrial(true);
        }

        /// <summary>Puts a player (body and jelly) at a point, as a portal does.</summary>
        protected static void Teleport(PlayerData player, float x, float y)
        {
            player.Transform.position = new Vector3(x, y, 0f);
            player.GraphicsData.JellySprite.JellySprite.SetPosition(player.Transform.position, true);
        }

        /// <summary>Holds key for at most frames frames, or until done says so.</summary>
        protected static void Hold(KeyCode key, int frames, Func<bool> done = null)
        {
            EngineLoop.SetKey(key, true);
            for (int i = 0; i < frames && (done == null || !done()); i++)
            {
                EngineLoop.Step();
            }
            EngineLoop.SetKey(key, false);
        }

        /// <summary>A new object at a world position (under parent when given).</summary>
        protected static GameObject Place(string name, float x, float y, GameObject parent = null)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent.transform, false);
            }
            go.transform.position = new Vector3(x, y, 0f);
            return go;
        }

        /// <summary>A box collider on go, solid or a trigger.</summary>
        protected static BoxCollider2D Box(GameObject go, float width, float height, bool trigger = false)
        {
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            box.isTrigger = trigger;
            return box;
        }

        /// <summary>
        /// A level section with one confetti seed and the bridge it creates: the seed flies to the
        /// bridge, which then appears and falls.
        /// </summary>
        protected static LevelSection ConfettiSection(float seedX, out Seed seed, out CreatableObject bridge, bool timed = false, int seeds = 1)
        {
            GameObject root = Place("Section at " + seedX, seedX, 2f);
            Box(root, 6f, 6f, true);
            root.AddComponent<AreaTriggerComponent>();
            seed = null;
            for (int i = 0; i < seeds; i++)
            {
                GameObject seedObject = Place("Confetti Seed " + i, seedX + i * 6f, 0.7f, root);
                seedObject.layer = LayerMask.NameToLayer("Neutral Platform");
                Box(seedObject, 0.5f, 0.5f, true);
                seedObject.AddComponent<SpriteRenderer>();
                Seed s = seedObject.AddComponent<Seed>();
                Serialized.Set(s, "index", i);
                Serialized.Set(s, "UICollectionLength", 0.5f);
                seed = seed ?? s;
            }
            GameObject bridgeObject = Place("Bridge", seedX + 4f, 4f, root);
            Box(bridgeObject, 2f, 0.5f);
            bridgeObject.AddComponent<Rigidbody2D>();
            bridgeObject.AddComponent<SkinnedMeshRenderer>();
            bridge = bridgeObject.AddComponent<CreatableObject>();
            LevelSection section = root.AddComponent<LevelSection>();
            Serialized.Set(section, "isTimed", timed);
            Serialized.Set(section, "resetTime", 1f);
            return section;
        }

        /// <summary>A zone over go's box; its group is empty, as a scene saves an unset string.</summary>
        protected static Zone NewZone(GameObject go)
        {
            Zone zone = go.AddComponent<Zone>();
            Serialized.Set(zone, "zoneGroup", string.Empty);
            return zone;
        }

        /// <summary>Positions equal to within a hundredth.</summary>
        protected static void AssertNear(Vector2 expected, Vector2 actual)
        {
            Assert.True(Vector2.Distance(expected, actual) < 0.01f, "expected " + expected + ", was " + actual);
        }
    }
}
