/*
 * Tests jumping for player one in level 1.1. Up jumps once at JumpVelocity until the player lands,
 * and a late jump is allowed only within FallJumpActiveTime of the ground giving way. A
 * JumpModifierZone weakens the jump only above its velocity threshold. A JumpTrigger with
 * adjustCourse sends an off-centre player to the point a plain launch from the pad's origin
 * reaches. Each test ends with AssertNoExceptions.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Movement
{
    // Jump
    public class JumpTests : MovementWorld
    {
        [Fact]
        public void UpJumpsAtTheJumpVelocityOnceUntilTheLanding()
        {
            TestWorld.Fresh();
            Load("1.1");
            int jumps = 0;
            // Counts PlayerJumped events, so a refused jump shows as an unchanged count.
            One.MovementData.MovementEvents.PlayerJumped.AddListener(() => jumps++);

            EngineLoop.Press(KeyCode.UpArrow);
            EngineLoop.Step();
            // One step after the press, the vertical speed equals the tuned JumpVelocity to three
            // decimals.
            Assert.Equal(One.MovementData.MovementParameters.standardMovement.JumpVelocity, One.PhysicsData.Velocity.y, 3);
            Assert.Equal(1, jumps);

            // No second jump in the air.
            EngineLoop.Step(15);
            Assert.True(One.State.InAir);
            EngineLoop.Press(KeyCode.UpArrow);
            EngineLoop.Step();
            Assert.Equal(1, jumps);
            // An upward speed under 5 shows the second press added no new launch.
            Assert.True(One.PhysicsData.Velocity.y < 5f);

            StepUntil(() => One.State.OnGround, 60);
            // The extra 10 steps let the landing settle before the next press.
            EngineLoop.Step(10);
            EngineLoop.Press(KeyCode.UpArrow);
            EngineLoop.Step();
            Assert.Equal(2, jumps);
            AssertNoExceptions();
        }

        [Fact]
        public void LeavingTheGroundLeavesABriefLateJumpWindow()
        {
            TestWorld.Fresh();
            GameObject ledge = null;
            Load("1.1", () =>
            {
                // The ledge spans x 9 to 11 with its top at 3.5. The player starts above it at y
                // 4.
                ledge = Block("Ledge", new Vector2(10f, 3f), new Vector2(2f, 1f));
                GameObject.Find("PlayerOne").transform.position = new Vector3(10f, 4f, 0f);
            });
            float window = One.MovementData.MovementParameters.standardMovement.FallJumpActiveTime;
            Assert.True(One.State.OnGround);

            // The ledge gives way: a jump within the window still works, once.
            ledge.SetActive(false);
            EngineLoop.Step(2);
            Assert.True(One.State.InAir);
            // Two steps after the ledge goes, the player is in the air and the late jump is still
            // open.
            Assert.True(One.MovementData.JumpController.FallJumpAllowed);
            EngineLoop.Press(KeyCode.UpArrow);
            EngineLoop.Step();
            Assert.True(One.PhysicsData.Velocity.y > 10f);
            // A late jump uses the window up, so no second one is allowed.
            Assert.False(One.MovementData.JumpController.FallJumpAllowed);

            // Back on the ledge, then off it again; past the window there is no jump.
            ledge.SetActive(true);
            // Waiting for a full stop on the ledge gives the next fall a clean start.
            Assert.True(StepUntil(() => One.State.OnGround && One.PhysicsData.Velocity.y == 0f, 90));
            ledge.SetActive(false);
            // The window in 60-a-second steps, rounded up, plus 3. For example, a 0.1 s window
            // gives 6 + 3 = 9 steps.
            EngineLoop.Step(Mathf.CeilToInt(window * 60f) + 3);
            Assert.False(One.MovementData.JumpController.FallJumpAllowed);
            EngineLoop.Press(KeyCode.UpArrow);
            EngineLoop.Step();
            // The press gives no jump, so the player keeps falling.
            Assert.True(One.PhysicsData.Velocity.y < 0f);
            AssertNoExceptions();
        }

        [Fact]
        public void JumpModifierZoneWeakensTheJumpOfAFastPlayerOnly()
        {
            TestWorld.Fresh();
            Load("1.1", () =>
            {
                // The zone covers x 3 to 9 and y 0 to 4. It halves jumps made at over 4 units a
                // second.
                Zone zone = NewZone("Low Jump Zone", "jump", new Vector2(6f, 2f), new Vector2(6f, 4f));
                JumpModifierZone modifier = zone.gameObject.AddComponent<JumpModifierZone>();
                Serialized.Set(modifier, "jumpStrengthModifier", 0.5f);
                Serialized.Set(modifier, "thresholdVelocity", 4f);
            });
            StandardMovementParameters standard = One.MovementData.MovementParameters.standardMovement;
            float full = standard.JumpVelocity;

            // Running into the zone.
            EngineLoop.SetKey(KeyCode.RightArrow, true);
            Assert.True(StepUntil(() => One.Transform.position.x > 4f, 60));
            // The player is inside the zone and over the threshold when Up is pressed.
            Assert.True(One.PhysicsData.Velocity.x > 4f);
            EngineLoop.Press(KeyCode.UpArrow);
            EngineLoop.Step();
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            Assert.Equal(full * 0.5f, One.PhysicsData.Velocity.y, 3);

            // Standing still in the zone: a full jump.
            Assert.True(StepUntil(() => One.State.OnGround && Mathf.Abs(One.PhysicsData.Velocity.x) < 0.01f, 120));
            // x under 9 keeps the player inside the zone for the standing jump.
            Assert.True(One.Transform.position.x < 9f);
            EngineLoop.Step(10);
            EngineLoop.Press(KeyCode.UpArrow);
            EngineLoop.Step();
            // Standing still is under the threshold, so the jump is full strength.
            Assert.Equal(full, One.PhysicsData.Velocity.y, 3);
            AssertNoExceptions();
        }

        [Fact]
        public void AdjustedJumpTriggerLaunchesAnOffCentrePlayerOntoItsTarget()
        {
            TestWorld.Fresh();
            // A bouncy pad whose JumpTrigger corrects the course: wherever on the pad the player
            // lands, it reaches the point the plain jump from the pad's origin reaches at 0.5 s.
            Vector2 origin = new Vector2(10f, 0.5f);
            // With launch (6, 10) and 0.5 s, target = (10, 0.5) + (3, 5) + 0.125 × gravity = (13,
            // 5.5) + 0.125 × gravity.
            Vector2 launch = new Vector2(6f, 10f);
            const float targetTime = 0.5f;
            Load("1.1", () =>
            {
                GameObject pad = Block("Bouncy Pad", new Vector2(10f, 0.1f), new Vector2(3f, 0.2f));
                JumpTrigger jump = pad.AddComponent<JumpTrigger>();
                Serialized.Set(jump, "jumpVelocity", launch);
                Serialized.Set(jump, "forceIsolationTime", 1f);
                Serialized.Set(jump, "adjustCourse", true);
                Serialized.Set(jump, "jumpTargetTime", targetTime);
                // The offset is (0, 0.4) from the pad's own position.
                Serialized.Set(jump, "jumpOriginOffset", origin - new Vector2(10f, 0.1f));
                pad.AddComponent<BouncySurface>();
            });
            Vector2 gravity = One.PhysicsData.Gravity;
            Vector2 target = origin + launch * targetTime + 0.5f * gravity * targetTime * targetTime;

            // Dropped onto the pad 0.9 right of its origin, so the trigger must correct the
            // course.
            Place(One, new Vector2(10.9f, 2f));
            Assert.True(StepUntil(() => One.PhysicsData.Velocity.y > 5f, 60));
            // The launch sets StopForces on the player, with forceIsolationTime set to 1 s above.
            Assert.True(One.PhysicsData.StopForces);
            // Time is measured from the step on which the launch was first seen, so the check
            // lands about 0.5 s later.
            float start = Time.time;
            StepUntil(() => Time.time - start >= targetTime - 0.001f, 60);
            Vector2 reached = One.Transform.position;
            Assert.InRange((reached - target).magnitude, 0f, 0.3f);
            AssertNoExceptions();
        }
    }
}
