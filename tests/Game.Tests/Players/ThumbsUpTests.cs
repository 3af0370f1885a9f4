/*
 * Checks the thumbs-up arm and the high five between the two players on the loaded level. Arm
 * finds a player's arm by a name built from the player's object name. The tests hold keys, step
 * frames, and check which arms are active and how many HighFive events fire. The cases cover a
 * high five from two thumbs up close together, none with a thumb down or from afar, and no arm
 * while merged.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.Players
{
    // Thumbs up/down, high five
    public class ThumbsUpTests
    {
        private static PlayerData One
        {
            get { return PlayerLevel.One; }
        }

        private static PlayerData Two
        {
            get { return PlayerLevel.Two; }
        }

        private static GameObject Arm(PlayerData player)
        {
            // GameObject.Find returns only active objects, so an arm is looked up after its thumb
            // is raised. The reference is kept to check that the arm is hidden later.
            return GameObject.Find(player.GameObject.name + " - Thumbs up arm");
        }

        [Fact]
        public void ThumbsUpReachesTowardThePartnerAndTwoThumbsUpMakeAHighFive()
        {
            TestWorld.Fresh();
            using PlayerLevel level = PlayerLevel.Load();
            int highFives = 0;
            // Both players' HighFive events feed one counter, so a count of 1 means a single event
            // across both players.
            One.GameplayData.PlayerEvents.HighFive.AddListener(() => highFives++);
            Two.GameplayData.PlayerEvents.HighFive.AddListener(() => highFives++);

            // Player one's thumb reaches 1.5 units towards player two (on the left).
            EngineLoop.SetKey(KeyCode.Backslash, true);
            EngineLoop.Step(20);
            GameObject arm = Arm(One);
            Assert.True(arm.activeSelf);
            // The arm sits 1.5 units left of player one, toward player two.
            Assert.Equal(One.Transform.position.x - 1.5f, arm.transform.position.x, 2);
            Assert.Equal(0, highFives);

            // Player two's thumb up too: one high five, not one a frame.
            EngineLoop.SetKey(KeyCode.E, true);
            EngineLoop.Step(30);
            // Thirty frames with both thumbs up still give one high five, not one every frame.
            Assert.Equal(1, highFives);
            GameObject twoArm = Arm(Two);

            EngineLoop.SetKey(KeyCode.Backslash, false);
            EngineLoop.SetKey(KeyCode.E, false);
            EngineLoop.Step(20);
            Assert.False(arm.activeSelf);
            Assert.False(twoArm.activeSelf);
            level.AssertNoExceptions();
        }

        [Fact]
        public void NoHighFiveWithAThumbDownOrFromAfarAndNoThumbsWhileMerged()
        {
            TestWorld.Fresh();
            using PlayerLevel level = PlayerLevel.Load();
            int highFives = 0;
            One.GameplayData.PlayerEvents.HighFive.AddListener(() => highFives++);

            // A thumb down meets a thumb up: no high five.
            EngineLoop.SetKey(KeyCode.Backslash, true);
            // Q raises player two's thumb down, whose arm shows too.
            EngineLoop.SetKey(KeyCode.Q, true);
            EngineLoop.Step(30);
            GameObject oneArm = Arm(One);
            Assert.True(oneArm.activeSelf);
            Assert.True(Arm(Two).activeSelf);
            Assert.Equal(0, highFives);
            EngineLoop.SetKey(KeyCode.Q, false);
            EngineLoop.Step(20);

            // Two thumbs up, 5 units apart: no high five.
            Two.Transform.position = new Vector3(-5f, 0.5f);
            EngineLoop.SetKey(KeyCode.E, true);
            EngineLoop.Step(30);
            Assert.True(Arm(Two).activeSelf);
            Assert.Equal(0, highFives);
            EngineLoop.SetKey(KeyCode.Backslash, false);
            EngineLoop.SetKey(KeyCode.E, false);
            EngineLoop.Step(20);

            // Merged players keep their thumbs in.
            Two.Transform.position = new Vector3(-2.5f, 0.5f);
            // At 2.5 units apart, Space merges the players before the thumb is tried.
            EngineLoop.Press(KeyCode.Space);
            Assert.True(PlayerLevel.StepUntil(() => PlayerInfo.Instance.PlayersMerged, 30));
            EngineLoop.SetKey(KeyCode.Backslash, true);
            EngineLoop.Step(20);
            EngineLoop.SetKey(KeyCode.Backslash, false);
            // The arm kept from the first lookup is still inactive after 20 frames of the thumb
            // held while merged.
            Assert.False(oneArm.activeSelf);
            level.AssertNoExceptions();
        }
    }
}
