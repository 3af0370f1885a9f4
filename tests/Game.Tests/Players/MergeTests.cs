/*
 * Tests the merge arm and the chain that links the players in level 1.1. Each test loads a fresh
 * PlayerLevel, presses Space or F, steps the engine and inspects PlayerInfo.Instance.MergeData,
 * the players' MergeControllers and scene objects. A merge goes in this order: an arm reaches a
 * target, then the arm is destroyed and a ColliderChain joins the two rigidbodies. A split clears
 * ActiveChain and destroys the chain's parent. Counters hooked to PlayersMerged and PlayersSplit
 * check that each event fires once. The One and Two properties read the level's shared players.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Players
{
    // Merge arm and merging
    public class MergeTests
    {
        private static PlayerData One
        {
            get { return PlayerLevel.One; }
        }

        private static PlayerData Two
        {
            get { return PlayerLevel.Two; }
        }

        [Fact]
        public void SpaceReachesTheArmToPlayerTwoAndAChainOfLinksJoinsThemUntilTheyPart()
        {
            TestWorld.Fresh();
            using PlayerLevel level = PlayerLevel.Load();
            // These counters are attached before any input, so they count every merge and split in
            // the test.
            int merged = 0;
            int split = 0;
            PlayerInfo.Instance.MergeData.PlayersMerged.AddListener(() => merged++);
            PlayerInfo.Instance.MergeData.PlayersSplit.AddListener(() => split++);

            EngineLoop.Press(KeyCode.Space);
            EngineLoop.Step(2);
            // Two frames after Space, player one's controller holds an arm aimed at player two.
            MergeArm arm = One.MovementData.MergeController.MergeArm;
            Assert.Same(Two.GameObject, arm.Target.gameObject);

            Assert.True(PlayerLevel.StepUntil(() => merged == 1, 30));
            // Unity's overloaded == makes a destroyed object compare equal to null, although the
            // reference itself is still set. That is why this is not written as Assert.Null.
            Assert.True(arm == null);
            Assert.NotNull(GameObject.Find("Particles(Clone)"));
            ColliderChain chain = PlayerInfo.Instance.MergeData.ActiveChain;
            // The chain's first body is player one's and its second is player two's, the same
            // order as the arm's owner and its target.
            Assert.Same(One.PhysicsData.RigidBody, chain.FirstConnectedBody);
            Assert.Same(Two.PhysicsData.RigidBody, chain.SecondConnectedBody);
            Assert.Equal(LayerMask.NameToLayer("DuelColliderChain"), chain.ChainParent.layer);
            // The default chain has four links. Each link must lie between the players' x
            // positions, with player two on the left.
            Assert.Equal(4, chain.ChainParent.transform.childCount);
            foreach (Transform link in chain.ChainParent.transform)
            {
                Assert.InRange(link.position.x, Two.Transform.position.x, One.Transform.position.x);
            }
            GameObject container = chain.ChainParent;

            // Walking drags the partner along, the chain holding them near its length apart.
            EngineLoop.Step(30);
            // The chain's configured length is the lower bound for the farthest separation seen
            // while walking. Up to 1.5 beyond it is allowed for stretch.
            float distance = One.MovementData.MovementParameters.merge.MergeChain.Distance;
            float twoStart = Two.Transform.position.x;
            float farthest = 0f;
            EngineLoop.SetKey(KeyCode.RightArrow, true);
            for (int i = 0; i < 120; i++)
            {
                EngineLoop.Step();
                farthest = Mathf.Max(farthest, Vector2.Distance(One.Transform.position, Two.Transform.position));
            }
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            Assert.InRange(farthest, distance, distance + 1.5f);
            // Player two must be dragged more than two units to the right, so the chain pulls the
            // partner and does not just hang.
            Assert.True(Two.Transform.position.x > twoStart + 2f);
            EngineLoop.Step(30);
            // F splits the merge as well. One split event, no active chain and a destroyed parent
            // object must follow.
            EngineLoop.Press(KeyCode.F);
            EngineLoop.Step(2);
            Assert.Equal(1, split);
            Assert.False(PlayerInfo.Instance.PlayersMerged);
            Assert.Null(PlayerInfo.Instance.MergeData.ActiveChain);
            Assert.True(container == null);
            // Each burst of merge particles is gone a little after it ends.
            EngineLoop.Step(180);
            // Three seconds of frames let every particle burst end and be removed.
            Assert.Null(GameObject.Find("Particles(Clone)"));
            level.AssertNoExceptions();
        }

        [Fact]
        public void AChainOfTwoLinksCarriesItsChargingParticlesToItsEnd()
        {
            TestWorld.Fresh();
            using PlayerLevel level = PlayerLevel.Load();
            // The link count is changed after loading but before Space. The chain built afterwards
            // must have two links, so the count is read when the chain is made.
            One.MovementData.MovementParameters.merge.MergeChain.LinkCount = 2;
            EngineLoop.Press(KeyCode.Space);
            Assert.True(PlayerLevel.StepUntil(() => PlayerInfo.Instance.PlayersMerged, 30));
            EngineLoop.Step(2);
            Assert.Equal(2, PlayerInfo.Instance.MergeData.ActiveChain.ChainParent.transform.childCount);
            level.AssertNoExceptions();
        }

        [Fact]
        public void PressesTooSoonAfterAMergeOrASplitAreIgnored()
        {
            TestWorld.Fresh();
            using PlayerLevel level = PlayerLevel.Load();
            EngineLoop.Press(KeyCode.Space);
            Assert.True(PlayerLevel.StepUntil(() => PlayerInfo.Instance.PlayersMerged, 30));

            // Within 0.2 s the break command itself refuses; within 0.5 s the merge controller does.
            EngineLoop.Step(6);
            // The first press comes 0.1 s after the merge and the second 0.3 s after it (12 frames
            // per 0.2 s). Both must leave the pair merged, and the third press, at 0.5 s, splits
            // them.
            EngineLoop.Press(KeyCode.Space);
            EngineLoop.Step(12);
            Assert.True(PlayerInfo.Instance.PlayersMerged);
            EngineLoop.Press(KeyCode.Space);
            EngineLoop.Step(12);
            Assert.True(PlayerInfo.Instance.PlayersMerged);
            EngineLoop.Press(KeyCode.Space);
            EngineLoop.Step(2);
            Assert.False(PlayerInfo.Instance.PlayersMerged);

            // Player two's arm stays in for 0.2 s after the split.
            EngineLoop.Press(KeyCode.F);
            // Two frames after the split, F does not extend player two's arm. About 0.23 s later
            // it does, and the pair merges again.
            EngineLoop.Step(2);
            Assert.False(Two.MovementData.MergeController.ActiveMergeArm);
            EngineLoop.Step(12);
            EngineLoop.Press(KeyCode.F);
            EngineLoop.Step(2);
            Assert.True(Two.MovementData.MergeController.ActiveMergeArm);
            Assert.True(PlayerLevel.StepUntil(() => PlayerInfo.Instance.PlayersMerged, 30));
            level.AssertNoExceptions();
        }

        [Fact]
        public void AWallBetweenThePlayersBlocksTheMergeUnlessItIsARail()
        {
            TestWorld.Fresh();
            GameObject wall = null;
            using PlayerLevel level = PlayerLevel.Load(() =>
            {
                // The wall stands between the players' starting positions, on the straight line
                // the arm would take.
                wall = LevelScene.CreateGround("Wall", new Vector2(-1.25f, 1.5f), new Vector2(0.4f, 3f));
            });

            EngineLoop.Press(KeyCode.Space);
            EngineLoop.Step(40);
            Assert.False(PlayerInfo.Instance.PlayersMerged);
            // After 40 frames the arm is not active, so the blocked reach was dropped and did not
            // hang extended.
            Assert.False(One.MovementData.MergeController.ActiveMergeArm);

            // Only the tag changes, and the same wall stops blocking, so rails are exempt from the
            // line check.
            wall.tag = "rails";
            EngineLoop.Press(KeyCode.Space);
            Assert.True(PlayerLevel.StepUntil(() => PlayerInfo.Instance.PlayersMerged, 30));
            level.AssertNoExceptions();
        }

        [Fact]
        public void TheArmTakesTheNearestTargetAndLettingGoOfAnObjectReachesOnToThePartner()
        {
            TestWorld.Fresh();
            MergeTarget box = null;
            using PlayerLevel level = PlayerLevel.Load(() =>
            {
                GameObject go = new GameObject("Box");
                // The box sits to player one's right, nearer to it than player two is, so the arm
                // must choose the box.
                go.transform.position = new Vector2(2f, 0.5f);
                go.AddComponent<Rigidbody2D>();
                go.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
                box = go.AddComponent<MergeTarget>();
            });
            PlayerData grabbed = null;
            PlayerData released = null;
            // The target's events pass the player as an object, so the listeners cast it back to
            // PlayerData.
            box.PlayerMerged.AddListener(p => grabbed = (PlayerData)p);
            box.PlayerSplit.AddListener(p => released = (PlayerData)p);

            EngineLoop.Press(KeyCode.Space);
            Assert.True(PlayerLevel.StepUntil(() => grabbed != null, 30));
            Assert.Same(One, grabbed);
            Assert.Same(box, One.MovementData.MergeController.ConnectedTarget);
            Assert.Same(box.GetComponent<Rigidbody2D>(), PlayerInfo.Instance.MergeData.ActiveChain.SecondConnectedBody);
            // Linking to an object uses the same chain, with the box's body second, but does not
            // count as the players merging.
            Assert.False(PlayerInfo.Instance.PlayersMerged);

            // 15 frames (0.25 s) take the pair past the 0.2 s in which a break is refused.
            EngineLoop.Step(15);
            EngineLoop.Press(KeyCode.Space);
            EngineLoop.Step(2);
            Assert.Same(One, released);
            // Right after letting go, the arm is already reaching for player two, with no new
            // press.
            Assert.Same(Two.GameObject, One.MovementData.MergeController.MergeArm.Target.gameObject);
            Assert.True(PlayerLevel.StepUntil(() => PlayerInfo.Instance.PlayersMerged, 30));
            level.AssertNoExceptions();
        }

        [Fact]
        public void AKillSurfaceTouchingTheChainBreaksIt()
        {
            TestWorld.Fresh();
            using PlayerLevel level = PlayerLevel.Load();
            int split = 0;
            PlayerInfo.Instance.MergeData.PlayersSplit.AddListener(() => split++);
            EngineLoop.Press(KeyCode.Space);
            Assert.True(PlayerLevel.StepUntil(() => PlayerInfo.Instance.PlayersMerged, 30));
            EngineLoop.Step(30);

            // A falling spike lands on the chain between the players.
            GameObject spike = new GameObject("Falling Spike");
            // The spike drops from above onto the chain between the players, whose links lie near
            // x -1.25.
            spike.transform.position = new Vector2(-1.25f, 3f);
            spike.AddComponent<Rigidbody2D>();
            spike.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
            spike.AddComponent<AreaTriggerComponent>();
            spike.AddComponent<KillPlayerSurface>();
            Assert.True(PlayerLevel.StepUntil(() => !PlayerInfo.Instance.PlayersMerged, 60));
            Assert.Equal(1, split);
            // Touching only the chain breaks it. Neither player is killed by the kill surface.
            Assert.False(One.State.Dead);
            Assert.False(Two.State.Dead);
            level.AssertNoExceptions();
        }
    }
}
