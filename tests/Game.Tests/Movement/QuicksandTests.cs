/*
 * Checks how quicksand added to level 1.1 behaves: sinking starts after a delay, the player then
 * sinks slowly and dies past a set depth, the up key struggles upward, and walking speed is
 * capped. Each test loads the level with a pit from Quicksand, whose only argument is the sink
 * delay. Each then places player One on the pit, steps the engine loop and asserts on state flags,
 * event counts and velocities.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Movement
{
    // Quicksand
    public class QuicksandTests : MovementWorld
    {
        [Fact]
        public void StandingInQuicksandSinksSlowlyAndKillsPastTheDepth()
        {
            TestWorld.Fresh();
            Load("1.1", () => Quicksand(0.3f));
            int sinks = 0;
            int deaths = 0;
            One.GameplayData.PlayerEvents.QuicksandSink.AddListener(() => sinks++);
            One.GameplayData.PlayerKilled.AddListener(() => deaths++);
            // x 10 is the pit's centre, and y 3.5 is half a unit above its top at y 3.
            Place(One, new Vector2(10f, 3.5f));
            EngineLoop.Step(3);
            Assert.True(One.State.OnQuicksand);
            Assert.False(One.State.SinkingInQuicksand);

            Assert.True(StepUntil(() => One.State.SinkingInQuicksand, 30));
            Assert.Equal(1, sinks);
            // The sand holds the fall back to a slow sink.
            EngineLoop.Step(30);
            Assert.True(One.Transform.position.y < 3.4f);
            // Downward, but far slower than a free fall would be after 30 steps.
            Assert.InRange(One.PhysicsData.Velocity.y, -3f, -0.5f);

            // Killed once the player is 1.5 below the surface (y 3).
            Assert.True(StepUntil(() => deaths > 0, 120));
            // 3 minus the kill depth of 1.5 gives y 1.5; the range reaches down to 1.3 to allow
            // for the last step's travel before the kill is seen.
            Assert.InRange(One.Transform.position.y, 1.3f, 1.5f);
            Assert.False(One.State.OnQuicksand);
            AssertNoExceptions();
        }

        [Fact]
        public void UpStrugglesUpOutOfTheSandWithoutAJumpEvent()
        {
            TestWorld.Fresh();
            // A short 0.1 s delay gets the player sinking quickly, so the struggle can be tested.
            Load("1.1", () => Quicksand(0.1f));
            int struggles = 0;
            int jumps = 0;
            One.GameplayData.PlayerEvents.QuicksandStruggle.AddListener(() => struggles++);
            One.MovementData.MovementEvents.PlayerJumped.AddListener(() => jumps++);
            Place(One, new Vector2(10f, 3.5f));
            Assert.True(StepUntil(() => One.State.SinkingInQuicksand, 30));
            EngineLoop.Step(10);

            EngineLoop.Press(KeyCode.UpArrow);
            EngineLoop.Step();
            // One step after the press, the vertical speed must equal QuicksandJumpVelocity to
            // three decimals, while the struggle event fires and PlayerJumped does not.
            Assert.Equal(One.MovementData.MovementParameters.standardMovement.QuicksandJumpVelocity, One.PhysicsData.Velocity.y, 3);
            Assert.Equal(1, struggles);
            Assert.Equal(0, jumps);
            AssertNoExceptions();
        }

        [Fact]
        public void WalkingOnQuicksandIsCappedAtTheQuicksandSpeed()
        {
            TestWorld.Fresh();
            // A 5 s delay keeps the player from sinking during the walk, so only the speed cap is
            // measured.
            Load("1.1", () => Quicksand(5f));
            StandardMovementParameters walk = One.MovementData.MovementParameters.standardMovement;
            // x 8.5 is near the pit's left edge at x 8, which leaves 3.5 units to walk right on
            // the sand.
            Place(One, new Vector2(8.5f, 3.5f));
            EngineLoop.Step(3);
            EngineLoop.SetKey(KeyCode.RightArrow, true);
            float fastest = 0f;
            for (int i = 0; i < 30; i++)
            {
                EngineLoop.Step();
                fastest = Mathf.Max(fastest, One.PhysicsData.Velocity.x);
            }
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            Assert.True(One.State.OnQuicksand);
            // The upper bound allows the speed to pass the cap by at most one fixed step's worth
            // of acceleration.
            Assert.InRange(fastest, walk.MaxQuicksandWalkingSpeed, walk.MaxQuicksandWalkingSpeed + walk.WalkingAccelerationRate * Time.fixedDeltaTime);
            AssertNoExceptions();
        }

        /// <summary>A quicksand pit 4 wide and 3 deep standing on the ground at x 10, top at y 3.</summary>
        private static Quicksand Quicksand(float startSinkTime)
        {
            // A centre at y 1.5 with height 3 puts the box from y 0 to 3 and from x 8 to 12.
            GameObject go = Block("Quicksand", new Vector2(10f, 1.5f), new Vector2(4f, 3f));
            go.AddComponent<MeshRenderer>().sharedMaterial = Resources.Load<Material>("Materials/Quicksand");
            go.AddComponent<MeshFilter>();
            Quicksand sand = go.AddComponent<Quicksand>();
            Serialized.Set(sand, "startSinkTime", startSinkTime);
            Serialized.Set(sand, "killSinkDistance", 1.5f);
            Serialized.Set(sand, "horizontalDrag", 0.2f);
            Serialized.Set(sand, "verticalDrag", 0.3f);
            return sand;
        }
    }
}
