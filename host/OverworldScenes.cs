/*
 * Builds the overworld map scene and the mini-level map scene in code, plus the prefabs that the
 * overworld loads from Resources through the path constants. Overworld puts the managers on one
 * object. For each of three islands it builds an island selector, level markers, putties and
 * stats, and hands them to the managers by field name. It then configures the camera controller
 * and the manager's popup prefabs and hub reference. Island centres and level counts come from two
 * parallel arrays indexed by world number, which MiniLevelOverworld also reads.
 */
using System.Collections.Generic;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Builders of the overworld map (three islands, each with its levels, putties and stats) and
    /// of the mini-level map, as the scene files hold them.
    /// </summary>
    public static class OverworldScenes
    {
        /// <summary>Spacing of the level markers along an island.</summary>
        public const float LevelSpacing = 10f;

        /// <summary>
        /// Indexed by world 0..2. Must stay the same length as LevelCounts and as the three
        /// field-name arrays in Overworld.
        /// </summary>
        private static readonly Vector2[] IslandCentres = { new Vector2(0f, 0f), new Vector2(150f, 0f), new Vector2(75f, 100f) };
        /// <summary>
        /// Numbered markers per island, not counting its Puttopolis. MiniLevelOverworld builds one
        /// fewer per world: 9, 7 and 9.
        /// </summary>
        private static readonly int[] LevelCounts = { 10, 8, 10 };

        public static void Overworld()
        {
            Object<InputHandlerComponent>("Input Handler");
            Camera camera = MainCamera(75f, 50f, 50f);

            GameObject managerObject = Object("Overworld Manager");
            UIInputManager uiInput = managerObject.AddComponent<UIInputManager>();
            // UI sounds are set on the input manager before the overworld managers are added to
            // the same object.
            MenuScenes.SetUiSounds(uiInput);
            OverworldManager manager = managerObject.AddComponent<OverworldManager>();
            OverworldWorldManager worldManager = managerObject.AddComponent<OverworldWorldManager>();
            OverworldLevelManager levelManager = managerObject.AddComponent<OverworldLevelManager>();
            managerObject.AddComponent<OverworldInputManager>();

            GameObject stats = Object("World Stats");
            GameObject firstHub = null;
            // Parallel arrays of field names, indexed by w, so each island's selector, levels and
            // putties go into that world's own fields.
            string[] worldFields = { "world1", "world2", "world3" };
            string[] levelFields = { "world1Levels", "world2Levels", "world3Levels" };
            string[] puttyFields = { "world1Putties", "world2Putties", "world3Putties" };
            for (int w = 0; w < 3; w++)
            {
                // BuildWorldLevels and BuildWorldStats turn this back into the array index with
                // (int)world.
                World world = (World)w;
                Vector2 centre = IslandCentres[w];
                // The island sits 20 above its centre, the putties at the centre, and the stats 20
                // below it.
                GameObject island = Object("World " + (w + 1) + " Island", null, centre.x, centre.y + 20f);
                island.AddComponent<Animator>();
                OverworldIslandSelector selector = island.AddComponent<OverworldIslandSelector>();
                GameObject art = Object("Island", island.transform);
                GameObject prompt = Object("Button Prompt", art.transform);
                Object<SpriteRenderer>("Button", prompt.transform);
                TextMesh("Prompt Text", prompt.transform, "Enter");
                Serialized.Set(worldManager, worldFields[w], selector);

                Transform[] levels = BuildWorldLevels(world, centre);
                Serialized.Set(levelManager, levelFields[w], levels);
                // True only on the first pass, so firstHub is world 1's last marker, its
                // Puttopolis, at x = 0 + (10 - 5) * 10 = 50. It becomes puttopolisLevel.
                if (firstHub == null)
                {
                    firstHub = levels[levels.Length - 1].gameObject;
                }

                GameObject putties = Object("World " + (w + 1) + " Putties", null, centre.x, centre.y);
                putties.AddComponent<Animator>();
                Object<SpriteRenderer>("Putties", putties.transform);
                Serialized.Set(worldManager, puttyFields[w], putties.AddComponent<OverworldPuttyController>());

                BuildWorldStats(world, stats.transform, centre);
            }
            // Resources.Load returns null when nothing is at the path, and that null is what the
            // field receives.
            Serialized.Set(levelManager, "levelSelectorPrefab", Resources.Load<GameObject>(LevelSelectorPrefab));

            GameObject miniLevels = Object("Mini Level Button", null, 75f, -30f);
            TextMesh("Text", miniLevels.transform, "Mini levels (Shift)");
            OverworldMiniLevelButton miniLevelButton = miniLevels.AddComponent<OverworldMiniLevelButton>();

            OverworldCameraController cameraController = camera.gameObject.AddComponent<OverworldCameraController>();
            Serialized.Set(cameraController, "worldManager", worldManager);
            // Trigger boxes handed to the camera controller. The world view, centred at (75, 50)
            // and 300 × 200, spans x -75..225 and y -50..150, which holds all three island
            // centres.
            Serialized.Set(cameraController, "worldView", View("World View", new Vector2(75f, 50f), new Vector2(300f, 200f)));
            Serialized.Set(cameraController, "world1View", View("World 1 View", IslandCentres[0], new Vector2(130f, 60f)));
            Serialized.Set(cameraController, "world2View", View("World 2 View", IslandCentres[1], new Vector2(110f, 60f)));
            Serialized.Set(cameraController, "world3View", View("World 3 View", IslandCentres[2], new Vector2(130f, 60f)));
            Serialized.Set(cameraController, "worldZoomSize", 15f);
            Serialized.Set(cameraController, "worldStats", stats);
            // Both lists are set empty here.
            Serialized.Set(cameraController, "fadeText", new List<TextMesh>());
            Serialized.Set(cameraController, "fadeSprites", new List<SpriteRenderer>());

            Serialized.Set(manager, "timeTrialUnlockedPopup", Resources.Load<GameObject>(TimeTrialUnlockedPrefab));
            Serialized.Set(manager, "miniLevelUnlockedPopup", Resources.Load<GameObject>(MiniLevelUnlockedPrefab));
            Serialized.Set(manager, "collectablesUnlockedPrefab", Resources.Load<GameObject>(CollectablesUnlockedPrefab));
            Serialized.Set(manager, "puttopolisLevel", firstHub);
            Serialized.Set(manager, "cameraController", cameraController);
            Serialized.Set(manager, "miniLevelButton", miniLevelButton);
        }

        /// <summary>
        /// The marker positions of one island: "n.1" ... "n.last", then "Puttopolis". Each has its
        /// neighbours (left = previous, right = next), the path to the next marker and a
        /// "Level Number" label with its flag.
        /// </summary>
        private static Transform[] BuildWorldLevels(World world, Vector2 centre)
        {
            // World 2 (index 1) gets 8 numbered markers plus its Puttopolis.
            int count = LevelCounts[(int)world];
            GameObject parent = Object("World " + ((int)world + 1) + " Levels");
            // One extra slot, so the last entry is always Puttopolis.
            Transform[] levels = new Transform[count + 1];
            for (int i = 0; i <= count; i++)
            {
                string name = i < count ? ((int)world + 1) + "." + (i + 1) : "Puttopolis";
                // Markers are spaced 10 apart, starting half the count to the left of centre.
                // World 2 (centre x 150, count 8) runs from x 110 for "2.1" to x 190 for
                // Puttopolis.
                float x = centre.x + (i - count / 2f) * LevelSpacing;
                GameObject level = Object(name, parent.transform, x, centre.y);
                TextMesh label = TextMesh("Level Number", level.transform, name, 0f, 3f);
                Object<SpriteRenderer>("Flag", label.transform);
                levels[i] = level.transform;
            }
            // A second pass is needed because the neighbour links and paths refer to levels[i +
            // 1], which must already exist.
            for (int i = 0; i <= count; i++)
            {
                OverworldLevelSelectorDirections directions = levels[i].gameObject.AddComponent<OverworldLevelSelectorDirections>();
                // The first marker has no left neighbour and Puttopolis has no right one.
                directions.LeftSelection = i > 0 ? levels[i - 1].gameObject : null;
                directions.RightSelection = i < count ? levels[i + 1].gameObject : null;
                if (i < count)
                {
                    // An open path from this marker to the next. Puttopolis gets none, so an
                    // island with count markers has count paths.
                    BezierShape path = new BezierShape(levels[i].position, levels[i + 1].position);
                    path.Closed = false;
                    levels[i].gameObject.AddComponent<MovementPath>().Path = path;
                }
            }
            return levels;
        }

        /// <summary>One world's totals: "Seeds", "Gold Medals" and "Trophy", each an icon with a count.</summary>
        private static void BuildWorldStats(World world, Transform parent, Vector2 centre)
        {
            // Child of the shared "World Stats" object that the camera controller receives as
            // worldStats.
            GameObject stats = Object("World " + ((int)world + 1) + " Stats", parent, centre.x, centre.y - 20f);
            Serialized.Set(stats.AddComponent<OverworldWorldStats>(), "world", world);
            string[] names = { "Seeds", "Gold Medals", "Trophy" };
            for (int i = 0; i < names.Length; i++)
            {
                // Icons at x -20, 0 and 20, each with its count 3 to the right.
                GameObject stat = Object(names[i], stats.transform, -20f + 20f * i, 0f);
                stat.AddComponent<SpriteRenderer>();
                TextMesh("Count", stat.transform, "0", 3f, 0f);
            }
        }

        private static BoxCollider2D View(string name, Vector2 centre, Vector2 size)
        {
            // A trigger box at the given centre, with no sprite or body added.
            BoxCollider2D box = Object<BoxCollider2D>(name, null, centre.x, centre.y);
            box.isTrigger = true;
            box.size = size;
            return box;
        }

        /// <summary>
        /// Paths relative to a Resources folder, without extension, as Resources.Load expects.
        /// Overworld and ShootingSeeds load the prefabs these builders produce.
        /// </summary>
        public const string LevelSelectorPrefab = "Prefabs/Overworld Level Selector";
        public const string TimeTrialUnlockedPrefab = "Prefabs/Time Trial Unlocked Popup";
        public const string MiniLevelUnlockedPrefab = "Prefabs/Mini Level Unlocked Popup";
        public const string CollectablesUnlockedPrefab = "Prefabs/Overworld Shooting Seeds";
        public const string SeedExplosionPrefab = "Prefabs/Overworld Seed Explosion";

        /// <summary>
        /// The level marker: its sprites, the selection particles, the three secret slots, trophy,
        /// time-trial popup, stopwatch and medal, by the child names OverworldLevelSelector finds.
        /// </summary>
        public static GameObject LevelSelector()
        {
            GameObject marker = Object("Level Selector");
            marker.AddComponent<OverworldLevelSelector>();
            Object<SpriteRenderer>("uncomplete level", marker.transform);
            Object<SpriteRenderer>("completed level", marker.transform);
            Object<SpriteRenderer>("highlight", marker.transform);
            Object<ParticleSystem>("selected particles", marker.transform);
            GameObject collectables = Object("collectables", marker.transform, 0f, -3f);
            collectables.AddComponent<Animator>();
            for (int i = 0; i < 3; i++)
            {
                // Seeds 1 to 3 sit at x -1, 0 and 1, and all three load the same world-1 seed
                // sprite.
                Object<SpriteRenderer>("Seed " + (i + 1), collectables.transform, -1f + i, 0f).sprite = Resources.Load<Sprite>("Overworld/World1Seed");
            }
            Object<Animator>("Trophy", marker.transform, 0f, 2f);
            GameObject popup = Object("Timetrial Popup", marker.transform, 0f, 5f);
            popup.AddComponent<Animator>();
            TextMesh("Modes", popup.transform, "Normal / Time Trial");
            Object<Animator>("Stopwatch", marker.transform, 2f, 2f);
            GameObject medal = Object("Medal", marker.transform, -2f, 2f);
            medal.AddComponent<Animator>();
            Object<SpriteRenderer>("Medal Sprite", medal.transform).gameObject.AddComponent<MedalSprite>();
            return marker;
        }

        public static GameObject TimeTrialUnlockedPopup()
        {
            GameObject popup = Object("Time Trial Unlocked Popup");
            TextMesh("Text", popup.transform, "Time trials unlocked!");
            // The popup's DestroyTimer gets a DestroyTime of 3; the mini-level popup below is set
            // up the same way.
            popup.AddComponent<DestroyTimer>().DestroyTime = 3f;
            return popup;
        }

        public static GameObject MiniLevelUnlockedPopup()
        {
            GameObject popup = Object("Mini Level Unlocked Popup");
            TextMesh("Text", popup.transform, "Mini level unlocked!");
            popup.AddComponent<DestroyTimer>().DestroyTime = 3f;
            return popup;
        }

        /// <summary>Three seeds, each with its trail as child 0, that fly to the unlocked target.</summary>
        public static GameObject ShootingSeeds()
        {
            GameObject seeds = Object("Overworld Shooting Seeds");
            OverworldShootingSeedController controller = seeds.AddComponent<OverworldShootingSeedController>();
            for (int i = 0; i < 3; i++)
            {
                // The seeds sit at x -1, 0 and 1. The trail is each seed's only child, so it is
                // child 0.
                GameObject seed = Object("Seed " + (i + 1), seeds.transform, -1f + i, 0f);
                seed.AddComponent<SpriteRenderer>();
                Object<ParticleSystem>("Trail", seed.transform);
            }
            // The explosion prefab is loaded from SeedExplosionPrefab; a missing one leaves this
            // null.
            Serialized.Set(controller, "explodeParticleEffect", Resources.Load<GameObject>(SeedExplosionPrefab));
            return seeds;
        }

        public static GameObject SeedExplosion()
        {
            // Returns the object holding only a ParticleSystem.
            return Object<ParticleSystem>("Overworld Seed Explosion").gameObject;
        }

        /// <summary>
        /// The mini-level map: a marker per mini level, named after its level ("1.1" ... ), in a
        /// row per world; the camera pans along them.
        /// </summary>
        public static void MiniLevelOverworld()
        {
            Object<InputHandlerComponent>("Input Handler");
            Camera camera = MainCamera(0f, 0f, 150f);
            GameObject managerObject = Object("Mini Level Manager");
            UIInputManager uiInput = managerObject.AddComponent<UIInputManager>();
            MenuScenes.SetUiSounds(uiInput);
            OverworldMiniLevelManager manager = managerObject.AddComponent<OverworldMiniLevelManager>();

            GameObject levels = Object("Mini Levels");
            for (int w = 0; w < 3; w++)
            {
                // LevelCounts[w] - 1 gives 9, 7 and 9 markers, 25 in all.
                for (int i = 0; i < LevelCounts[w] - 1; i++)
                {
                    // 100 apart along a row, one row per world 100 lower. "2.3" (w = 1, i = 2)
                    // sits at (200, -100).
                    GameObject level = Object((w + 1) + "." + (i + 1), levels.transform, i * 100f, -100f * w);
                    level.AddComponent<SpriteRenderer>();
                    level.AddComponent<Animator>();
                    Serialized.Set(level.AddComponent<OverworldMiniLevelSelector>(), "GrayscaleVersion", Resources.Load<Sprite>("Overworld/Mini Level Locked"));
                    // For example "2.3 Mini Level", 30 above its marker.
                    TextMesh("Label", level.transform, level.name + " Mini Level", 0f, 30f);
                    Object<SpriteRenderer>("Timer Collectable", level.transform, 20f, -20f);
                    // The timer collectable sits 20 right and the medal 20 left, both 20 below the
                    // marker.
                    Object<SpriteRenderer>("Medal", level.transform, -20f, -20f).gameObject.AddComponent<MedalSprite>();
                }
            }

            BoxCollider2D bounds = camera.gameObject.AddComponent<BoxCollider2D>();
            bounds.isTrigger = true;
            // Relative to the camera object, the box spans x -100..900 and y -250..50. That covers
            // the markers at x 0..800 and y 0..-200.
            bounds.offset = new Vector2(400f, -100f);
            bounds.size = new Vector2(1000f, 300f);
            OverworldMiniCamera miniCamera = camera.gameObject.AddComponent<OverworldMiniCamera>();
            // The camera is linked to the mini-level manager by field name.
            Serialized.Set(miniCamera, "miniLevelManager", manager);
        }
    }
}
