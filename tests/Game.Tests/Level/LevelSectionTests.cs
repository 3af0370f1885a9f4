/*
 * Builds a small level HUD into a loaded level: a section star, a progress bar whose middle nodes
 * come from a registered test prefab, and a display with three seed-count indicators. It also adds
 * two confetti sections, then drives player one right and checks how the HUD reacts. Hud must run
 * inside Load's extras so its components wake together with the level's. It fills the star,
 * progress and indicators fields, which StarShows, NodeComplete and the test read afterwards.
 */
using System.Collections.Generic;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Level
{
    // Level sections and HUD
    public class LevelSectionTests : LevelWorld
    {
        /// <summary>
        /// Hud registers the middle-node factory under this path and then loads it with the same
        /// string, so the two must match.
        /// </summary>
        private const string NodePrefab = "Tests/Progress Node";

        /// <summary>
        /// Hud sets these three fields, so they stay null until Hud has run inside Load's extras.
        /// </summary>
        private HUDStarController star;
        private PlayerLevelProgressDisplay progress;
        private List<GameObject> indicators;

        /// <summary>The level HUD: the section star, the progress bar and the seed-count display.</summary>
        private void Hud()
        {
            // Each node gets an active Incomplete child and an inactive Complete child.
            // NodeComplete reads Complete's activeSelf, so a new node reads as incomplete.
            EngineLoop.RegisterPrefab(NodePrefab, () =>
            {
                GameObject node = new GameObject("Middle Node");
                node.AddComponent<RectTransform>().sizeDelta = new Vector2(30f, 30f);
                GameObject incomplete = new GameObject("Incomplete");
                incomplete.transform.SetParent(node.transform, false);
                GameObject complete = new GameObject("Complete");
                complete.transform.SetParent(node.transform, false);
                complete.SetActive(false);
                HUDLevelProgressNode progressNode = node.AddComponent<HUDLevelProgressNode>();
                Serialized.Set(progressNode, "incompleteSprite", incomplete);
                Serialized.Set(progressNode, "completeSprite", complete);
                return node;
            });
            GameObject hud = new GameObject("HUD");
            hud.AddComponent<RectTransform>();
            hud.AddComponent<Canvas>();

            GameObject starObject = Place("Star", 0f, 0f, hud);
            star = starObject.AddComponent<HUDStarController>();
            // The star's two states are child Image objects under these exact names, because
            // StarShows finds them by name.
            Serialized.Set(star, "incompleteSprite", Image(starObject, "Star Incomplete"));
            Serialized.Set(star, "completeSprite", Image(starObject, "Star Complete"));

            GameObject bar = Place("Progress", 0f, 0f, hud);
            bar.AddComponent<RectTransform>();
            progress = bar.AddComponent<PlayerLevelProgressDisplay>();
            GameObject startNode = Image(bar, "Start Node");
            startNode.GetComponent<RectTransform>().sizeDelta = new Vector2(40f, 40f);
            GameObject endNode = Image(bar, "End Node");
            endNode.GetComponent<RectTransform>().sizeDelta = new Vector2(40f, 40f);
            Serialized.Set(progress, "startNode", startNode);
            Serialized.Set(progress, "endNode", endNode);
            // Only the middle node comes from a prefab. The test expects one node per confetti
            // section, which means two nodes for the two sections it adds.
            Serialized.Set(progress, "incompleteMiddleNode", Resources.Load<GameObject>(NodePrefab));

            GameObject display = Place("Section Display", 0f, 0f, hud);
            indicators = new List<GameObject>();
            // The indicators are named 1 Seeds to 3 Seeds and kept in that order, and the test
            // compares their active flags by index.
            for (int i = 1; i <= 3; i++)
            {
                indicators.Add(Image(display, i + " Seeds"));
            }
            Serialized.Set(display.AddComponent<LevelSectionDisplay>(), "seedIndicatorPrefabs", indicators);
        }

        private static GameObject Image(GameObject parent, string name)
        {
            GameObject go = Place(name, 0f, 0f, parent);
            go.AddComponent<RectTransform>();
            go.AddComponent<Image>();
            return go;
        }

        private bool StarShows(string sprite)
        {
            // This reads the Image's enabled flag, not the object's active state. A wrong child
            // name makes Find return null, and GetComponent then throws.
            return star.transform.Find(sprite).GetComponent<Image>().enabled;
        }

        private bool NodeComplete(int index)
        {
            // Passing true includes inactive nodes. Index 0 is expected to be the node of the
            // first section added, at x 5.
            return progress.transform.GetComponentsInChildren<HUDLevelProgressNode>(true)[index].transform.Find("Complete").gameObject.activeSelf;
        }

        [Fact]
        public void EnteringASectionLightsItsStarAndFinishingItCompletesStarAndProgress()
        {
            TestWorld.Fresh();
            Seed seed = null;
            CreatableObject bridge = null;
            LevelSection section = null;
            Load(extras: () =>
            {
                Hud();
                section = ConfettiSection(5f, out seed, out bridge);
                ConfettiSection(20f, out _, out _);
            });
            // Inactive children are not counted here, so both middle nodes must be active.
            Assert.Equal(2, progress.GetComponentsInChildren<HUDLevelProgressNode>().Length);
            Assert.False(StarShows("Star Incomplete"));

            Hold(KeyCode.RightArrow, 40, () => LevelSection.CurrentLevelSection == section);
            Assert.True(StarShows("Star Incomplete"));
            Assert.False(StarShows("Star Complete"));
            // The first section holds a single seed, so only the 1 Seeds indicator is active.
            Assert.Equal(new[] { true, false, false }, indicators.ConvertAll(i => i.activeSelf));

            // The hold stops once the seed is taken. Completion comes only after the seed reaches
            // its bridge, hence the extra wait of up to 60 frames.
            Hold(KeyCode.RightArrow, 60, () => seed.Collected);
            StepUntil(() => section.SectionIsComplete, 60);
            Assert.True(section.SectionIsComplete);
            Assert.True(StarShows("Star Complete"));
            Assert.False(StarShows("Star Incomplete"));
            Assert.True(NodeComplete(0));
            Assert.False(NodeComplete(1));
            AssertNoExceptions();
        }
    }
}
