/*
 * Tests three kinds of vine, each in a level built inside the PlayerLevel.Load callback after
 * TestWorld.Fresh resets the engine. Input goes in through EngineLoop.Press and time moves on
 * through Step or StepUntil, and every test ends with level.AssertNoExceptions. The Vine helper
 * gives SwingingVine and MovingVine the same layout: a root at the given position, an art child
 * with an Animator, and a grab point offset from the root.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Players
{
    // Vines
    public class VineTests
    {
        /// <summary>
        /// Short names for the level's two players; every assertion here reads One.
        /// </summary>
        private static PlayerData One
        {
            get { return PlayerLevel.One; }
        }

        private static PlayerData Two
        {
            get { return PlayerLevel.Two; }
        }

        /// <summary>A vine: the root carries the behaviour, children the art (Animator) and the grab point.</summary>
        private static GameObject Vine(string name, Vector2 position, Vector2 grabPoint)
        {
            // The behaviour component is added to this root by the caller, not here.
            GameObject root = new GameObject(name);
            root.transform.position = position;
            PlayerLevel.Child(root, "Vine Art").AddComponent<Animator>();
            GameObject grab = PlayerLevel.Child(root, "Grab Point", grabPoint);
            grab.AddComponent<Rigidbody2D>().isKinematic = true;
            grab.AddComponent<CircleCollider2D>().radius = 0.3f;
            grab.AddComponent<MergeTarget>();
            return root;
        }

        [Fact]
        public void TheSwingingVineCarriesThePlayerAndLettingGoBoostsThem()
        {
            TestWorld.Fresh();
            SwingingVine vine = null;
            using PlayerLevel level = PlayerLevel.Load(() =>
            {
                vine = Vine("Swinging Vine", new Vector2(0f, 10.5f), new Vector2(0f, -3f)).AddComponent<SwingingVine>();
            });
            Transform grab = vine.transform.Find("Grab Point");
            // Player two starts at x -8, well away from the vine at x 0.
            Two.Transform.position = new Vector3(-8f, 0.5f);
            int grabbed = 0;
            vine.VineGrabbed.AddListener(() => grabbed++);

            // Jump, then reach up for the vine's grab point.
            EngineLoop.Press(KeyCode.UpArrow);
            EngineLoop.Step(15);
            EngineLoop.Press(KeyCode.Space);
            // StepUntil is given at most 40 steps to raise VineGrabbed exactly once.
            Assert.True(PlayerLevel.StepUntil(() => grabbed == 1, 40));
            Assert.True(One.State.SwingingOnVine);
            EngineLoop.Step(30);
            // The grab point sits 3 below a root at y 10.5, and the player is expected to hang
            // about 5 from it.
            Assert.InRange(Vector2.Distance(One.Transform.position, grab.position), 4.5f, 5.5f);
            float x = One.Transform.position.x;
            EngineLoop.Step(30);
            Assert.InRange(Vector2.Distance(One.Transform.position, grab.position), 4.5f, 5.5f);
            // The distance stays in range while x changes by more than 0.5 over 30 steps, so the
            // player is circling the grab point rather than hanging still.
            Assert.True(Mathf.Abs(One.Transform.position.x - x) > 0.5f);

            EngineLoop.Press(KeyCode.Space);
            EngineLoop.Step();
            Assert.Null(One.MovementData.MergeController.ConnectedTarget);
            // Letting go clears the connection, and the speed must be 10 to one decimal place.
            Assert.Equal(10f, One.PhysicsData.Velocity.magnitude, 1);
            level.AssertNoExceptions();
        }

        [Fact]
        public void AMovingVineTravelsWhileHeldAndGoesBackWhenLetGo()
        {
            TestWorld.Fresh();
            MovingVine vine = null;
            using PlayerLevel level = PlayerLevel.Load(() =>
            {
                vine = Vine("Moving Vine", new Vector2(2f, 5f), new Vector2(0f, 0f)).AddComponent<MovingVine>();
                Serialized.Set(vine, "endPosition", new Vector2(4f, 0f));
                Serialized.Set(vine, "speed", 15f);
            });
            Two.Transform.position = new Vector3(-8f, 0.5f);
            EngineLoop.Step(30);
            // Before anyone holds it, the vine stays at its start, x 2.
            Assert.Equal(2f, vine.transform.position.x, 2);

            EngineLoop.Press(KeyCode.Space);
            // The threshold 5.9 sits just below 2 + 4 = 6, the start x plus endPosition's x.
            Assert.True(PlayerLevel.StepUntil(() => vine.transform.position.x > 5.9f, 120));
            Assert.NotNull(One.MovementData.MergeController.ConnectedTarget);

            EngineLoop.Press(KeyCode.Space);
            // Once released, the vine must come back to within 0.1 of its start.
            Assert.True(PlayerLevel.StepUntil(() => vine.transform.position.x < 2.1f, 120));
            level.AssertNoExceptions();
        }

        [Fact]
        public void AHangingVinesChainHoldsItsEndUntilItIsSwitchedOff()
        {
            TestWorld.Fresh();
            ColliderChainComponent chain = null;
            Rigidbody2D end = null;
            using PlayerLevel level = PlayerLevel.Load(() =>
            {
                GameObject anchor = new GameObject("Vine Anchor");
                anchor.transform.position = new Vector2(4f, 8f);
                Rigidbody2D anchorBody = anchor.AddComponent<Rigidbody2D>();
                anchorBody.isKinematic = true;

                GameObject endObject = new GameObject("Vine End");
                endObject.transform.position = new Vector2(4f, 5f);
                end = endObject.AddComponent<Rigidbody2D>();
                endObject.AddComponent<CircleCollider2D>().radius = 0.3f;
                endObject.AddComponent<MergeTarget>();

                GameObject vine = new GameObject("Hanging Vine");
                chain = vine.AddComponent<ColliderChainComponent>();
                Serialized.Set(chain, "firstConnectedBody", anchorBody);
                Serialized.Set(chain, "secondConnectedBody", end);
                Serialized.Set(chain, "chainLinkCount", 3);
                Serialized.Set(chain, "rigidDistance", true);
                Serialized.Set(chain, "activated", true);
                vine.AddComponent<HangingVine>();
            });

            EngineLoop.Step(30);
            Assert.Equal(3, chain.ColliderChain.ChainParent.transform.childCount);
            // The anchor at y 8 and the end at y 5 start 3 apart, and the links must hold them
            // near that.
            Assert.InRange(Vector2.Distance(end.transform.position, new Vector2(4f, 8f)), 2.8f, 3.4f);

            chain.IsActive = false;
            EngineLoop.Step(60);
            Assert.False(chain.ColliderChain.ChainParent.activeSelf);
            // With the chain switched off, nothing holds the end, which falls below y 2 within 60
            // steps.
            Assert.True(end.transform.position.y < 2f);

            // The count is changed while the chain is off, so turning it back on must rebuild it
            // with five links.
            chain.ColliderChain.ChainLinkCount = 5;
            chain.IsActive = true;
            EngineLoop.Step();
            Assert.Equal(5, chain.ColliderChain.ChainParent.transform.childCount);
            // Only the absence of an exception is checked for this call.
            chain.ColliderChain.GetPoints(new Vector3[7]);
            level.AssertNoExceptions();
        }
    }
}
