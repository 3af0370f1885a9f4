/*
 * Tests surface components added to level 1.1: a slippery floor, a sticky wall, a bouncy pad, a
 * pair of teleporters and two kinds of kill surface. Each test builds its objects inside Load's
 * builder so they wake with the level. Where the builder creates a component the test needs later,
 * it stores it in a captured local, and listeners are attached only after Load returns. Input is
 * driven through EngineLoop, and the tests check positions, velocities, flags and event counts.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Movement
{
    // Surfaces
    public class SurfaceTests : MovementWorld
    {
        [Fact]
        public void SlipperyFloorLetsThePlayerSlideAndRestoresItOnceLeft()
        {
            TestWorld.Fresh();
            Load("1.1", () =>
            {
                // The ice spans x 4 to 12, with its top at y 0.2.
                GameObject ice = Block("Ice", new Vector2(8f, 0.1f), new Vector2(8f, 0.2f));
                SlipperySurface slippery = ice.AddComponent<SlipperySurface>();
                Serialized.Set(slippery, "modifiedGravityScale", 5f);
            });
            StandardMovementParameters standard = One.MovementData.MovementParameters.standardMovement;
            Place(One, new Vector2(5f, 0.8f));
            EngineLoop.Step(5);
            Assert.Equal(5f, standard.GravityScale);
            // Ground slowdown being off is what lets the slide below keep its speed.
            Assert.True(One.MovementData.SpeedLimiter.DisableGroundSlowdown);

            EngineLoop.SetKey(KeyCode.RightArrow, true);
            EngineLoop.Step(12);
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            float released = One.PhysicsData.Velocity.x;
            // No braking and no friction: still sliding at the same speed.
            EngineLoop.Step(12);
            // Allows a drop of at most 0.2 over 12 steps; the message prints the velocity if the
            // check fails.
            Assert.True(One.PhysicsData.Velocity.x > released - 0.2f, One.PhysicsData.Velocity.ToString());

            // Off the far end, the normal gravity and braking come back after 0.4 s.
            Assert.True(StepUntil(() => One.Transform.position.x > 12.6f, 60));
            // These 30 steps are expected to cover the 0.4 s restore delay.
            EngineLoop.Step(30);
            Assert.Equal(3f, standard.GravityScale);
            Assert.False(One.MovementData.SpeedLimiter.DisableGroundSlowdown);
            EngineLoop.Step(30);
            // With braking back, the horizontal speed must reach zero to two decimals.
            Assert.Equal(0f, One.PhysicsData.Velocity.x, 2);
            AssertNoExceptions();
        }

        [Fact]
        public void StickyWallHoldsAJumpingPlayerInTheAir()
        {
            TestWorld.Fresh();
            StickySurface sticky = null;
            // The wall spans x 2.5 to 3.5 and y 1 to 5; sticky is only set when the builder runs,
            // so its listener is added after Load.
            Load("1.1", () => sticky = StickyWall(new Vector2(3f, 3f)));
            int stuck = 0;
            sticky.PlayerStuck.AddListener(() => stuck++);

            EngineLoop.SetKey(KeyCode.RightArrow, true);
            // Right is held and up is pressed once, so the player jumps into the wall.
            EngineLoop.Press(KeyCode.UpArrow);
            Assert.True(StepUntil(() => One.State.Stuck, 60));
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            Vector3 held = One.Transform.position;
            // A height above 1.5 shows the player is held in the air, not standing on the ground.
            Assert.True(held.y > 1.5f);
            Assert.Equal(1, stuck);
            Assert.True(One.PhysicsData.PositionLocked);

            EngineLoop.Step(30);
            // After 30 more steps the position must be unchanged, which shows the lock holds.
            Assert.Equal(held, One.Transform.position);
            Assert.True(One.State.Stuck);
            AssertNoExceptions();
        }

        [Fact]
        public void BouncySurfaceLaunchesLandingPlayersAndBounceableBodies()
        {
            TestWorld.Fresh();
            // The same launch value is given to the JumpTrigger and used for both expected speeds.
            Vector2 launch = new Vector2(0f, 15f);
            BouncySurface bouncy = null;
            Rigidbody2D ball = null;
            Load("1.1", () =>
            {
                // The pad spans x 7 to 13, with its top at y 0.2.
                GameObject pad = Block("Bouncy Pad", new Vector2(10f, 0.1f), new Vector2(6f, 0.2f));
                JumpTrigger jump = pad.AddComponent<JumpTrigger>();
                Serialized.Set(jump, "jumpVelocity", launch);
                bouncy = pad.AddComponent<BouncySurface>();
                Serialized.Set(bouncy, "standardBodyForceScale", 0.5f);

                GameObject ballObject = new GameObject("Ball");
                // The ball starts above the pad's right part and falls onto it.
                ballObject.transform.position = new Vector2(12f, 3f);
                ball = ballObject.AddComponent<Rigidbody2D>();
                ballObject.AddComponent<CircleCollider2D>().radius = 0.25f;
                ballObject.AddComponent<BounceableObject>();
            });
            int bounces = 0;
            bouncy.OnBounce.AddListener(() => bounces++);
            // The player falls onto the pad's left part.
            Place(One, new Vector2(9f, 2f));

            // A speed above 10 tells the launch apart from the fall onto the pad.
            Assert.True(StepUntil(() => One.PhysicsData.Velocity.y > 10f, 60));
            Assert.Equal(launch.y, One.PhysicsData.Velocity.y, 3);
            Assert.True(StepUntil(() => ball.velocity.y > 5f, 60));
            Assert.Equal(launch.y * 0.5f, ball.velocity.y, 3);
            // One bounce for the player and one for the ball.
            Assert.Equal(2, bounces);
            AssertNoExceptions();
        }

        [Fact]
        public void TeleporterSurfaceSendsThePlayerOutOfItsPartner()
        {
            TestWorld.Fresh();
            Load("1.1", () =>
            {
                // The entry spans x 2.75 to 3.25 and y 0 to 2, in the path of a player walking
                // right; the exit lies flat at x 19 to 21 and y 3.75 to 4.25.
                TeleporterSurface entry = Block("Teleporter In", new Vector2(3f, 1f), new Vector2(0.5f, 2f)).AddComponent<TeleporterSurface>();
                TeleporterSurface exit = Block("Teleporter Out", new Vector2(20f, 4f), new Vector2(2f, 0.5f)).AddComponent<TeleporterSurface>();
                // Each teleporter names the other as its partner.
                Serialized.Set(entry, "otherTeleporterSurface", exit);
                Serialized.Set(exit, "otherTeleporterSurface", entry);
                // From the location (20, 5) to the target (21, 6) the way is (1, 1), so the
                // expected speed is about (2, 2).
                exit.TeleportLocation = new Vector2(20f, 5f);
                exit.TeleportTarget = new Vector2(21f, 6f);
            });
            EngineLoop.SetKey(KeyCode.RightArrow, true);
            // Walking alone would not get past x 10 within 60 steps once the entry at x 3 is hit,
            // so crossing it shows the player has jumped to the exit at x 20.
            Assert.True(StepUntil(() => One.Transform.position.x > 10f, 60));
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            // Out at the partner's location, moving at twice the way from there to its target.
            Assert.InRange(One.Transform.position.x, 19.9f, 20.3f);
            Assert.InRange(One.Transform.position.y, 4.9f, 5.1f);
            // The vertical range ends at 2, so any speed lost after leaving the exit still passes.
            Assert.InRange(One.PhysicsData.Velocity.x, 1.5f, 2.5f);
            Assert.InRange(One.PhysicsData.Velocity.y, 1f, 2f);
            AssertNoExceptions();
        }

        [Fact]
        public void KillSurfacesKillOnContactOrAfterTheirDelay()
        {
            TestWorld.Fresh();
            Load("1.1", () =>
            {
                // No timeToKill is set, so killing on contact is expected; the spikes stand at x
                // 2.75 to 3.25, in player One's path.
                GameObject spikes = Block("Spikes", new Vector2(3f, 0.5f), new Vector2(0.5f, 1f));
                spikes.AddComponent<AreaTriggerComponent>();
                spikes.AddComponent<KillPlayerSurface>();

                // A poison cloud over player two: a trigger that kills after half a second.
                GameObject cloud = new GameObject("Poison Cloud");
                // The cloud spans x -3.5 to -1.5 and y 0 to 2.
                cloud.transform.position = new Vector2(-2.5f, 1f);
                BoxCollider2D box = cloud.AddComponent<BoxCollider2D>();
                // As a trigger, the cloud does not block movement.
                box.isTrigger = true;
                box.size = new Vector2(2f, 2f);
                cloud.AddComponent<AreaTriggerComponent>();
                Serialized.Set(cloud.AddComponent<KillPlayerSurface>(), "timeToKill", 0.5f);
            });
            int oneDeaths = 0;
            int twoDeaths = 0;
            One.GameplayData.PlayerKilled.AddListener(() => oneDeaths++);
            Two.GameplayData.PlayerKilled.AddListener(() => twoDeaths++);
            // Player two stands in the cloud from the start: input off, then dead after the delay.
            Assert.True(Two.MovementData.PlayerInputDisabled);
            Assert.Equal(0, twoDeaths);

            EngineLoop.SetKey(KeyCode.RightArrow, true);
            Assert.True(StepUntil(() => oneDeaths > 0, 60));
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            Assert.True(One.State.Dead);
            // Within 30 more steps, once the 0.5 s delay has passed.
            Assert.True(StepUntil(() => twoDeaths > 0, 30));
            // Exactly one death, so the delayed kill does not repeat.
            Assert.Equal(1, twoDeaths);
            AssertNoExceptions();
        }
    }
}
