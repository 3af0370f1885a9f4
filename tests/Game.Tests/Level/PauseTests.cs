/*
 * Checks the pause menu of a loaded level by pressing Escape and stepping frames. The tests cover
 * freezing and resuming player one, which seed slots are shown, and whether the putties or the
 * time are shown. They also cover the countdown gate and Restart in a time trial, and hiding the
 * secret-seed row in a level without secret seeds. Collectables and PauseMenuObject search the
 * PauseMenuController's hierarchy each time they are read, so they work only while a level with
 * that controller is loaded.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Level
{
    // Pause
    public class PauseTests : LevelWorld
    {
        private static Transform Collectables
        {
            // Goes three first-child levels down and then follows the Seeds/Collectables path. A
            // different menu layout makes GetChild throw instead of returning null.
            get { return Object.FindObjectOfType<PauseMenuController>().transform.GetChild(0).GetChild(0).GetChild(0).Find("Seeds/Collectables"); }
        }

        /// <summary>The pause menu's object of that name, wherever the prefab puts it.</summary>
        private static GameObject PauseMenuObject(string name)
        {
            // Passing true also searches inactive objects, so a hidden Time or Putties object is
            // still found. An unknown name gives null, and .gameObject then throws.
            return System.Array.Find(Object.FindObjectOfType<PauseMenuController>().GetComponentsInChildren<Transform>(true), t => t.name == name).gameObject;
        }

        [Fact]
        public void EscapeFreezesTheLevelAndEscapeAgainResumesItWhereItWas()
        {
            TestWorld.Fresh();
            Load();
            GameObject first = GameObject.Find("Secret Seed 1");
            EngineLoop.SetKey(KeyCode.RightArrow, true);
            // Player one is moving once the first secret seed is gone. The five extra frames and
            // the velocity check make sure the later freeze really stops motion.
            StepUntil(() => !first.activeSelf, 120);
            EngineLoop.Step(5);
            Vector2 velocity = One.PhysicsData.Velocity;
            Assert.True(velocity.x > 1f);

            EngineLoop.Press(KeyCode.Escape);
            EngineLoop.Step(2);
            Assert.True(PauseControl.Instance.IsPaused);
            // A paused player's rigidbody is no longer simulated.
            Assert.False(One.PhysicsData.RigidBody.simulated);
            Vector3 frozen = One.Transform.position;
            // A second press within ten frames is ignored.
            EngineLoop.Press(KeyCode.Escape);
            // Thirty paused frames with the arrow still held leave the position exactly equal,
            // which shows the level is frozen.
            EngineLoop.Step(30);
            Assert.True(PauseControl.Instance.IsPaused);
            Assert.Equal(frozen, One.Transform.position);
            Assert.True(One.MovementData.PlayerInputDisabled);
            // The menu shows the slot of the collected seed only.
            Assert.True(Collectables.GetChild(0).gameObject.activeSelf);
            Assert.False(Collectables.GetChild(1).gameObject.activeSelf);
            // Resume is expected to be the selected button as soon as the menu opens.
            Assert.Equal("Resume", EventSystem.current.currentSelectedGameObject.name);
            // A normal level shows the putties, not the time.
            Assert.True(PauseMenuObject("Putties").activeInHierarchy);
            Assert.False(PauseMenuObject("Time").activeInHierarchy);

            EngineLoop.Press(KeyCode.Escape);
            EngineLoop.Step(2);
            Assert.False(PauseControl.Instance.IsPaused);
            Assert.True(One.PhysicsData.RigidBody.simulated);
            // Input stays disabled right after resuming and is expected to come back within the
            // next twelve frames.
            Assert.True(One.MovementData.PlayerInputDisabled);
            EngineLoop.Step(12);
            Assert.False(One.MovementData.PlayerInputDisabled);
            // The right arrow is still held, so player one moves on from the frozen position.
            Assert.True(One.Transform.position.x > frozen.x);
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            AssertNoExceptions();
        }

        [Fact]
        public void InATimeTrialPauseWaitsForTheCountdownAndRestartReloadsTheLevel()
        {
            TestWorld.Fresh();
            // The time-trial mode is chosen before Load, as the overworld does before it loads a
            // level.
            ChooseTimeTrial();
            Load();
            EngineLoop.Press(KeyCode.Escape);
            // Escape pressed right after the load does not pause while the countdown runs.
            EngineLoop.Step(15);
            Assert.False(PauseControl.Instance.IsPaused);

            // After 180 more frames the same press does pause.
            EngineLoop.Step(180);
            EngineLoop.Press(KeyCode.Escape);
            EngineLoop.Step(15);
            Assert.True(PauseControl.Instance.IsPaused);
            // A time trial shows the running time, not the putties.
            Assert.False(PauseMenuObject("Putties").activeInHierarchy);
            Assert.True(PauseMenuObject("Time").activeInHierarchy);
            // The Time text must match the Timer's own formatted string.
            Assert.Equal(Object.FindObjectOfType<Timer>().GetCurrentTimeString(), PauseMenuObject("Time").GetComponent<UnityEngine.UI.Text>().text);
            // One press of the down arrow moves the selection from Resume to Restart.
            EngineLoop.Press(KeyCode.DownArrow);
            EngineLoop.Step(3);
            Assert.Equal("Restart", EventSystem.current.currentSelectedGameObject.name);
            GameObject oldPlayer = One.GameObject;
            EngineLoop.Press(KeyCode.Return);
            EngineLoop.Step(90);
            Assert.Equal("1.1", SceneManager.GetActiveScene().name);
            // Unity objects destroyed by the reload compare equal to null, so this shows the old
            // player was replaced.
            Assert.True(oldPlayer == null);
            Assert.False(PauseControl.Instance.IsPaused);
            // Time-trial mode survives the restart.
            Assert.True(PersistantSceneData.Instance.IsTimeTrial);
            AssertNoExceptions();
        }

        [Fact]
        public void ThePauseMenuHidesTheSecretSeedsInLevelsWithoutThem()
        {
            TestWorld.Fresh();
            // Level 3.9 shows the secret-seed row and 3.10 hides it, and the same accessor checks
            // both loads.
            Load("3.9");
            Assert.True(Collectables.gameObject.activeSelf);
            Load("3.10");
            Assert.False(Collectables.gameObject.activeSelf);
            AssertNoExceptions();
        }
    }
}
