/*
 * Checks that a level with a DebugUIManager and a wind zone keeps debug display off while player
 * one walks through the zone. DebugUi registers a test text prefab, places the manager under a
 * "Global Preferences" object and wires the prefab into it. The test then expects no forces object
 * for player one and no log line saying the manager is missing.
 */
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Level
{
    // Debug UI
    public class DebugUiTests : LevelWorld
    {
        private static DebugUIManager DebugUi()
        {
            // The factory registered under "Tests/Debug Text" is what the Resources.Load below
            // requests for the manager's prefab.
            EngineLoop.RegisterPrefab("Tests/Debug Text", () =>
            {
                GameObject text = new GameObject("Debug Text");
                text.AddComponent<RectTransform>();
                text.AddComponent<Text>();
                return text;
            });
            GameObject preferences = new GameObject("Global Preferences");
            DebugUIManager debug = Place("Debug", 0f, 0f, preferences).AddComponent<DebugUIManager>();
            Serialized.Set(debug, "VariableTextPrefab", Resources.Load<GameObject>("Tests/Debug Text"));
            return debug;
        }

        [Fact]
        public void TheShippedGameKeepsTheDebugUiOffWhilePlayersMoveThroughZones()
        {
            TestWorld.Fresh();
            Load(extras: () =>
            {
                DebugUi();
                GameObject zone = Place("Wind Zone", 3f, 1f);
                Box(zone, 2f, 4f);
                NewZone(zone);
            });
            // Player one already carries a ForcesDebugManager, so this test covers the display
            // being off even though the forces component is there.
            Assert.NotNull(One.GameObject.GetComponent<ForcesDebugManager>());
            Hold(KeyCode.RightArrow, 40);
            Assert.False(DebugUIManager.ShowDebugInfo);
            Assert.Null(GameObject.Find("PlayerOne - forces"));
            Assert.DoesNotContain("DebugUIManager is not present", Log);
            AssertNoExceptions();
        }
    }
}
