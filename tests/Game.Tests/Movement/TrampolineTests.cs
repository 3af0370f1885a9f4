/*
 * Tests the trampoline ability, which UnlockTrampoline grants after level 1.1 loads. Holding down
 * flattens player One, enables its trampoline collider and raises the activated event. When player
 * Two drops on it, Two is launched at TrampolineBounciness, and releasing down undoes all of this.
 * A second test checks that walking and jumping are blocked while flat and that flattening again
 * waits for a short delay.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.Movement
{
    // Trampoline
    public class TrampolineTests : MovementWorld
    {
        [Fact]
        public void DownFlattensIntoATrampolineThatBouncesThePartner()
        {
            TestWorld.Fresh();
            Load("1.1");
            // Down only flattens once the ability is unlocked.
            UnlockTrampoline();
            TrampolineController trampoline = One.MovementData.TrampolineController;
            int activated = 0;
            int deactivated = 0;
            float bounceSpeed = 0f;
            trampoline.TrampolineActivated.AddListener(() => activated++);
            trampoline.TrampolineDeactivated.AddListener(() => deactivated++);
            // Captures Two's vertical speed at the moment the force is applied, before gravity
            // changes it.
            Two.MovementData.TrampolineController.TrampolineForceApplied.AddListener(() => bounceSpeed = Two.PhysicsData.Velocity.y);

            EngineLoop.SetKey(KeyCode.DownArrow, true);
            EngineLoop.Step();
            Assert.True(One.State.Trampoline);
            Assert.True(One.PhysicsData.TrampolineCollider.enabled);
            Assert.Equal(1, activated);

            // Player two drops onto the flattened player one and is bounced back up.
            Place(Two, new Vector2(0f, 3f));
            // bounceSpeed stays 0 until the event fires.
            Assert.True(StepUntil(() => bounceSpeed != 0f, 60));
            Assert.Equal(Two.MovementData.MovementParameters.trampoline.TrampolineBounciness, bounceSpeed, 3);
            // Launched clearly higher than a normal jump would lift it.
            StandardMovementParameters standard = Two.MovementData.MovementParameters.standardMovement;
            // Peak height is v² / (2 × g × scale); for example, v 10, gravity -9.81 and scale 3
            // give 100 / 58.86 ≈ 1.70.
            float jumpHeight = standard.JumpVelocity * standard.JumpVelocity / (2f * -Physics2D.gravity.y * standard.GravityScale);
            float bounceY = Two.Transform.position.y;
            float top = bounceY;
            // 90 steps are used to record the highest point of the bounce.
            for (int i = 0; i < 90; i++)
            {
                EngineLoop.Step();
                top = Mathf.Max(top, Two.Transform.position.y);
            }
            // The message shows both heights if the check fails.
            Assert.True(top - bounceY > 1.5f * jumpHeight, "bounce " + (top - bounceY) + ", jump " + jumpHeight);

            EngineLoop.SetKey(KeyCode.DownArrow, false);
            EngineLoop.Step();
            Assert.False(One.State.Trampoline);
            Assert.False(One.PhysicsData.TrampolineCollider.enabled);
            Assert.Equal(1, deactivated);
            AssertNoExceptions();
        }

        [Fact]
        public void TheTrampolineStopsWalkingAndJumpingAndWaitsBeforeFlatteningAgain()
        {
            TestWorld.Fresh();
            Load("1.1");
            UnlockTrampoline();
            float startX = One.Transform.position.x;
            EngineLoop.SetKey(KeyCode.DownArrow, true);
            EngineLoop.SetKey(KeyCode.RightArrow, true);
            // Right is held for 20 steps while flat, to show that walking is blocked.
            EngineLoop.Step(20);
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            EngineLoop.Press(KeyCode.UpArrow);
            EngineLoop.Step(5);
            Assert.True(One.State.Trampoline);
            Assert.Equal(startX, One.Transform.position.x, 2);
            Assert.True(One.State.OnGround);
            Assert.Equal(0f, One.PhysicsData.Velocity.y, 2);

            // Released and pressed again within 0.2 s: still round.
            EngineLoop.SetKey(KeyCode.DownArrow, false);
            // After three steps the delay has not yet passed, so pressing again does not flatten.
            EngineLoop.Step(3);
            EngineLoop.SetKey(KeyCode.DownArrow, true);
            EngineLoop.Step();
            Assert.False(One.State.Trampoline);
            EngineLoop.SetKey(KeyCode.DownArrow, false);
            // After 15 more steps the wait is over, and the next press flattens again.
            EngineLoop.Step(15);
            EngineLoop.SetKey(KeyCode.DownArrow, true);
            EngineLoop.Step();
            Assert.True(One.State.Trampoline);
            EngineLoop.SetKey(KeyCode.DownArrow, false);
            AssertNoExceptions();
        }
    }
}
