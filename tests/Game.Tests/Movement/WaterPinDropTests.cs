/*
 * Tests the water pin drop, which holding down deep in water starts. LoadDeepWater adds water over
 * the start and unlocks the trampoline. JumpIntoTheWater then jumps player One in and checks that
 * it is not close to the surface. The tests cover driving down and releasing, leaving the water
 * with a single deactivation event, and the difference between shallow water and a trampoline
 * entering deep water.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.Movement
{
    // Water pin drop
    public class WaterPinDropTests : MovementWorld
    {
        [Fact]
        public void DownInDeepWaterDrivesThePlayerDownUntilReleased()
        {
            TestWorld.Fresh();
            LoadDeepWater();
            WaterPinDropController pinDrop = One.MovementData.WaterPinDropController;
            int activated = 0;
            int deactivated = 0;
            pinDrop.PinDropActivated.AddListener(() => activated++);
            pinDrop.PinDropDeactivated.AddListener(() => deactivated++);
            JumpIntoTheWater();

            EngineLoop.SetKey(KeyCode.DownArrow, true);
            EngineLoop.Step();
            Assert.True(One.State.WaterPinDrop);
            Assert.Equal(1, activated);
            // Driven down much harder than gravity alone.
            float speed = One.PhysicsData.Velocity.y;
            float time = Time.time;
            EngineLoop.Step(5);
            float acceleration = (One.PhysicsData.Velocity.y - speed) / (Time.time - time);
            // Gravity's y is negative, so this needs a downward pull 30% stronger than gravity;
            // with gravity -30 the result must be below -39.
            Assert.True(acceleration < 1.3f * One.PhysicsData.Gravity.y, acceleration.ToString());

            EngineLoop.SetKey(KeyCode.DownArrow, false);
            EngineLoop.Step();
            Assert.True(One.State.InWater);
            Assert.False(One.State.WaterPinDrop);
            Assert.Equal(1, deactivated);
            AssertNoExceptions();
        }

        [Fact]
        public void LeavingTheWaterEndsThePinDropAndSaysSo()
        {
            TestWorld.Fresh();
            LoadDeepWater();
            WaterPinDropController pinDrop = One.MovementData.WaterPinDropController;
            int deactivated = 0;
            pinDrop.PinDropDeactivated.AddListener(() => deactivated++);
            JumpIntoTheWater();

            // Held all the way down, out through the bottom of the water.
            EngineLoop.SetKey(KeyCode.DownArrow, true);
            EngineLoop.Step();
            Assert.True(One.State.WaterPinDrop);
            // Down stays held until the player drops out through the bottom, and one more step
            // gives the controller time to react.
            Assert.True(StepUntil(() => !One.State.InWater, 60));
            EngineLoop.Step();
            Assert.False(pinDrop.PinDropActive);
            Assert.Equal(1, deactivated);

            // Releasing down after the pin drop has already ended must not raise a second
            // deactivation.
            EngineLoop.SetKey(KeyCode.DownArrow, false);
            EngineLoop.Step();
            Assert.Equal(1, deactivated);
            AssertNoExceptions();
        }

        [Fact]
        public void NoPinDropNearTheSurfaceButATrampolineDeepInWaterBecomesOne()
        {
            TestWorld.Fresh();
            // Player one under deep water, player two under shallow water.
            Load("1.1", () =>
            {
                // The deep water spans x -1 to 4 and y 0.8 to 12; the shallow water spans x -5 to
                // -1 and y 0.8 to 3.
                Water(new Vector2(1.5f, 6.4f), new Vector2(5f, 11.2f));
                Water(new Vector2(-3f, 1.9f), new Vector2(4f, 2.2f));
            });
            UnlockTrampoline();

            // Player one flattens just after leaving the ground, before reaching the water.
            EngineLoop.Press(KeyCode.UpArrow);
            EngineLoop.Press(KeyCode.W);
            EngineLoop.Step();
            // One step into the jump, before the water is reached.
            EngineLoop.SetKey(KeyCode.DownArrow, true);
            EngineLoop.Step();
            Assert.True(One.State.Trampoline);
            Assert.False(One.State.InWater);
            // On entering deep water the trampoline must turn into a pin drop within 12 steps.
            Assert.True(StepUntil(() => One.State.WaterPinDrop, 12));
            Assert.False(One.State.Trampoline);

            Assert.True(StepUntil(() => Two.State.InWater, 10));
            EngineLoop.SetKey(KeyCode.S, true);
            EngineLoop.Step(6);
            // Close to the surface, holding down gives neither a pin drop nor a trampoline.
            Assert.True(Two.MovementData.WaterzoneState.CloseToSurface);
            Assert.False(Two.State.WaterPinDrop);
            Assert.False(Two.State.Trampoline);
            EngineLoop.SetKey(KeyCode.S, false);
            EngineLoop.SetKey(KeyCode.DownArrow, false);
            AssertNoExceptions();
        }

        /// <summary>
        /// Deep water over the start, its bottom just above the players' centres (y 0.8 to 12): a
        /// jump takes player one in, more than five units under the surface.
        /// </summary>
        private static void LoadDeepWater()
        {
            // The water spans x -4 to 4.
            Load("1.1", () => Water(new Vector2(0f, 6.4f), new Vector2(8f, 11.2f)));
            UnlockTrampoline();
        }

        private static void JumpIntoTheWater()
        {
            EngineLoop.Press(KeyCode.UpArrow);
            Assert.True(StepUntil(() => One.State.InWater, 10));
            EngineLoop.Step(3);
            Assert.False(One.MovementData.WaterzoneState.CloseToSurface);
        }
    }
}
