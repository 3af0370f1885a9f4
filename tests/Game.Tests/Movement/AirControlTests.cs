using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Movement
{
    // Air control, float, air emitters
    public class AirControlTests : MovementWorld
    {
        [Fact]
        public void ArrowsSteerInTheAirUpToTheAirWalkSpeed()
        {
            TestWorld.Fresh();
            Load("1.1");
            AirControlParameters air = One.MovementData.MovementParameters.airControl;
            EngineLoop.Press(KeyCode.UpArrow);
            EngineLoop.Step(3);
            Assert.True(One.State.InAir);

            EngineLoop.SetKey(KeyCode.RightArrow, true);
            float fastest = 0f;
            for (int i = 0; i < 40 && One.State.InAir; i++)
            {
                EngineLoop.Step();
                fastest = Mathf.Max(fastest, One.PhysicsData.Velocity.x);
            }
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            Assert.InRange(fastest, air.MaxAirWalkSpeed - 0.5f, air.MaxAirWalkSpeed + air.AirAccelerationRate * Time.fixedDeltaTime);
            Assert.True(One.Transform.position.x > 3f);
            AssertNoExceptions();
        }

        [Fact]
        public void TrampolineInAnAirEmitterFloatsAndSteersFaster()
        {
            TestWorld.Fresh();
            Load("1.1", () => AirEmitter(new Vector2(0f, 4f), new Vector2(6f, 8f), new Vector2(0f, 60f), 3f));
            UnlockTrampoline();
            // The emitter lifts the player off the ground.
            Assert.True(StepUntil(() => One.Transform.position.y > 3f, 120));
            Assert.True(One.State.InAirEmitter);

            EngineLoop.SetKey(KeyCode.DownArrow, true);
            EngineLoop.SetKey(KeyCode.RightArrow, true);
            EngineLoop.Step(10);
            Assert.True(One.State.Floating);
            // Float acceleration (60) beats air control (25): over these steps air control would
            // not reach 4.
            Assert.True(One.PhysicsData.Velocity.x > 5f, One.PhysicsData.Velocity.ToString());
            Assert.True(One.PhysicsData.Velocity.magnitude <= One.MovementData.MovementParameters.floatControl.MaxFloatSpeed + 1.3f);
            EngineLoop.SetKey(KeyCode.DownArrow, false);
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            AssertNoExceptions();
        }

        [Fact]
        public void ForcePushZonePushesUpToItsMaxSpeedAndNeedsLineOfSight()
        {
            TestWorld.Fresh();
            Load("1.1", () =>
            {
                AirEmitter(new Vector2(0f, 4f), new Vector2(2f, 8f), new Vector2(0f, 60f), 3f);
                // A second emitter whose origin is behind a wall.
                AirEmitter(new Vector2(-3f, 4f), new Vector2(2f, 8f), new Vector2(0f, 60f), 3f);
                Block("Wall Over Player Two", new Vector2(-3f, 1.5f), new Vector2(2f, 0.2f));
                GameObject.Find("PlayerTwo").transform.position = new Vector3(-3f, 0.5f, 0f);
            });
            float fastest = 0f;
            for (int i = 0; i < 60; i++)
            {
                EngineLoop.Step();
                fastest = Mathf.Max(fastest, One.PhysicsData.Velocity.y);
            }
            Assert.True(One.Transform.position.y > 2f);
            // No push while the speed is past the cap. The zone pushes each frame, so up to two
            // frames' pushes can land in one physics step.
            Assert.InRange(fastest, 3f, 3f + 2f * 60f * Time.fixedDeltaTime);
            Assert.Equal(LevelScene.GroundTop + 0.5f, Two.Transform.position.y, 2);
            AssertNoExceptions();
        }

        [Fact]
        public void AnAirColliderAtThePlayersHeightPushesThemWithoutLaunchingThem()
        {
            TestWorld.Fresh();
            Load("1.1", () =>
            {
                Zone zone = NewZone("Air Collider", "AirCollider", LevelScene.PlayerOneStart, new Vector2(2f, 4f));
                Serialized.Set(zone.gameObject.AddComponent<AirColliderComponent>(), "activated", true);
            });
            EngineLoop.Step(30);
            // A push of four times windForce (1) does not lift the player off the ground.
            Assert.InRange(One.Transform.position.y, LevelScene.GroundTop + 0.4f, LevelScene.GroundTop + 0.6f);
            Assert.InRange(One.PhysicsData.Velocity.magnitude, 0f, 1f);
            AssertNoExceptions();
        }

        /// <summary>An air emitter: a zone of group "AirEmitter" with a ForcePushZone pushing from its centre.</summary>
        private static ForcePushZone AirEmitter(Vector2 center, Vector2 size, Vector2 force, float maxSpeed)
        {
            Zone zone = NewZone("Air Emitter", "AirEmitter", center, size);
            ForcePushZone push = zone.gameObject.AddComponent<ForcePushZone>();
            Serialized.Set(push, "force", force);
            Serialized.Set(push, "maxSpeed", maxSpeed);
            Serialized.Set(push, "activated", true);
            return push;
        }
    }
}
