/*
 * Tests level visuals by building the default level with extra objects through the Load extras
 * callback, then stepping frames with EngineLoop and held keys: distance culling that also fires
 * an event-driven gate, a camera-based culler, two overlapping lighting zones, and Bezier shapes
 * and a movement path checked by plain geometry. The three level tests end with
 * AssertNoExceptions, which reads the console output captured since construction; the Bezier test
 * loads no level and only checks numbers.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Level
{
    // Visuals and culling
    public class VisualsTests : LevelWorld
    {
        [Fact]
        public void SceneryFarFromBothPlayersIsCulledUntilOneComesNear()
        {
            TestWorld.Fresh();
            GameObject scenery = null;
            GateComponent gate = null;
            Load(extras: () =>
            {
                // GameManager is found by name in the built scene, so the culling manager starts
                // with the level before the players move.
                GameObject.Find("GameManager").AddComponent<CullGameobjectManager>();
                GameObject gateObject = Place("Gate", 30f, 1.5f);
                // The gate's collider starts off so that the later check on it shows the trigger
                // turned it on.
                Box(gateObject, 0.5f, 3f).enabled = false;
                gate = gateObject.AddComponent<GateComponent>();
                scenery = Place("Far Scenery", 12f, 2f);
                CullGameobjectDistance culler = scenery.AddComponent<CullGameobjectDistance>();
                // Scenery at x 12 with a cull distance of 10 wakes once a player comes within 10
                // of it, near x 2.
                Serialized.Set(culler, "cullDistance", 10f);
                // Coming back into range turns the gate on (EventTrigger on a C# event).
                ObjectTurnOnEventTrigger turnOn = scenery.AddComponent<ObjectTurnOnEventTrigger>();
                turnOn.Behaviour = culler;
                turnOn.EventName = "ObjectEnabled";
                SwitchObjectToggler.ToggleAction action = new SwitchObjectToggler.ToggleAction();
                action.ToggleObject = gate;
                action.TurnOn = true;
                Serialized.Set(turnOn, "activatedObjects", new List<SwitchObjectToggler.ToggleAction> { action });
            });
            EngineLoop.Step();
            // Both players start more than 10 away, so one frame is enough for the scenery to be
            // culled.
            Assert.False(scenery.activeSelf);

            // Hold stops on the frame the scenery wakes, so the player's x is read at that moment;
            // the range 1.9 to 2.5 brackets 12 − 10 = 2.
            Hold(KeyCode.RightArrow, 60, () => scenery.activeSelf);
            Assert.True(scenery.activeSelf);
            Assert.InRange(One.Transform.position.x, 1.9f, 2.5f);
            // The gate is checked one frame after the scenery wakes.
            EngineLoop.Step();
            Assert.True(gate.IsActive);
            Assert.True(gate.GetComponent<BoxCollider2D>().enabled);

            // Walking back left takes the player out of range again, and the scenery is culled
            // once more.
            Hold(KeyCode.LeftArrow, 60, () => !scenery.activeSelf);
            Assert.False(scenery.activeSelf);
            AssertNoExceptions();
        }

        [Fact]
        public void AVisualCullerRunsItsBehaviourOnlyWhileTheCameraSeesIt()
        {
            TestWorld.Fresh();
            Animator animation = null;
            Load(extras: () =>
            {
                GameObject go = Place("Waterfall", 15f, 2f);
                go.AddComponent<MeshRenderer>();
                animation = go.AddComponent<Animator>();
                // Only this culler has a behaviour to switch; the second culler has none, and the
                // closing AssertNoExceptions covers that case.
                go.AddComponent<VisualCuller>().CulledBehaviour = animation;
                GameObject still = Place("Still Waterfall", 15f, 4f);
                still.AddComponent<MeshRenderer>();
                still.AddComponent<VisualCuller>();
            });
            // At x 15 the waterfall is off camera after the level settles, so its animator is off.
            EngineLoop.Step(70);
            Assert.False(animation.enabled);

            EngineLoop.SetKey(KeyCode.RightArrow, true);
            EngineLoop.SetKey(KeyCode.D, true);
            StepUntil(() => animation.enabled, 150);
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            EngineLoop.SetKey(KeyCode.D, false);
            Assert.True(animation.enabled);
            // orthographicSize is half the view height, and times 16/9 it is half the width, so
            // this checks that the camera's right edge has reached x 15.
            Assert.True(Camera.main.transform.position.x + Camera.main.orthographicSize * 16f / 9f >= 15f);
            AssertNoExceptions();
        }

        [Fact]
        public void WhereTwoLightingZonesOverlapTheActiveOneKeepsTheLightingUntilThePlayersLeaveIt()
        {
            TestWorld.Fresh();
            Load(extras: () =>
            {
                // Cave spans x −3 to 1 and Deep Cave x −2 to 2, both y −1 to 3, so they overlap
                // between x −2 and 1.
                Serialized.Set(NewZone(Box(Place("Cave", -1f, 1f), 4f, 4f, true).gameObject), "zoneGroup", "Cave");
                Serialized.Set(NewZone(Box(Place("Deep Cave", 0f, 1f), 4f, 4f, true).gameObject), "zoneGroup", "Deep Cave");
                // Serialized.Set hands back its target here, so each LightingZone is made and
                // named in one expression.
                LightingZone cave = Serialized.Set(new LightingZone(), "ZoneGroupName", "Cave");
                Serialized.Set(cave, "AmbientLightIntensity", 0.2f);
                LightingZone deepCave = Serialized.Set(new LightingZone(), "ZoneGroupName", "Deep Cave");
                Serialized.Set(deepCave, "AmbientLightIntensity", 0.8f);
                Serialized.Set(Place("Lighting", 0f, 0f).AddComponent<LightingZoneManager>(), "lightingZones", new List<LightingZone> { cave, deepCave });
            });
            // The players' centre starts in both zones: the first in the list fades in.
            EngineLoop.Step(70);
            // The level's starting positions leave the players inside the overlap, and Cave, first
            // in the list, sets the lighting.
            Assert.Equal(0.2f, RenderSettings.ambientIntensity, 3);

            // Players at x 2.5 and 0.5 centre on x 1.5, inside Deep Cave only and outside Cave's
            // right edge at 1, so the lighting moves to Deep Cave's 0.8.
            Teleport(One, 2.5f, 0.5f);
            Teleport(Two, 0.5f, 0.5f);
            EngineLoop.Step(70);
            Assert.Equal(0.8f, RenderSettings.ambientIntensity, 3);
            AssertNoExceptions();
        }

        [Fact]
        public void BezierShapesSampleCurvedEdgesAndPathsWalkTheirLength()
        {
            TestWorld.Fresh();
            BezierShape corner = new BezierShape(new Vector2(0f, 0f), new Vector2(2f, 0f), new Vector2(2f, 2f));
            corner.Closed = false;
            Assert.Equal(new[] { new Vector2(0f, 0f), new Vector2(2f, 0f), new Vector2(2f, 2f) }, corner.GetShapePoints());
            // Open, the corner is two edges of 2, so 4; closing it adds the diagonal back to the
            // start, √8 ≈ 2.83.
            Assert.Equal(4f, corner.Perimeter(), 4);
            corner.Closed = true;
            Assert.Equal(4f + Mathf.Sqrt(8f), corner.Perimeter(), 4);
            corner.Closed = false;
            Assert.Equal(2f, BezierUtilities.GetPointPathDistance(corner.GetShapePoints(), new Vector2(2f, 0f)), 4);
            Assert.Equal(4f, BezierUtilities.GetPointPathDistance(corner.GetShapePoints(), new Vector2(2f, 2f)), 4);
            MovementPath path = new GameObject("Path").AddComponent<MovementPath>();
            path.Path = corner;
            // 0.75 of the 4-long path is 3 along it: 2 on the first edge and 1 up the second gives
            // (2, 1); 2 lies past the end and gives the last point.
            AssertNear(new Vector2(2f, 1f), path.GetPosition(0.75f));
            AssertNear(new Vector2(2f, 2f), path.GetPosition(2f));

            // A curved edge 4 long is sampled every 0.5 (8 samples, both ends included).
            BezierShape arch = new BezierShape(new Vector2(0f, 0f), new Vector2(4f, 0f));
            // Handles at height 2 over both ends give y = 6t(1 − t), whose peak is 1.5 at t = 0.5;
            // samples may miss the peak slightly, hence the lower bound of 1.45.
            arch.SetControlPoint(0, BezierShape.ControlPointType.Second, new Vector2(0f, 2f));
            arch.SetControlPoint(1, BezierShape.ControlPointType.First, new Vector2(4f, 2f));
            List<Vector2> points = arch.GetShapePoints();
            // The end point sits at index 7, so the ninth point comes after it.
            Assert.Equal(9, points.Count);
            AssertNear(new Vector2(0f, 0f), points[0]);
            AssertNear(new Vector2(4f, 0f), points[7]);
            Assert.InRange(points.Max(p => p.y), 1.45f, 1.5f);
        }
    }
}
