/*
 * Checks level gadgets with both players: a pair of pressure plates breaking a rock gate, a moving
 * platform carrying a player, a breakable platform breaking and resetting, a portal pair closing
 * after two trips, and a switch firing a cinematic. Each test builds its gadget in the Load extras
 * callback and sets private fields through Serialized.Set. It then moves the players with held
 * keys or Teleport and checks positions, component states and counts of UnityEvent calls. Every
 * test here ends with AssertNoExceptions.
 */
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Level
{
    // Gadgets
    public class GadgetTests : LevelWorld
    {
        /// <summary>
        /// Places a plate with a 0.1 tall box centred at y = -0.05, so its top lies at y = 0, on
        /// the Environment layer.
        /// </summary>
        private static PressurePlateComponent Plate(string name, float x, float width)
        {
            GameObject go = Place(name, x, -0.05f);
            go.layer = LayerMask.NameToLayer("Environment");
            Box(go, width, 0.1f);
            return go.AddComponent<PressurePlateComponent>();
        }

        [Fact]
        public void BothPlayersOnThePressurePlatesBreakTheRockGate()
        {
            TestWorld.Fresh();
            GameObject gate = null;
            Load(extras: () =>
            {
                GameObject pairObject = new GameObject("Plates");
                PressurePlatePair pair = pairObject.AddComponent<PressurePlatePair>();
                // Plate A spans x from 1.5 to 3.5; plate B spans x from -1.0 to 0.0.
                Serialized.Set(pair, "PressurePlateA", Plate("Plate A", 2.5f, 2f));
                Serialized.Set(pair, "PressurePlateB", Plate("Plate B", -0.5f, 1f));

                gate = Place("Rock Gate", 6f, 1.5f);
                gate.layer = LayerMask.NameToLayer("Environment");
                gate.AddComponent<SpriteRenderer>();
                Box(gate, 1f, 3f);
                for (int i = 0; i < 4; i++)
                {
                    // The four pieces stack at y = 0.5, 1.1, 1.7 and 2.3, start inactive, and each
                    // carries a rock sound that the break trigger may strip.
                    GameObject piece = Place("Piece " + i, 6f, 0.5f + i * 0.6f, gate);
                    piece.AddComponent<Rigidbody2D>();
                    Box(piece, 0.5f, 0.5f);
                    SoundClipEventTrigger sound = piece.AddComponent<SoundClipEventTrigger>();
                    Serialized.Set(sound, "soundClips", new List<AudioClip> { Resources.Load<AudioClip>("Audio/Rock") });
                    piece.SetActive(false);
                }
                RockGateBreakTrigger trigger = gate.AddComponent<RockGateBreakTrigger>();
                trigger.Behaviour = pair;
                trigger.EventName = "BothPlatesTriggered";
                Serialized.Set(trigger, "piecesSoundsRatio", 0.25f);
            });
            // A quarter of the four pieces keep their sound: the first one.
            EngineLoop.Step();
            Assert.NotNull(gate.transform.GetChild(0).GetComponent<SoundClipEventTrigger>());
            // Inactive children are included, so this counts the sounds on all four pieces.
            Assert.Single(gate.GetComponentsInChildren<SoundClipEventTrigger>(true));

            Hold(KeyCode.RightArrow, 40, () => One.Transform.position.x > 2.2f);
            EngineLoop.Step(20);
            // With only player one on a plate, the gate still has its collider.
            Assert.True(gate.GetComponent<BoxCollider2D>().enabled);
            // D moves player two until it is past x = -0.6, which is on plate B.
            Hold(KeyCode.D, 40, () => Two.Transform.position.x > -0.6f);
            EngineLoop.Step(10);

            Assert.False(gate.GetComponent<SpriteRenderer>().enabled);
            Assert.False(gate.GetComponent<BoxCollider2D>().enabled);
            // Child 3 is the top piece, placed at y = 2.3; ending below that means it was
            // activated and fell after the break.
            Transform top = gate.transform.GetChild(3);
            Assert.True(top.gameObject.activeSelf);
            Assert.True(top.position.y < 0.5f + 3 * 0.6f);
            AssertNoExceptions();
        }

        [Fact]
        public void AMovingPlatformCarriesThePlayerStandingOnIt()
        {
            TestWorld.Fresh();
            GameObject platform = null;
            Load(extras: () =>
            {
                platform = Place("Moving Platform", 0f, 3f);
                platform.layer = LayerMask.NameToLayer("Environment");
                Box(platform, 3f, 0.5f);
                platform.AddComponent<MovingPlatforms>();
                MovementPath path = platform.AddComponent<MovementPath>();
                // An open path from (0, 3) to (4, 3) has two ends, so the platform travels out to
                // x = 4, waits, and comes back.
                BezierShape shape = new BezierShape(new Vector2(0f, 3f), new Vector2(4f, 3f));
                shape.Closed = false;
                path.Path = shape;
                Serialized.Set(path, "speed", 0.25f);
                Serialized.Set(path, "waitTime", 0.5f);
                path.IsActive = true;
            });
            Teleport(One, 0f, 4f);
            EngineLoop.Step(30);
            // The platform's top is at 3 + 0.5 / 2 = 3.25, and the test expects player one to
            // settle 0.5 above it, at 3.75, to one decimal place.
            Assert.Equal(3.75f, One.Transform.position.y, 1);

            float platformStart = platform.transform.position.x;
            float playerStart = One.Transform.position.x;
            EngineLoop.Step(90);
            float moved = platform.transform.position.x - platformStart;
            Assert.True(moved > 1f);
            // The player's shift should match the platform's to one decimal place, which shows the
            // player was carried and did not slide off.
            Assert.Equal(moved, One.Transform.position.x - playerStart, 1);
            // It rests at the far end, then comes back.
            EngineLoop.Step(240);
            Assert.True(platform.transform.position.x < 4f);
            AssertNoExceptions();
        }

        [Fact]
        public void ABreakablePlatformBreaksUnderAPlayerAndComesBackWhenThePlayersAreAway()
        {
            TestWorld.Fresh();
            BreakablePlatform platform = null;
            Load(extras: () =>
            {
                GameObject parent = new GameObject("Breakables");
                GameObject go = Place("Breakable", 3f, 2.5f, parent);
                go.layer = LayerMask.NameToLayer("Environment");
                Box(go, 2f, 0.5f);
                go.AddComponent<AreaTriggerComponent>();
                Animator animator = go.AddComponent<Animator>();
                // The platform's animator gets a 0.5 second Crumble state.
                animator.AddState("Crumble", SceneKit.Clip("Crumble", 0.5f));
                platform = go.AddComponent<BreakablePlatform>();
                Serialized.Set(platform, "breakTime", 0.5f);
                Serialized.Set(platform, "resetTime", 1f);
            });
            int starting = 0;
            int broken = 0;
            int reset = 0;
            platform.PlatformStartBreaking.AddListener(() => starting++);
            platform.PlatformBroken.AddListener(() => broken++);
            platform.PlatformReset.AddListener(() => reset++);

            Teleport(One, 3f, 4f);
            StepUntil(() => starting > 0, 60);
            Assert.Equal(1, starting);
            Assert.Equal(0, broken);
            // The 35 steps follow the start of breaking and are expected to cover the 0.5 second
            // breakTime.
            EngineLoop.Step(35);
            Assert.Equal(1, broken);
            Assert.True(platform.CurrentlyBroken);

            // Player one still stands there, so it stays broken past its reset time.
            EngineLoop.Step(90);
            Assert.Equal(0, reset);
            // Moving player one far to the left clears the platform; 12 steps later it is expected
            // to reset once.
            Teleport(One, -6f, 0.5f);
            EngineLoop.Step(12);
            Assert.Equal(1, reset);
            Assert.False(platform.CurrentlyBroken);
            AssertNoExceptions();
        }

        [Fact]
        public void APortalPairClosesOnceBothPlayersWentThrough()
        {
            TestWorld.Fresh();
            PuttyPortal begin = null;
            Load(extras: () =>
            {
                GameObject pairObject = new GameObject("Portals");
                PuttyPortalPair pair = pairObject.AddComponent<PuttyPortalPair>();
                // TeleportPoint acts as an offset: the begin portal at x = 2 with (6, 0) sends a
                // player to x = 8, as asserted below, and the reverse portal at x = 12 with (-6,
                // 0) points back to x = 6.
                begin = Portal("Begin Portal", 2f, new Vector2(6f, 0f));
                Serialized.Set(pair, "BeginPortal", begin);
                Serialized.Set(pair, "ReversePortal", Portal("Reverse Portal", 12f, new Vector2(-6f, 0f)));
                pair.IsActive = true;
            });
            int transported = 0;
            begin.PlayerTransported.AddListener(() => transported++);

            // RightArrow moves player one through the begin portal; D later moves player two
            // through it.
            Hold(KeyCode.RightArrow, 60, () => transported == 1);
            // Checked to zero decimal places, so only the whole-number landing point matters.
            Assert.Equal(8f, One.Transform.position.x, 0);
            Assert.True(begin.IsActive);
            Hold(KeyCode.D, 90, () => transported == 2);
            Assert.Equal(8f, Two.Transform.position.x, 0);
            // After the second trip the begin portal is expected to close and hide its sprite.
            Assert.False(begin.IsActive);
            Assert.False(begin.GetComponent<SpriteRenderer>().enabled);
            AssertNoExceptions();
        }

        /// <summary>
        /// Places a 1 by 2 trigger box at height 1 with an area trigger and a sprite renderer,
        /// which the test checks for hiding when the pair closes.
        /// </summary>
        private static PuttyPortal Portal(string name, float x, Vector2 teleport)
        {
            GameObject go = Place(name, x, 1f);
            Box(go, 1f, 2f, true);
            go.AddComponent<AreaTriggerComponent>();
            go.AddComponent<SpriteRenderer>();
            PuttyPortal portal = go.AddComponent<PuttyPortal>();
            portal.TeleportPoint = teleport;
            return portal;
        }

        [Fact]
        public void PressingASwitchTriggersItsTriggerableObject()
        {
            TestWorld.Fresh();
            Load(extras: () =>
            {
                GameObject go = Place("Switch", 2f, -0.4f);
                go.AddComponent<SwitchesComponent>();
                CinematicTrigger cinematic = go.AddComponent<CinematicTrigger>();
                cinematic.Bounds = new Vector2(10f, 6f);
                // The cinematic on the switch's own object is its triggerable object, so pressing
                // the switch should make the cinematic the active camera trigger.
                Serialized.Set(go.AddComponent<OnSwitchObjectTrigger>(), "triggerableObject", cinematic);
            });
            Hold(KeyCode.RightArrow, 30, () => One.Transform.position.x > 2f);
            EngineLoop.Step(2);
            Assert.NotNull(DuelPlayerCameraManager.Instance.DuelCameraController.ActiveCameraTrigger);
            AssertNoExceptions();
        }
    }
}
