/*
 * Exercises swimming and water zones in level 1.1 through MovementWorld's helpers. Each test calls
 * TestWorld.Fresh and then Load, whose callback builds the pool, triggers or crate and sets
 * private fields with Serialized.Set as the scene is built. The test then drives the shared
 * EngineLoop with held keys, presses and frame steps and asserts on the players One and Two, on
 * the WaterZone that Water returns, or on a floating body. Most tests end with AssertNoExceptions,
 * so nothing may have thrown during those frames.
 */
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Movement
{
    // Water
    public class WaterTests : MovementWorld
    {
        /// <summary>
        /// Both players start inside the pool that this level loads. The test checks three things:
        /// walking is slowed, an up press sets the vertical speed, and strokes fire PlayerWaterJump
        /// and never PlayerJumped.
        /// </summary>
        [Fact]
        public void UnderWaterTheWalkIsSlowAndUpSwimsUpAgainAfterItsCooldown()
        {
            TestWorld.Fresh();
            Load("1.1", () => Water(new Vector2(0f, 2f), new Vector2(8f, 4f)));
            WaterParameters water = One.MovementData.MovementParameters.water;
            int waterJumps = 0;
            int jumps = 0;
            // Counting both events tells a stroke apart from an ordinary jump. The last asserts
            // need two strokes and no ground jump.
            One.MovementData.MovementEvents.PlayerWaterJump.AddListener(() => waterJumps++);
            One.MovementData.MovementEvents.PlayerJumped.AddListener(() => jumps++);
            Assert.True(One.State.InWater);

            // Walking on the bottom pushes with WaterGroundAccelerationRate (half the dry rate):
            // after 10 frames a dry walk is past 4.
            EngineLoop.SetKey(KeyCode.RightArrow, true);
            EngineLoop.Step(10);
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            // A speed between 0.5 and 2 after ten held frames rules out both standing still and
            // the dry rate.
            Assert.InRange(One.PhysicsData.Velocity.x, 0.5f, 2f);
            // Twenty idle frames let the horizontal drift die down before the strokes.
            EngineLoop.Step(20);

            EngineLoop.Press(KeyCode.UpArrow);
            EngineLoop.Step();
            // Equality to three decimals means the stroke sets the vertical velocity to
            // WaterJumpHeight instead of adding to it.
            Assert.Equal(water.WaterJumpHeight, One.PhysicsData.Velocity.y, 3);
            // Within the cooldown a second press does nothing.
            EngineLoop.Press(KeyCode.UpArrow);
            EngineLoop.Step();
            // The press one frame after the first stroke is refused, but the press twelve frames
            // after it counts. That places the cooldown between those two times.
            Assert.Equal(1, waterJumps);

            // Past it the player strokes again, off the ground.
            EngineLoop.Step(10);
            // InAir shows the first stroke lifted the player off the bottom, so the second stroke
            // is tested mid-water.
            Assert.True(One.State.InAir);
            EngineLoop.Press(KeyCode.UpArrow);
            EngineLoop.Step();
            Assert.Equal(water.WaterJumpHeight, One.PhysicsData.Velocity.y, 3);
            Assert.Equal(2, waterJumps);
            // No ground jump fires under water, not even for the first press, which is made while
            // standing on the bottom.
            Assert.Equal(0, jumps);
            AssertNoExceptions();
        }

        /// <summary>
        /// Both players enter with the same downward speed of 4, and only their horizontal speed
        /// differs (10 against 2). So speed along the surface alone decides between skipping and
        /// going in.
        /// </summary>
        [Fact]
        public void AFastEntrySkipsOffTheSurfaceAndASlowOneGoesIn()
        {
            TestWorld.Fresh();
            Load("1.1", () => Water(new Vector2(15f, 1.5f), new Vector2(10f, 3f)));
            WaterParameters water = One.MovementData.MovementParameters.water;
            Place(One, new Vector2(11f, 3.6f));
            One.PhysicsData.SetVelocity(new Vector2(10f, -4f));
            Place(Two, new Vector2(16f, 3.6f));
            Two.PhysicsData.SetVelocity(new Vector2(2f, -4f));

            // Both must touch water within 20 frames. Two more steps give the bounce time to act.
            Assert.True(StepUntil(() => One.State.InWater && Two.State.InWater, 20));
            EngineLoop.Step(2);
            // Reflected off the surface, less BounceLostHorizontalVelocity of speed.
            Assert.True(One.PhysicsData.Velocity.y > 2f, One.PhysicsData.Velocity.ToString());
            // The allowance of half of BounceLostHorizontalVelocity only loosens the check. The
            // horizontal speed must still have fallen below the entry speed of 10.
            Assert.True(One.PhysicsData.Velocity.x < 10f - water.BounceLostHorizontalVelocity * 0.5f);
            // The slow entry is not reflected and goes on sinking faster than it entered.
            Assert.True(Two.PhysicsData.Velocity.y < -4f, Two.PhysicsData.Velocity.ToString());
            AssertNoExceptions();
        }

        [Fact]
        public void ATriggeredChangeWaterHeightRaisesTheWaterOverThePlayers()
        {
            TestWorld.Fresh();
            WaterZone pool = null;
            Load("1.1", () =>
            {
                // The pool starts as a thin sheet near the ground that does not reach the players,
                // as the InWater check below confirms.
                pool = Water(new Vector2(0f, 0.1f), new Vector2(10f, 0.2f));
                Serialized.Set(pool, "changeHeightSpeed", 4f);
                // The list has a single entry whose Index is 1, and the responder below asks for
                // record 1. For the water to reach 3, the record must be found by its Index and
                // not by its list position.
                Serialized.Set(pool, "waterHeights", new List<WaterZone.WaterHeightRecord>
                {
                    new WaterZone.WaterHeightRecord { Index = 1, Height = 3f },
                });

                // Walking through the trigger raises the water to record 1.
                GameObject trigger = new GameObject("Flood Trigger");
                // The box is one unit wide and two tall around x 3, in the players' path to the
                // right.
                trigger.transform.position = new Vector2(3f, 1f);
                BoxCollider2D box = trigger.AddComponent<BoxCollider2D>();
                box.isTrigger = true;
                box.size = new Vector2(1f, 2f);
                AreaTriggerComponent area = trigger.AddComponent<AreaTriggerComponent>();
                ChangeWaterHeight rise = ScriptableObject.CreateInstance<ChangeWaterHeight>();
                Serialized.Set(rise, "waterZone", pool);
                Serialized.Set(rise, "heightRecordIndex", 1);
                EventResponseManager responses = trigger.AddComponent<EventResponseManager>();
                // The wrapper binds the area's TriggerEnterEvent to the ChangeWaterHeight asset,
                // so walking into the box runs its handler.
                Serialized.Set(responses, "responses", new List<EventResponseWrapper>
                {
                    new EventResponseWrapper(area, "TriggerEnterEvent", rise),
                });
            });
            Assert.False(One.State.InWater);

            EngineLoop.SetKey(KeyCode.RightArrow, true);
            // The rise must start within 60 frames of walking right, which is when a player
            // reaches the trigger.
            Assert.True(StepUntil(() => pool.WaterRising, 60));
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            Assert.True(StepUntil(() => !pool.WaterRising, 150));
            // CurrentHeight and WaterSurfaceY both end near the record's 3, so the height is the
            // surface's world y and not the depth of the box.
            Assert.InRange(pool.CurrentHeight, 2.9f, 3.1f);
            Assert.InRange(pool.WaterSurfaceY, 2.9f, 3.1f);
            // One more step lets both players' water state catch up with the raised surface.
            EngineLoop.Step();
            Assert.True(One.State.InWater);
            Assert.True(Two.State.InWater);

            // With no height record the water goes to the new height the responder holds.
            ChangeWaterHeight lower = ScriptableObject.CreateInstance<ChangeWaterHeight>();
            Serialized.Set(lower, "waterZone", pool);
            Serialized.Set(lower, "newHeight", 1f);
            // The handler is called directly with null arguments, with no trigger involved, to
            // reach the branch that uses newHeight.
            lower.HandleEvent(null, null);
            Assert.True(StepUntil(() => !pool.WaterFalling, 150));
            Assert.InRange(pool.CurrentHeight, 0.9f, 1.1f);
            AssertNoExceptions();
        }

        /// <summary>
        /// With easeHeightChange off, the change is linear. Reversing it mid-rise must continue
        /// from the current height instead of jumping to either target.
        /// </summary>
        [Fact]
        public void LinearWaterToldToFallWhileRisingSinksAtItsOwnSpeed()
        {
            TestWorld.Fresh();
            WaterZone pool = null;
            Load("1.1", () =>
            {
                pool = Water(new Vector2(15f, 0.5f), new Vector2(10f, 1f));
                Serialized.Set(pool, "easeHeightChange", false);
                Serialized.Set(pool, "changeHeightSpeed", 2f);
            });
            // The pool is driven through ChangeWaterHeight directly. The rise runs for 30 frames
            // before the fall is requested.
            pool.ChangeWaterHeight(4f);
            EngineLoop.Step(30);
            pool.ChangeWaterHeight(1f);
            EngineLoop.Step();
            // One frame after the reversal, the height must lie between 1.5 and 2.1: partway up,
            // not snapped to 4 and not yet at 1.
            Assert.InRange(pool.CurrentHeight, 1.5f, 2.1f);
            // The fall must finish within 60 frames and settle on 1.
            Assert.True(StepUntil(() => !pool.WaterFalling, 60));
            Assert.InRange(pool.CurrentHeight, 0.9f, 1.1f);
            AssertNoExceptions();
        }

        [Fact]
        public void APolygonPoolTakesThePlayersInAsABoxPoolDoes()
        {
            TestWorld.Fresh();
            WaterZone pool = null;
            Load("1.1", () =>
            {
                GameObject go = new GameObject("Polygon Water");
                // The pool is built by hand with the Water layer and a Zone in group "water"
                // beside the WaterZone, so it takes no help from the Water helper.
                go.layer = LayerMask.NameToLayer("Water");
                go.transform.position = new Vector2(0f, 2f);
                // The local points run from y -2 to 2 around position y 2, so the widest, top edge
                // sits at world y 4. WaterSurfaceY must report that value.
                go.AddComponent<PolygonCollider2D>().points = new[]
                {
                    new Vector2(-5f, -2f), new Vector2(5f, -2f), new Vector2(6f, 2f), new Vector2(-6f, 2f),
                };
                Serialized.Set(go.AddComponent<Zone>(), "zoneGroup", "water");
                pool = go.AddComponent<WaterZone>();
            });
            Assert.True(One.State.InWater);
            // The player's water state must record this polygon pool as the zone it is in.
            Assert.Same(pool, One.MovementData.WaterzoneState.LastWaterZone);
            Assert.Equal(4f, pool.WaterSurfaceY, 3);
            AssertNoExceptions();
        }

        [Fact]
        public void ABuoyantCrateFloatsUpAndSettlesBelowTheSurface()
        {
            TestWorld.Fresh();
            BuoyantObject crate = null;
            Load("1.1", () =>
            {
                Water(new Vector2(15f, 2f), new Vector2(10f, 4f));
                GameObject go = new GameObject("Crate");
                go.transform.position = new Vector2(15f, 0.5f);
                // The crate gets a physics body, a collider and a renderer beside BuoyantObject.
                go.AddComponent<Rigidbody2D>();
                go.AddComponent<BoxCollider2D>();
                go.AddComponent<SpriteRenderer>();
                crate = go.AddComponent<BuoyantObject>();
                Serialized.Set(crate, "buoyancy", 20f);
                Serialized.Set(crate, "drag", 4f);
            });
            // Force 20 per unit of depth against gravity 9.81: it floats about half a unit under.
            EngineLoop.Step(150);
            // A depth of 9.81 / 20, about 0.49, under a surface near 4 puts the crate near 3.5,
            // which is the middle of the accepted range.
            Assert.InRange(crate.transform.position.y, 3.3f, 3.7f);
            // By now a drag of 4 must have damped the bobbing to under 0.3 either way.
            Assert.InRange(crate.Body.velocity.y, -0.3f, 0.3f);
            AssertNoExceptions();
        }

        [Fact]
        public void MergedInWaterTheArrowsTurnThePairAndUpJumpsBothTowardThePartner()
        {
            TestWorld.Fresh();
            Load("1.1", () => Water(new Vector2(0f, 3f), new Vector2(12f, 6f)));
            EngineLoop.Press(KeyCode.Space);
            // Space merges the pair in water. Ten more frames let the merged water controller
            // switch its snake mode on.
            Assert.True(StepUntil(() => PlayerInfo.Instance.PlayersMerged, 60));
            EngineLoop.Step(10);
            Assert.True(PlayerInfo.Instance.MergedWaterController.WaterSnakeActive);

            // Player one is right of player two: the pair turns about its middle.
            Assert.True(One.Transform.position.x > Two.Transform.position.x);
            // Six frames of the right arrow must leave player one, on the right, moving down
            // relative to player two by more than 1.
            EngineLoop.SetKey(KeyCode.RightArrow, true);
            EngineLoop.Step(6);
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            Assert.True(One.PhysicsData.Velocity.y < Two.PhysicsData.Velocity.y - 1f,
                One.PhysicsData.Velocity + " " + Two.PhysicsData.Velocity);

            // Thirty frames let the turn play out before the stroke is measured.
            EngineLoop.Step(30);
            Vector2 towardTwo = (Vector2)(Two.Transform.position - One.Transform.position);
            Vector2 oneBefore = One.PhysicsData.Velocity;
            Vector2 twoBefore = Two.PhysicsData.Velocity;
            EngineLoop.Press(KeyCode.UpArrow);
            EngineLoop.Step();
            // Subtracting the velocities from just before the press isolates what the single up
            // press added.
            Vector2 oneKick = One.PhysicsData.Velocity - oneBefore;
            Vector2 twoKick = Two.PhysicsData.Velocity - twoBefore;
            // Both changes are projected on the same unit vector from player one toward player
            // two, and each must exceed 20 along it.
            Assert.True(Vector2.Dot(oneKick, towardTwo.normalized) > 20f, oneKick.ToString());
            Assert.True(Vector2.Dot(twoKick, towardTwo.normalized) > 20f, twoKick.ToString());
            AssertNoExceptions();
        }
    }
}
