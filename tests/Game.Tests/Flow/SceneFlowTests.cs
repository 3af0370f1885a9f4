/*
 * Drives scene changes through the engine loop host: quitting from the main menu or from an exit
 * responder, responders on an AnyKeyPressed event that load a scene or play a transition scene
 * first, and the loading screen shown for levels whose bundles are not loaded yet. The quit tests
 * run inside Quitting so the static quit flag is cleared even when an assertion throws.
 * AnyKeyAnsweredBy builds the event source and responder wiring that the responder tests share.
 * OnlyWorldOneBundlesLoaded sets up the bundle state that the three loading-screen tests branch
 * on. The frame counts given to Step and Press are the timings under test.
 */
using System.Collections.Generic;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Flow.MenuFlow;

namespace Game.Tests.Flow
{
    // Quit; Loading screen; event responders the menus rest on (load scene, transition then load)
    public class SceneFlowTests : LevelTest
    {
        /// <summary>
        /// The setter of ApplicationQuiting is not public, so it is reached through reflection with
        /// GetSetMethod(true). The finally block clears the flag even when an assertion inside the
        /// body fails.
        /// </summary>
        private static void Quitting(System.Action run)
        {
            try
            {
                run();
            }
            finally
            {
                // The game's quit flag outlives the engine reset.
                typeof(LifetimeManager).GetProperty("ApplicationQuiting").GetSetMethod(true).Invoke(null, new object[] { false });
            }
        }

        [Fact]
        public void TheMenusQuitButtonFadesToWhiteThenQuits()
        {
            Quitting(() =>
            {
                StartAtMainMenu();
                PastTitle();
                // Past the title Play is selected. Two DownArrow presses go Play, then Options,
                // then Quit.
                Press(KeyCode.DownArrow);
                Press(KeyCode.DownArrow);
                Assert.Equal("Quit", Selected());

                Press(KeyCode.Return, 20);
                // Twenty frames after Return the fade is still running, so no quit has been
                // requested yet. Twenty more frames end it, and both the engine's request and the
                // game's flag are set.
                Assert.False(EngineLoop.QuitRequested);
                EngineLoop.Step(20);
                Assert.True(EngineLoop.QuitRequested);
                Assert.True(LifetimeManager.ApplicationQuiting);
            });
        }

        /// <summary>An object whose AnyKeyPressed event is answered by the responder, as a scene's EventResponseManager holds it.</summary>
        private static void AnyKeyAnsweredBy(EventResponder responder)
        {
            // A camera is added only when none exists, so a caller that has already loaded a level
            // keeps that level's camera.
            if (Camera.main == null)
            {
                new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            }
            GameObject owner = new GameObject("Any Key");
            AnyKeyEvents keys = owner.AddComponent<AnyKeyEvents>();
            EventResponseManager manager = owner.AddComponent<EventResponseManager>();
            // The manager's private responses list is written directly, mapping AnyKeyPressed on
            // the AnyKeyEvents component to the given responder.
            Serialized.Set(manager, "responses", new List<EventResponseWrapper> { new EventResponseWrapper(keys, "AnyKeyPressed", responder) });
            // One frame lets the new components start before any key is pressed.
            EngineLoop.Step();
        }

        [Fact]
        public void AnExitGameResponderQuitsAfterItsFade()
        {
            Quitting(() =>
            {
                // In a level: its players, cameras and lifetime manager run on through the frame of the quit.
                TestWorld.Fresh();
                // Console output is captured so that exceptions the engine logs while the level
                // runs can be checked once the body ends. The finally block puts the original
                // writer back even when an assertion fails.
                System.IO.TextWriter console = System.Console.Out;
                System.IO.StringWriter log = new System.IO.StringWriter();
                System.Console.SetOut(log);
                try
                {
                    LevelTest.LoadLevel("1.1", null, 2);
                    AnyKeyAnsweredBy(ScriptableObject.CreateInstance<ExitGameEventResponder>());

                    // Sixty frames pass the window in which AnyKeyEvents ignores keys, so the
                    // Space press that follows reaches the exit responder.
                    EngineLoop.Step(60);
                    Press(KeyCode.Space, 50);
                    Assert.False(EngineLoop.QuitRequested);
                    // No frame runs after the quit.
                    Assert.True(LevelTest.StepUntil(() => EngineLoop.QuitRequested, 20));
                }
                finally
                {
                    System.Console.SetOut(console);
                }
                // This runs after the console is restored, on everything logged from loading the
                // level through to the quit.
                Assert.DoesNotContain("Exception", log.ToString());
            });
        }

        [Fact]
        public void ALoadSceneResponderLoadsItsSceneAfterItsDelayAndAnyKeyFiresOnlyAfterItsOwnDelay()
        {
            TestWorld.Fresh();
            // The registered builder creates an object named Credits, so GameObject.Find shows
            // whether the scene has been loaded.
            EngineLoop.RegisterScene("Credits", () => new GameObject("Credits"));
            LoadSceneEventResponder load = ScriptableObject.CreateInstance<LoadSceneEventResponder>();
            Serialized.Set(load, "SceneName", "Credits");
            Serialized.Set(load, "Delay", 1f);
            AnyKeyAnsweredBy(load);

            // AnyKeyEvents ignores keys for its first second.
            Press(KeyCode.Space, 50);
            EngineLoop.Step(60);
            // The first press fell inside AnyKeyEvents' ignore window, so nothing loads even after
            // 60 more frames.
            Assert.Null(GameObject.Find("Credits"));

            Press(KeyCode.Space, 55);
            // Fifty-five frames after the counted press, the 1 s delay has not run out yet. Ten
            // more frames, 65 in total, are enough for Credits to become the active scene.
            Assert.Null(GameObject.Find("Credits"));
            EngineLoop.Step(10);
            Assert.Equal("Credits", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ATransitionResponderShowsItsSceneForItsLengthThenLoadsTheNext()
        {
            TestWorld.Fresh();
            EngineLoop.RegisterScene("Transition", () => new GameObject("Transition"));
            EngineLoop.RegisterScene("Next", () => new GameObject("Next"));
            PlaySceneTransitionAndLoadNewLevelEventResponder transition = ScriptableObject.CreateInstance<PlaySceneTransitionAndLoadNewLevelEventResponder>();
            Serialized.Set(transition, "TransitionSceneName", "Transition");
            Serialized.Set(transition, "LengthOfTransition", 1.5f);
            Serialized.Set(transition, "NextSceneName", "Next");
            AnyKeyAnsweredBy(transition);
            EngineLoop.Step(60);

            // The transition scene is active 3 frames after the press. It is still active at 83
            // frames and has given way to Next by 98, which brackets the 1.5 s LengthOfTransition.
            Press(KeyCode.Space, 3);
            Assert.Equal("Transition", SceneManager.GetActiveScene().name);
            EngineLoop.Step(80);
            Assert.Equal("Transition", SceneManager.GetActiveScene().name);
            EngineLoop.Step(15);
            Assert.Equal("Next", SceneManager.GetActiveScene().name);
        }

        /// <summary>The game's own unload (as choosing a save slot does): only 1.1's bundles stay loaded.</summary>
        private static void OnlyWorldOneBundlesLoaded()
        {
            TestWorld.Fresh();
            HostScenes.RegisterAll();
            // Only world one's scene bundles are requested, and three frames let the request
            // finish. A level from another world then finds its bundles missing.
            AssetBundleLoader.Instance.LoadSceneBundles("1.1");
            EngineLoop.Step(3);
            // The unload leaves no camera behind, so one is added for the scenes that are loaded
            // next.
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        }

        [Fact]
        public void ALevelOfAnotherWorldShowsTheLoadingScreenUntilItsBundlesAreLoaded()
        {
            OnlyWorldOneBundlesLoaded();
            // Precondition: world 2's assets must not be loaded, or the loading screen would be
            // skipped.
            Assert.False(AssetBundleManager.World2Assets.Loaded);

            LoadingScreenTransition.LoadSceneTransition("2.1");
            EngineLoop.Step(12);
            Assert.Equal("Loading Scene", SceneManager.GetActiveScene().name);
            // Only the label of the target's world is shown: World 2 Text for level 2.1, while the
            // texts for worlds 1 and 3 stay hidden.
            Assert.True(Find("World 2 Text").activeSelf);
            Assert.False(Find("World 1 Text").activeSelf);
            Assert.False(Find("World 3 Text").activeSelf);

            EngineLoop.Step(10);
            Assert.True(AssetBundleManager.World2Scenes.Loaded);
            // Ten more frames finish the world 2 bundles and the progress text reaches 100%. The
            // level itself becomes active within 30 frames after that.
            Assert.Equal("100%", Find("Loading Text").GetComponent<Text>().text);
            EngineLoop.Step(30);
            Assert.Equal("2.1", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheHubsLoadingScreenShowsWorldThreeWithoutThrowing()
        {
            OnlyWorldOneBundlesLoaded();

            LoadingScreenTransition.LoadSceneTransition("Puttopolis");
            EngineLoop.Step(12);
            Assert.Equal("Loading Scene", SceneManager.GetActiveScene().name);
            Assert.True(Find("World 3 Text").activeSelf);
            // Only the % suffix is checked, not the figure. StepUntil then allows up to 120 frames
            // for the hub to open.
            Assert.EndsWith("%", Find("Loading Text").GetComponent<Text>().text);
            StepUntil(() => SceneManager.GetActiveScene().name == "Puttopolis", 120);
            Assert.Equal("Puttopolis", SceneManager.GetActiveScene().name);
            AssertNoExceptions();
        }

        [Fact]
        public void ALevelWhoseBundlesAreLoadedSkipsTheLoadingScreen()
        {
            OnlyWorldOneBundlesLoaded();

            LoadingScreenTransition.LoadSceneTransition("1.2");
            // Every one of the 40 frames is checked, so even a single frame of the loading scene
            // would fail the test. Level 1.2 is in world one, whose bundles are already loaded.
            for (int i = 0; i < 40; i++)
            {
                EngineLoop.Step();
                Assert.NotEqual("Loading Scene", SceneManager.GetActiveScene().name);
            }
            Assert.Equal("1.2", SceneManager.GetActiveScene().name);
        }
    }
}
