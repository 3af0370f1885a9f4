/*
 * Checks checkpoints and respawning on the loaded level. It covers which checkpoint becomes
 * current when touched and where a killed player comes back. It also covers how a player-one-only
 * checkpoint, and one with objects to reset, change that. Point finds a checkpoint's
 * RespawnComponent, and CreateThorns builds a killing wall; both are used inside the scene
 * callback passed to PlayerLevel.Load. The tests count UnityEvent invocations through added
 * listeners and read RespawnSystem.Instance for the current point.
 */
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Players
{
    // Checkpoints, death, respawn
    public class RespawnTests
    {
        private static PlayerData One
        {
            get { return PlayerLevel.One; }
        }

        private static PlayerData Two
        {
            get { return PlayerLevel.Two; }
        }

        /// <summary>The checkpoint's "Respawn Point" child, where its RespawnComponent sits.</summary>
        private static RespawnComponent Point(GameObject checkpoint)
        {
            // The search covers the checkpoint object and all its children, so it finds the
            // component whichever child holds it.
            return checkpoint.GetComponentInChildren<RespawnComponent>();
        }

        /// <summary>A wall of thorns standing on the ground: a solid block whose touch kills.</summary>
        private static GameObject CreateThorns(float x)
        {
            GameObject go = new GameObject("Thorns");
            // Centred 1.5 up with a height of 3, the box spans y 0 to 3, so it stands from the
            // ground up and blocks the way.
            go.transform.position = new Vector2(x, 1.5f);
            go.AddComponent<BoxCollider2D>().size = new Vector2(0.4f, 3f);
            go.AddComponent<AreaTriggerComponent>();
            go.AddComponent<KillPlayerSurface>();
            return go;
        }

        [Fact]
        public void APlayerKilledAfterANewCheckpointComesBackThere()
        {
            TestWorld.Fresh();
            // It is assigned inside the Load callback, which runs while the level loads, so it is
            // set by the time the listeners below are added.
            GameObject checkpoint = null;
            using PlayerLevel level = PlayerLevel.Load(() =>
            {
                checkpoint = LevelScene.CreateCheckpoint(new Vector2(3f, 0.5f), false);
                CreateThorns(5f);
            });
            int reached = 0;
            int respawned = 0;
            Point(checkpoint).CheckpointReached.AddListener(() => reached++);
            One.GameplayData.PlayerEvents.PlayerRespawned.AddListener(() => respawned++);
            // The iris is found by its object name, so the test can check that the eye is hidden
            // with the body on death and shown again after respawn.
            SpriteRenderer iris = GameObject.Find("PlayerOne- eye iris renderer").GetComponent<SpriteRenderer>();

            // Walking right from the start passes the checkpoint at x 3 before the thorns at x 5
            // kill the player, so the checkpoint is reached exactly once.
            PlayerLevel.Walk(KeyCode.RightArrow, () => One.State.Dead, 120);
            Assert.Equal(1, reached);
            Assert.Same(Point(checkpoint), RespawnSystem.Instance.CurrentRespawnPoint);
            Assert.False(One.GraphicsData.Renderer.enabled);
            Assert.False(iris.enabled);

            // Held at the spot where it died, then it glides back to the checkpoint.
            Vector3 died = One.Transform.position;
            // For 60 frames after death the player stays dead and its x must not move, to two
            // decimals.
            EngineLoop.Step(60);
            Assert.True(One.State.Dead);
            Assert.Equal(died.x, One.Transform.position.x, 2);
            Assert.True(PlayerLevel.StepUntil(() => respawned == 1, 120));
            Assert.False(One.State.Dead);
            // The respawn lands on the checkpoint's x of 3, not on the spot near the thorns where
            // the player died.
            Assert.Equal(3f, One.Transform.position.x, 2);
            EngineLoop.Step(10);
            Assert.True(iris.enabled);
            level.AssertNoExceptions();
        }

        [Fact]
        public void OnlyACheckpointThatIsNotTheCurrentOneCountsWhenTouched()
        {
            TestWorld.Fresh();
            GameObject second = null;
            using PlayerLevel level = PlayerLevel.Load(() =>
            {
                second = LevelScene.CreateCheckpoint(new Vector2(4f, 0.5f), false);
            });
            // Read right after loading, before any checkpoint is touched, this is the level's
            // starting checkpoint.
            RespawnComponent first = RespawnSystem.Instance.CurrentRespawnPoint;
            int firstReached = 0;
            int secondReached = 0;
            first.CheckpointReached.AddListener(() => firstReached++);
            Point(second).CheckpointReached.AddListener(() => secondReached++);

            // Out of the starting checkpoint and back into it: still current, nothing new.
            PlayerLevel.Walk(KeyCode.RightArrow, () => One.Transform.position.x > 1.5f, 60);
            PlayerLevel.Walk(KeyCode.LeftArrow, () => One.Transform.position.x < 0f, 60);
            Assert.Equal(0, firstReached);

            // Walking on right reaches the second checkpoint at x 4. Walking back left then
            // reaches the first, which now counts because it is no longer current.
            PlayerLevel.Walk(KeyCode.RightArrow, () => secondReached == 1, 90);
            Assert.Same(Point(second), RespawnSystem.Instance.CurrentRespawnPoint);
            PlayerLevel.Walk(KeyCode.LeftArrow, () => firstReached == 1, 120);
            Assert.Same(first, RespawnSystem.Instance.CurrentRespawnPoint);
            // Still 1: leaving the second checkpoint does not fire its event again.
            Assert.Equal(1, secondReached);
            level.AssertNoExceptions();
        }

        [Fact]
        public void APlayerOnlyCheckpointKeepsThatPlayerUntilASharedOneIsReached()
        {
            TestWorld.Fresh();
            GameObject own = null;
            GameObject next = null;
            using PlayerLevel level = PlayerLevel.Load(() =>
            {
                next = LevelScene.CreateCheckpoint(new Vector2(3f, 0.5f), false);
                own = LevelScene.CreateCheckpoint(new Vector2(-5f, 0.5f), false);
                Serialized.Set(Point(own), "playerOneOnly", true);
            });
            RespawnComponent shared = RespawnSystem.Instance.CurrentRespawnPoint;

            // Player two standing in it does not take it; player one does.
            Two.Transform.position = new Vector3(-5f, 0.5f);
            // Ten frames let the checkpoint see player two standing at x -5, inside the
            // player-one-only checkpoint.
            EngineLoop.Step(10);
            Assert.False(RespawnSystem.Instance.PlayerOneActivated);
            // Player two is moved out to x -8 before player one steps in at x -4, so only player
            // one is inside.
            Two.Transform.position = new Vector3(-8f, 0.5f);
            One.Transform.position = new Vector3(-4f, 0.5f);
            EngineLoop.Step(10);
            Assert.True(RespawnSystem.Instance.PlayerOneActivated);
            // The shared current point stays as it was; only player one's own respawn point
            // changes to the player-one-only checkpoint.
            Assert.Same(shared, RespawnSystem.Instance.CurrentRespawnPoint);
            Assert.Same(Point(own), One.GameplayData.RespawnComponent.CurrentRespawnPoint);
            Assert.Same(shared, Two.GameplayData.RespawnComponent.CurrentRespawnPoint);

            // The next shared checkpoint gives both players the shared point again.
            PlayerLevel.Walk(KeyCode.RightArrow, () => RespawnSystem.Instance.CurrentRespawnPoint == Point(next), 120);
            // Reaching the shared checkpoint at x 3 clears the player-one-only state and moves
            // player one's point there too.
            Assert.False(RespawnSystem.Instance.PlayerOneActivated);
            Assert.Same(Point(next), One.GameplayData.RespawnComponent.CurrentRespawnPoint);
            level.AssertNoExceptions();
        }

        [Fact]
        public void ACheckpointWithObjectsToResetBringsBothPlayersBackAtOnceAndResetsThem()
        {
            TestWorld.Fresh();
            GameObject checkpoint = null;
            GameObject box = null;
            using PlayerLevel level = PlayerLevel.Load(() =>
            {
                box = new GameObject("Gate");
                box.transform.position = new Vector2(8f, 1.5f);
                box.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 3f);
                ResetPosition reset = box.AddComponent<ResetPosition>();
                checkpoint = LevelScene.CreateCheckpoint(new Vector2(3f, 0.5f), false);
                // The list holds the gate's ResetPosition, and the gate's load position of (8,
                // 1.5) is what the reset must restore after the gate is raised.
                Serialized.Set(Point(checkpoint), "resetObjects", new List<RespawnResettable> { reset });
                CreateThorns(5f);
            });
            int oneRespawned = 0;
            int twoRespawned = 0;
            int glides = 0;
            One.GameplayData.PlayerEvents.PlayerRespawned.AddListener(() => oneRespawned++);
            Two.GameplayData.PlayerEvents.PlayerRespawned.AddListener(() => twoRespawned++);
            One.GameplayData.PlayerEvents.MovingToRespawn.AddListener(() => glides++);
            // The gate is raised (as a switch would) before player one dies.
            box.transform.position = new Vector2(8f, 4.5f);

            PlayerLevel.Walk(KeyCode.RightArrow, () => One.State.Dead, 120);
            // At this checkpoint, player one dying kills player two as well.
            Assert.True(Two.State.Dead);
            Assert.True(PlayerLevel.StepUntil(() => oneRespawned == 1 && twoRespawned == 1, 150));
            // The count stays 0: unlike the plain checkpoint test, the players come back without
            // firing MovingToRespawn.
            Assert.Equal(0, glides);
            Assert.Equal(new Vector2(8f, 1.5f), (Vector2)box.transform.position);
            Assert.Equal(3f, One.Transform.position.x, 2);
            // Player two comes back at x 2, one unit behind player one at the checkpoint's x of 3.
            Assert.Equal(2f, Two.Transform.position.x, 2);
            level.AssertNoExceptions();
        }
    }
}
