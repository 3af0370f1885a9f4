/*
 * Tests flinging off a sticky wall. Player one jumps into the wall, holds an arrow to aim, and
 * letting go fires the fling, raising both FlingController.PlayerFlung and
 * MovementEvents.PlayerFlinged. The tests also check that arrows aim only while the player is
 * stuck, that CancelFlingCommand drops an aim without firing, and that a fling just after sticking
 * is refused. AimLine reads the aimer's private line by reflection so the drawn path can be
 * checked.
 */
using System.Reflection;
using Host;
using UnityEngine;
using Vectrosity;
using Xunit;

namespace Game.Tests.Movement
{
    // Fling
    public class FlingTests : MovementWorld
    {
        [Fact]
        public void StuckToAWallUpAimsWithALineAndLettingGoFlingsThePlayer()
        {
            TestWorld.Fresh();
            FlingAimerComponent aimer = null;
            Load("1.1", () =>
            {
                StickyWall(new Vector2(3f, 3f));
                // The player prefab's aimer.
                aimer = GameObject.Find("PlayerOne").AddComponent<FlingAimerComponent>();
                // The aimer's serialized line settings are set inside the Load setup, before the
                // level starts stepping.
                Serialized.Set(aimer, "LineLength", 1f);
                Serialized.Set(aimer, "LineThickness", 0.2f);
            });
            int flung = 0;
            int flinged = 0;
            // Both counters are hooked up after Load, so they count only this test's flings.
            One.MovementData.FlingController.PlayerFlung.AddListener(() => flung++);
            One.MovementData.MovementEvents.PlayerFlinged.AddListener(() => flinged++);
            JumpIntoTheWall();

            EngineLoop.SetKey(KeyCode.UpArrow, true);
            EngineLoop.Step(10);
            Assert.True(One.State.AimingFling);
            Assert.True(One.State.Stuck);
            // The aim line follows the fling's path from the player, upwards.
            VectorLine line = AimLine(aimer);
            Assert.NotNull(line);
            // The line starts at the player's x, and its ninth point lies more than a unit above
            // the player, so it traces an upward path. The line needs at least nine points.
            Assert.Equal(One.Transform.position.x, line.points3[0].x, 3);
            Assert.True(line.points3[8].y > One.Transform.position.y + 1f);

            EngineLoop.SetKey(KeyCode.UpArrow, false);
            EngineLoop.Step();
            Assert.False(One.State.Stuck);
            Assert.False(One.State.AimingFling);
            // The release gives an upward speed of at least 15 and at most the tuned FlingForce.
            Assert.InRange(One.PhysicsData.Velocity.y, 15f, One.MovementData.MovementParameters.standardMovement.FlingForce);
            Assert.Equal(1, flung);
            Assert.Equal(1, flinged);
            EngineLoop.Step();
            // One step after the fling the aimer holds no line.
            Assert.Null(AimLine(aimer));
            AssertNoExceptions();
        }

        [Fact]
        public void ArrowsAimOnlyWhileStuckAndACancelledAimDoesNotFire()
        {
            TestWorld.Fresh();
            Load("1.1", () => StickyWall(new Vector2(3f, 3f)));
            // Not stuck: Up is a plain jump.
            EngineLoop.Press(KeyCode.UpArrow);
            EngineLoop.Step();
            Assert.False(One.State.AimingFling);
            // Waiting for a full stop on the ground means the next jump starts from rest.
            Assert.True(StepUntil(() => One.State.OnGround && One.PhysicsData.Velocity.y == 0f, 90));
            EngineLoop.Step(10);

            JumpIntoTheWall();
            EngineLoop.SetKey(KeyCode.LeftArrow, true);
            EngineLoop.Step(10);
            Assert.True(One.State.AimingFling);
            // Cancel (the pads' B button) drops the aim; letting go then flings nothing.
            new CommandHandler(One).HandleCommand(new CancelFlingCommand());
            Assert.False(One.State.AimingFling);
            EngineLoop.SetKey(KeyCode.LeftArrow, false);
            EngineLoop.Step(5);
            // Still stuck after the arrow is let go shows that no fling fired.
            Assert.True(One.State.Stuck);
            AssertNoExceptions();
        }

        [Fact]
        public void AFlingRightAfterStickingIsRefusedByTheCooldown()
        {
            TestWorld.Fresh();
            Load("1.1", () => StickyWall(new Vector2(3f, 3f)));
            int flung = 0;
            One.MovementData.FlingController.PlayerFlung.AddListener(() => flung++);
            JumpIntoTheWall();

            // Aimed and let go within StuckFlingCooldown (0.1 s) of sticking.
            EngineLoop.Press(KeyCode.LeftArrow);
            EngineLoop.Step();
            Assert.True(One.State.AimingFling);
            EngineLoop.Step();
            Assert.True(One.State.Stuck);
            Assert.False(One.State.AimingFling);
            Assert.Equal(0, flung);

            // Holding for 10 steps at 60 a second passes the 0.1 s cooldown, so this release
            // flings the player left.
            EngineLoop.SetKey(KeyCode.LeftArrow, true);
            EngineLoop.Step(10);
            EngineLoop.SetKey(KeyCode.LeftArrow, false);
            EngineLoop.Step();
            Assert.Equal(1, flung);
            Assert.True(One.PhysicsData.Velocity.x < -10f);
            AssertNoExceptions();
        }

        /// <summary>Player one jumps right onto the sticky wall and sticks there, off the ground.</summary>
        private static void JumpIntoTheWall()
        {
            EngineLoop.SetKey(KeyCode.RightArrow, true);
            EngineLoop.Press(KeyCode.UpArrow);
            // Holding right while jumping carries the player into the wall at (3, 3). It must
            // stick within 60 steps.
            Assert.True(StepUntil(() => One.State.Stuck, 60));
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            Assert.True(One.State.InAir);
        }

        /// <summary>The line the aimer draws (null when none is shown).</summary>
        private static VectorLine AimLine(FlingAimerComponent component)
        {
            // GetField returns null for a missing field, so a renamed aimer or aimLine field makes
            // GetValue throw here.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            object aimer = typeof(FlingAimerComponent).GetField("aimer", flags).GetValue(component);
            return (VectorLine)typeof(FlingAimer).GetField("aimLine", flags).GetValue(aimer);
        }
    }
}
