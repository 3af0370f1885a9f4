/*
 * Checks the slingshot podium. Player one walking in is held in its cup, merging primes it, player
 * two pulling away charges it, and letting go launches both players. CreatePodium builds the
 * podium in the scene callback with fixed settings, and WalkInAndMerge brings each test to the
 * Primed state. The tests then drive keys and read the shared SlingshotController from
 * PlayerInfo.Instance. Its states pass from Inactive to Primed, Charging and Contracting and back
 * to Inactive. Its PlayersSlingshot and ChargeInterrupted events are counted or used to capture
 * launch velocities.
 */
using System.Reflection;
using Host;
using UnityEngine;
using Vectrosity;
using Xunit;

namespace Game.Tests.Players
{
    // Slingshot podium
    public class SlingshotTests
    {
        /// <summary>
        /// This is the podium's base. With the lock position (0, 0.5), the held player sits at (3,
        /// 0.5).
        /// </summary>
        private static readonly Vector2 PodiumPosition = new Vector2(3f, 0f);
        /// <summary>
        /// The length of this vector, 15 times the square root of 2 (about 21.21), is the podium's
        /// full launch speed that the launch tests compare against.
        /// </summary>
        private static readonly Vector2 JumpVelocity = new Vector2(15f, 15f);

        private static PlayerData One
        {
            get { return PlayerLevel.One; }
        }

        private static PlayerData Two
        {
            get { return PlayerLevel.Two; }
        }

        private static SlingshotController Slingshot
        {
            get { return PlayerInfo.Instance.SlingshotController; }
        }

        /// <summary>
        /// An aiming podium as a level places one: trigger box, JumpTrigger, CollisionDisabler,
        /// SlingshotPodium (shoots right); a 6-unit stretch is full strength, 0.5 s charges it.
        /// </summary>
        private static SlingshotPodium CreatePodium()
        {
            GameObject go = new GameObject("Slingshot Podium");
            go.transform.position = PodiumPosition;
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(2f, 2f);
            // A 2 by 2 box raised by an offset of 1 covers x 2 to 4 and y 0 to 2 around the base.
            box.offset = new Vector2(0f, 1f);
            JumpTrigger jump = go.AddComponent<JumpTrigger>();
            Serialized.Set(jump, "jumpVelocity", JumpVelocity);
            Serialized.Set(jump, "forceIsolationTime", 0.5f);
            go.AddComponent<CollisionDisabler>();
            SlingshotPodium podium = go.AddComponent<SlingshotPodium>();
            SlingshotController.SlingshotPodiumSettings settings = new SlingshotController.SlingshotPodiumSettings();
            settings.AllowAim = true;
            settings.Direction = SlingshotController.SlingshotPodiumSettings.ShootDirection.Right;
            settings.MinimumSlingshotStrength = 0.2f;
            settings.MinActivateDistance = 3.5f;
            // The launch tests go past this 6-unit stretch (a player distance above 6.2) so the
            // strength is at its cap.
            settings.MaxStrengthDistance = 6f;
            settings.ChargeTime = 0.5f;
            settings.ChainSlingshotStrength = 1f;
            settings.ContractingSlingshotActivateDistance = 1.5f;
            settings.SlingshotContractStrength = 8f;
            Serialized.Set(podium, "slingshotSettings", settings);
            Serialized.Set(podium, "lockDistance", 1f);
            Serialized.Set(podium, "lockPosition", new Vector2(0f, 0.5f));
            return podium;
        }

        /// <summary>Player one walks right into the podium, then merges with player two.</summary>
        private static void WalkInAndMerge()
        {
            EngineLoop.SetKey(KeyCode.RightArrow, true);
            // Right is held until the controller has an aiming player, failing the test if that
            // takes more than 120 frames.
            Assert.True(PlayerLevel.StepUntil(() => Slingshot.AimingPlayer != null, 120));
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            Assert.Same(One, Slingshot.AimingPlayer);
            // The held player is placed exactly at the base plus the lock position, (3, 0.5).
            Assert.Equal(PodiumPosition + new Vector2(0f, 0.5f), (Vector2)One.Transform.position);
            Assert.Equal(SlingshotController.SlingshotState.Inactive, Slingshot.CurrentState);
            // Ten frames pass before Space merges the players, which must bring the slingshot to
            // Primed within 30 frames.
            EngineLoop.Step(10);
            EngineLoop.Press(KeyCode.Space);
            Assert.True(PlayerLevel.StepUntil(() => Slingshot.CurrentState == SlingshotController.SlingshotState.Primed, 30));
        }

        [Fact]
        public void PulledBackAndLetGoThePodiumFlingsBothPlayersAlongTheAim()
        {
            TestWorld.Fresh();
            using PlayerLevel level = PlayerLevel.Load(() => CreatePodium());
            Vector2 oneLaunch = Vector2.zero;
            Vector2 twoLaunch = Vector2.zero;
            // The listener copies both velocities at the moment of launch, before gravity or
            // collisions change them.
            Slingshot.PlayersSlingshot.AddListener(() =>
            {
                oneLaunch = One.PhysicsData.Velocity;
                twoLaunch = Two.PhysicsData.Velocity;
            });
            WalkInAndMerge();

            // Player two pulls back past the full-strength stretch and holds until charged.
            EngineLoop.SetKey(KeyCode.A, true);
            // A moves player two left, away from the podium, and the stretch starts the charge.
            Assert.True(PlayerLevel.StepUntil(() => Slingshot.CurrentState == SlingshotController.SlingshotState.Charging, 60));
            // A distance above 6.2 is past the 6-unit MaxStrengthDistance, so the launch is both
            // fully charged in time and at the stretch cap.
            Assert.True(PlayerLevel.StepUntil(() => Slingshot.FullyCharged && PlayerInfo.Instance.PlayerDistance > 6.2f, 90));

            // Player one aims straight ahead; player two lets go and the chain pulls them together.
            EngineLoop.SetKey(KeyCode.RightArrow, true);
            EngineLoop.SetKey(KeyCode.A, false);
            // Two frames after player two lets go, the chain is already contracting.
            EngineLoop.Step(2);
            Assert.Equal(SlingshotController.SlingshotState.Contracting, Slingshot.CurrentState);
            Assert.True(PlayerLevel.StepUntil(() => oneLaunch != Vector2.zero, 300));
            EngineLoop.SetKey(KeyCode.RightArrow, false);

            Assert.Equal(SlingshotController.SlingshotState.Inactive, Slingshot.CurrentState);
            Assert.Null(Slingshot.AimingPlayer);
            Assert.False(PlayerInfo.Instance.PlayersMerged);
            // Both players get the same velocity, flat and to the right, even though JumpVelocity
            // points 45 degrees up.
            Assert.Equal(oneLaunch, twoLaunch);
            Assert.Equal(0f, oneLaunch.y, 3);
            Assert.True(oneLaunch.x > 0f);
            // Stretched past MaxStrengthDistance, the launch has the podium's full speed.
            Assert.Equal(JumpVelocity.magnitude, oneLaunch.magnitude, 1);
            level.AssertNoExceptions();
        }

        [Fact]
        public void AimingBackAgainstThePodiumStillFlingsThePlayersStraightAheadAtFullSpeed()
        {
            TestWorld.Fresh();
            using PlayerLevel level = PlayerLevel.Load(() => CreatePodium());
            Vector2 launch = Vector2.zero;
            Slingshot.PlayersSlingshot.AddListener(() => launch = One.PhysicsData.Velocity);
            WalkInAndMerge();

            EngineLoop.SetKey(KeyCode.A, true);
            Assert.True(PlayerLevel.StepUntil(() => Slingshot.FullyCharged && PlayerInfo.Instance.PlayerDistance > 6.2f, 150));
            // Left aims player one back, against the podium's rightward direction.
            EngineLoop.SetKey(KeyCode.LeftArrow, true);
            EngineLoop.SetKey(KeyCode.A, false);
            Assert.True(PlayerLevel.StepUntil(() => launch != Vector2.zero, 300));
            EngineLoop.SetKey(KeyCode.LeftArrow, false);

            // The x part alone equals the full speed of about 21.21, so the whole launch goes
            // straight to the right.
            Assert.Equal(JumpVelocity.magnitude, launch.x, 1);
            Assert.Equal(0f, launch.y, 3);
            level.AssertNoExceptions();
        }

        [Fact]
        public void WhenBothPlayersReachThePodiumTogetherItHoldsPlayerOneAndLeavesPlayerTwoFree()
        {
            TestWorld.Fresh();
            SlingshotPodium podium = null;
            using PlayerLevel level = PlayerLevel.Load(() =>
            {
                podium = CreatePodium();
                // With the podium moved to x -1.25 and a wider lock distance of 1.5, the test
                // needs no walking: it checks the hold straight after loading.
                podium.transform.position = new Vector2(-1.25f, 0f);
                Serialized.Set(podium, "lockDistance", 1.5f);
            });

            Assert.Same(One, podium.HoldingPlayer);
            // Only player one is held; player two's position is not locked.
            Assert.False(Two.PhysicsData.PositionLocked);
            level.AssertNoExceptions();
        }

        [Fact]
        public void LettingGoBeforeTheChargeIsFullOrSplittingStopsTheCharge()
        {
            TestWorld.Fresh();
            using PlayerLevel level = PlayerLevel.Load(() => CreatePodium());
            int interrupted = 0;
            Slingshot.ChargeInterrupted.AddListener(() => interrupted++);
            WalkInAndMerge();

            EngineLoop.SetKey(KeyCode.A, true);
            Assert.True(PlayerLevel.StepUntil(() => Slingshot.CurrentState == SlingshotController.SlingshotState.Charging, 60));
            // Letting go while still charging drops back to Primed instead of launching, and fires
            // ChargeInterrupted once.
            EngineLoop.SetKey(KeyCode.A, false);
            Assert.True(PlayerLevel.StepUntil(() => Slingshot.CurrentState != SlingshotController.SlingshotState.Charging, 20));
            Assert.Equal(SlingshotController.SlingshotState.Primed, Slingshot.CurrentState);
            Assert.False(Slingshot.FullyCharged);
            Assert.Equal(1, interrupted);

            EngineLoop.Step(30);
            EngineLoop.SetKey(KeyCode.A, true);
            Assert.True(PlayerLevel.StepUntil(() => Slingshot.CurrentState == SlingshotController.SlingshotState.Charging, 60));
            // F splits the players mid-charge. The slingshot goes to Inactive and fires
            // ChargeInterrupted a second time, while player one stays the aiming player.
            EngineLoop.Press(KeyCode.F);
            EngineLoop.Step(2);
            EngineLoop.SetKey(KeyCode.A, false);
            Assert.False(PlayerInfo.Instance.PlayersMerged);
            Assert.Equal(SlingshotController.SlingshotState.Inactive, Slingshot.CurrentState);
            Assert.Equal(2, interrupted);
            Assert.Same(One, Slingshot.AimingPlayer);
            level.AssertNoExceptions();
        }

        [Fact]
        public void JumpingOutOfTheCupFreesThePlayerWhileThePartnersMergedJumpLeavesThemIn()
        {
            TestWorld.Fresh();
            SlingshotPodium podium = null;
            using PlayerLevel level = PlayerLevel.Load(() => podium = CreatePodium());
            WalkInAndMerge();
            EngineLoop.Step(20);

            // Merged, player two's jump does not lift the player in the cup.
            EngineLoop.Press(KeyCode.W);
            // W is player two's jump. It lifts player two above 1, while player one stays at the
            // lock height of 0.5.
            EngineLoop.Step(10);
            Assert.True(Two.Transform.position.y > 1f);
            Assert.Same(One, podium.HoldingPlayer);
            Assert.Equal(0.5f, One.Transform.position.y, 3);
            // Forty frames let player two land before player one jumps.
            EngineLoop.Step(40);

            // Player one's own jump leaves the cup, splits the players, and the cup does not grab
            // them again as they fall back into it.
            EngineLoop.Press(KeyCode.UpArrow);
            // Two frames after player one's jump, the cup has let go and the merge is split.
            EngineLoop.Step(2);
            Assert.Null(podium.HoldingPlayer);
            Assert.False(PlayerInfo.Instance.PlayersMerged);
            Assert.True(One.PhysicsData.Velocity.y > 5f);
            // After 20 more frames, as the player falls back, the cup still holds no one.
            EngineLoop.Step(20);
            Assert.Null(podium.HoldingPlayer);
            level.AssertNoExceptions();
        }

        [Fact]
        public void ThePrimedAimerDrawsTheLaunchArcFromThePodium()
        {
            TestWorld.Fresh();
            SlingshotAimer aimer = null;
            using PlayerLevel level = PlayerLevel.Load(() =>
            {
                CreatePodium();
                aimer = new GameObject("Slingshot Aimer").AddComponent<SlingshotAimer>();
                Serialized.Set(aimer, "aimLineTimesteps", 0.05f);
                Serialized.Set(aimer, "aimLineLength", 1f);
                Serialized.Set(aimer, "aimLineStartingThickness", 4f);
            });
            WalkInAndMerge();
            EngineLoop.Step(2);

            // The line is a private field, so reflection reads it to check its points.
            VectorLine line = (VectorLine)typeof(SlingshotAimer).GetField("aimLine", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(aimer);
            // aimLineLength 1 divided by aimLineTimesteps 0.05 gives the 20 points.
            Assert.Equal(20, line.points3.Count);
            // The arc starts 0.8 above the podium's base, at (3, 0.8).
            Vector2 start = PodiumPosition + new Vector2(0f, 0.8f);
            // No aim input: 45 degrees up in the podium's direction, at the current strength.
            Vector2 velocity = new Vector2(1f, 1f).normalized * Slingshot.GetCurrentSlingshotStrength();
            Vector2 gravity = Physics2D.gravity * One.MovementData.MovementParameters.standardMovement.GravityScale;
            // Point 10 lies ten 0.05 steps along the arc, at t = 0.5.
            float t = 10 * 0.05f;
            Assert.Equal(start, (Vector2)line.points3[0]);
            // Constant-acceleration position: start plus velocity times t plus half of gravity
            // times t squared. At t = 0.5 the velocity moves the point by 0.5 times the velocity
            // and gravity by 0.125 times gravity.
            Vector2 expected = start + velocity * t + 0.5f * gravity * t * t;
            Assert.Equal(expected.x, line.points3[10].x, 3);
            Assert.Equal(expected.y, line.points3[10].y, 3);
            Assert.True(line.active);
            level.AssertNoExceptions();
        }
    }
}
