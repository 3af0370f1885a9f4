using UnityEngine;
using Xunit;

namespace Game.Tests.Movement
{
    // Ground move
    public class GroundMoveTests : MovementWorld
    {
        [Fact]
        public void HeldArrowWalksUpToTheSpeedCapAndLettingGoBrakes()
        {
            TestWorld.Fresh();
            Load("1.1");
            StandardMovementParameters walk = One.MovementData.MovementParameters.standardMovement;

            EngineLoop.SetKey(KeyCode.RightArrow, true);
            float fastest = 0f;
            for (int i = 0; i < 25; i++)
            {
                EngineLoop.Step();
                fastest = Mathf.Max(fastest, One.PhysicsData.Velocity.x);
            }
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            // The cap holds the speed at MaxWalkingSpeed (plus at most one step of the walking force).
            Assert.InRange(fastest, walk.MaxWalkingSpeed, walk.MaxWalkingSpeed + walk.WalkingAccelerationRate * Time.fixedDeltaTime);
            Assert.True(One.State.OnGround);

            // Braking stops the player within a third of a second; friction alone would take
            // more than twice as long.
            EngineLoop.Step(20);
            Assert.InRange(One.PhysicsData.Velocity.x, -0.05f, 0.05f);
            AssertNoExceptions();
        }

        [Fact]
        public void WalkingPushesAlongTheGroundSlope()
        {
            TestWorld.Fresh();
            // A step up under the player's right side: the slope probes either side of the player
            // meet the ground 0.4 apart in height. The tuning has no gravity, so the walking force
            // alone moves the player.
            Load("1.1", () => Block("Step", new Vector2(12f, 0.2f), new Vector2(4f, 0.4f)));
            One.MovementData.MovementParameters.standardMovement.GravityScale = 0f;
            Place(One, new Vector2(10.1f, 0.9f));
            EngineLoop.Step(3);
            Vector2 slope = One.MovementData.GroundDetector.GroundSlope;
            Assert.Equal(new Vector2(0.6f, 0.4f).normalized.y, slope.y, 3);

            EngineLoop.SetKey(KeyCode.RightArrow, true);
            EngineLoop.Step(4);
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            Vector2 velocity = One.PhysicsData.Velocity;
            Assert.True(velocity.x > 0.5f, velocity.ToString());
            Assert.Equal(slope.y, velocity.normalized.y, 2);
            AssertNoExceptions();
        }

        [Fact]
        public void WalksUpAPolygonRampOnItsOutline()
        {
            TestWorld.Fresh();
            // A 1:4 ramp from its toe just right of player one up to a top 0.5 high.
            Load("1.1", () =>
            {
                GameObject ramp = new GameObject("Ramp");
                ramp.layer = LayerMask.NameToLayer("Environment");
                ramp.transform.position = new Vector2(0.5f, 0f);
                ramp.AddComponent<PolygonCollider2D>().points = new[] { Vector2.zero, new Vector2(2f, 0.5f), new Vector2(4f, 0.5f), new Vector2(4f, 0f) };
            });
            GroundDetector ground = One.MovementData.GroundDetector;
            EngineLoop.SetKey(KeyCode.RightArrow, true);
            Assert.True(StepUntil(() => !ground.TouchingGround || One.Transform.position.x > 1.5f, 60));
            // Halfway up: on the ground, walking along the slope.
            Assert.True(ground.TouchingGround);
            Assert.Equal(new Vector2(4f, 1f).normalized.y, ground.GroundSlope.y, 3);
            Assert.Equal(ground.GroundSlope.y, One.PhysicsData.Velocity.normalized.y, 2);
            Assert.True(StepUntil(() => !ground.TouchingGround || One.Transform.position.x > 2.5f, 60));
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            Assert.True(ground.TouchingGround);
            Assert.Equal(1f, One.Transform.position.y, 1);
            AssertNoExceptions();
        }
    }
}
