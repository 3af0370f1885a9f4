/*
 * Drives the loaded level frame by frame with simulated keys to check two merged-player moves:
 * player one's jump lifting both merged players, and player one hanging from a swing point and
 * swinging with the stick. Each test starts from TestWorld.Fresh and loads the level through
 * PlayerLevel. It then steps the engine and asserts on the player data that One and Two read from
 * PlayerLevel. Each test ends with AssertNoExceptions, so a throw in any frame fails it.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Players
{
    // Merged moves
    public class MergedMoveTests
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
        public void MergedOnePlayersJumpLiftsBoth()
        {
            TestWorld.Fresh();
            using PlayerLevel level = PlayerLevel.Load();
            EngineLoop.Press(KeyCode.Space);
            Assert.True(PlayerLevel.StepUntil(() => PlayerInfo.Instance.PlayersMerged, 30));
            EngineLoop.Step(20);
            // Player two's height once the merge has settled is the baseline that both players'
            // jumps are measured against.
            float ground = Two.Transform.position.y;

            EngineLoop.Press(KeyCode.UpArrow);
            float oneTop = ground;
            float twoTop = ground;
            // Each player's highest point over 30 frames is kept, because a single sample could
            // fall before or after the top of the jump.
            for (int i = 0; i < 30; i++)
            {
                EngineLoop.Step();
                oneTop = Mathf.Max(oneTop, One.Transform.position.y);
                twoTop = Mathf.Max(twoTop, Two.Transform.position.y);
            }
            Assert.True(oneTop > ground + 1.5f);
            Assert.True(twoTop > ground + 1.5f);
            level.AssertNoExceptions();
        }

        [Fact]
        public void HangingFromASwingPointTheStickSwingsThePlayer()
        {
            TestWorld.Fresh();
            using PlayerLevel level = PlayerLevel.Load(() =>
            {
                GameObject point = new GameObject("Swing Point");
                point.transform.position = new Vector2(0f, 8f);
                // A kinematic body keeps the swing point fixed in place while the player hangs
                // from it.
                point.AddComponent<Rigidbody2D>().isKinematic = true;
                point.AddComponent<CircleCollider2D>().radius = 0.3f;
                Serialized.Set(point.AddComponent<MergeTarget>(), "swingingTarget", true);
            });
            // Player two stands back, so the swing point is player one's nearest target.
            Two.Transform.position = new Vector3(-6f, 0.5f);
            EngineLoop.Step(10);

            // Jump, then reach for the point: the chain goes rigid at its length.
            EngineLoop.Press(KeyCode.UpArrow);
            EngineLoop.Step(15);
            EngineLoop.Press(KeyCode.Space);
            Assert.True(PlayerLevel.StepUntil(() => One.State.Swinging, 40));
            EngineLoop.Step(5);
            // With a precision of 1, the player must hang 3 units below the point to one decimal
            // place, for example at a y of about 5 under the point at y 8.
            Assert.Equal(3f, 8f - One.Transform.position.y, 1);
            Assert.InRange(One.Transform.position.x, -0.2f, 0.2f);

            // From rest, each way of the stick swings the player that way round the point (the
            // chain's links, on "PlayerOneColliderChain", do not push the player they hold).
            PlayerLevel.Hold(KeyCode.RightArrow, 25);
            // After 25 frames of right from rest, the player must be both right of the point and
            // still moving right faster than 0.5.
            Assert.True(One.Transform.position.x > 0.2f);
            Assert.True(One.PhysicsData.Velocity.x > 0.5f);
            PlayerLevel.Hold(KeyCode.LeftArrow, 40);
            Assert.True(One.Transform.position.x < -0.2f);
            Assert.True(One.PhysicsData.Velocity.x < -0.5f);
            // However far the player swings, the distance to the point stays 3, so the chain still
            // holds its length.
            Assert.Equal(3f, Vector2.Distance(One.Transform.position, new Vector2(0f, 8f)), 1);
            level.AssertNoExceptions();
        }
    }
}
