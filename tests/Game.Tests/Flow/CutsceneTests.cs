/*
 * Drives the intro cinematic, the cutscene text pages, the world homecomings and the credits by
 * stepping frames and pressing keys. Each check is on the active scene or animator state after a
 * set time. Times in seconds become frame counts through Frames, and the MenuFlow helpers handle
 * pressing keys and finding objects. Each test starts from TestWorld.Fresh, directly or through
 * StartAtMainMenu, because the engine world is static and shared.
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
    // Intro cinematic, skip, text pages; World cutscenes and credits
    public class CutsceneTests
    {
        /// <summary>
        /// Converts seconds to steps at 60 frames a second, rounding up so a wait never falls
        /// short: 1 s gives 60 frames and 1.5 s gives 90.
        /// </summary>
        private static int Frames(float seconds)
        {
            return Mathf.CeilToInt(seconds * 60f);
        }

        /// <summary>The main menu's empty first slot chosen: the intro starts.</summary>
        private static Animator StartIntro()
        {
            // Reaches the main menu and opens the save slots, where the selected slot is Slot 1.
            StartAtMainMenu();
            OpenSaveSlots();
            // Return picks the slot that is already selected, and this starts the intro.
            Press(KeyCode.Return);
            // Find also searches inactive objects, so the intro is found whether or not it is
            // active yet.
            return Find("Intro Cinematic").GetComponent<Animator>();
        }

        [Fact]
        public void AnEmptySlotPlaysTheIntroThatAKeySkipsTo11OnceSkippingIsAllowed()
        {
            Animator intro = StartIntro();
            // GameObject.Find returns only active objects, so the null check proves the menu
            // canvas is hidden or gone.
            Assert.True(intro.GetCurrentAnimatorStateInfo(0).IsName("Cinematic"));
            Assert.Null(GameObject.Find("Menu Canvas"));

            // SkipCutscene waits 2 s before a key counts.
            EngineLoop.Step(Frames(1f));
            // This key lands about 1 s into the intro, inside the 2 s wait, so the scene stays
            // Main Menu.
            Press(KeyCode.Space, Frames(1f));
            Assert.Equal("Main Menu", ActiveScene());

            // A pad's button is a key too: a player with only a gamepad presses A.
            InControl.UnityInputDevice pad = new InControl.UnityInputDevice("Pad");
            // By now about 2 s have passed, so a press counts; the pad is attached like a real
            // device.
            InControl.InputManager.AttachDevice(pad);
            try
            {
                InControl.InputControl a = pad.Controls[(int)InControl.InputControlType.Action1];
                // The value is held for one frame and then released, which makes a single press;
                // 1.5 s then covers loading 1.1.
                a.SetValue(1f);
                EngineLoop.Step();
                a.SetValue(0f);
                EngineLoop.Step(Frames(1.5f));
                Assert.Equal("1.1", ActiveScene());
            }
            finally
            {
                // Detached in finally, so the pad goes away even when an assert fails.
                InControl.InputManager.DetachDevice(pad);
            }
        }

        [Fact]
        public void TheIntroLoads11AtItsEndWithoutAKey()
        {
            StartIntro();
            // At 1 s before the intro's end, nothing has loaded yet.
            EngineLoop.Step(Frames(MenuScenes.IntroLength - 1f));
            Assert.Equal("Main Menu", ActiveScene());

            // This brings the time to 1.5 s past the intro's end, by which 1.1 has loaded without
            // any key.
            EngineLoop.Step(Frames(2.5f));
            Assert.Equal("1.1", ActiveScene());
        }

        [Fact]
        public void TextPagesTurnOnAKeyAtMostEvery07SecondsThenTheLastLoadsTheScene()
        {
            TestWorld.Fresh();
            // The scene the last page loads must be registered, so an empty level stands in for
            // it.
            EngineLoop.RegisterScene("1.1", () => new GameObject("Level"));
            GameObject cutscene = new GameObject("Cutscene");
            List<Text> pages = new List<Text>();
            for (int i = 0; i < 3; i++)
            {
                GameObject page = new GameObject("Page " + i);
                page.transform.SetParent(cutscene.transform, false);
                pages.Add(page.AddComponent<Text>());
            }
            CutsceneTextTrigger trigger = cutscene.AddComponent<CutsceneTextTrigger>();
            // Serialized.Set writes the trigger's serialized fields by name: the three pages and
            // the scene to load.
            Serialized.Set(trigger, "transistionText", pages);
            Serialized.Set(trigger, "loadSceneName", "1.1");
            // After one frame, only the first page shows.
            EngineLoop.Step();
            Assert.Equal(new[] { true, false, false }, pages.ConvertAll(p => p.enabled));

            Press(KeyCode.Space);
            Assert.Equal(new[] { false, true, false }, pages.ConvertAll(p => p.enabled));

            // Too soon after the last page turned: ignored.
            Press(KeyCode.Space, Frames(0.8f));
            // The press before this came 2 frames after the last turn, so it was ignored; the 0.8
            // s that followed passes the 0.7 s limit.
            Assert.Equal(new[] { false, true, false }, pages.ConvertAll(p => p.enabled));
            Press(KeyCode.Space, Frames(0.8f));
            Assert.Equal(new[] { false, false, true }, pages.ConvertAll(p => p.enabled));

            // A key on the last page loads 1.1 instead of turning the page.
            Press(KeyCode.Space, Frames(1.2f));
            Assert.Equal("1.1", ActiveScene());
        }

        /// <summary>The last level of a world played, then its homecoming loaded as the end cup does.</summary>
        private static Animator Homecoming(string lastLevel)
        {
            // Loading the last level first makes it the scene the homecoming cutscene follows, and
            // that level picks the animation.
            TestWorld.Fresh();
            HostScenes.RegisterAll();
            SceneManager.LoadScene(lastLevel);
            EngineLoop.Step(2);
            SceneManager.LoadScene("PuttopolisCutscenes");
            EngineLoop.Step(2);
            return Find("Puttopolis Cutscene").GetComponent<Animator>();
        }

        [Fact]
        public void TheHomecomingAfterWorldOnePlaysItsHomeThenLoads21()
        {
            Animator cutscene = Homecoming("1.10");
            Assert.True(cutscene.GetCurrentAnimatorStateInfo(0).IsName("BlueGreenHome"));

            // Half a second before the homecoming ends, its scene is still active.
            EngineLoop.Step(Frames(MenuScenes.HomecomingLength - 0.5f));
            Assert.Equal("PuttopolisCutscenes", ActiveScene());
            EngineLoop.Step(Frames(2f));
            Assert.Equal("2.1", ActiveScene());
        }

        [Fact]
        public void TheHomecomingAfterWorldThreeEndsInTheCreditsAndTheCreditsInTheMainMenu()
        {
            Animator cutscene = Homecoming("3.10");
            Assert.True(cutscene.GetCurrentAnimatorStateInfo(0).IsName("PinkPurpleHome"));

            // After world three, the end of the homecoming loads the credits instead of the next
            // world.
            EngineLoop.Step(Frames(MenuScenes.HomecomingLength + 1f));
            Assert.Equal("Credits", ActiveScene());
            EngineLoop.Step(Frames(2f));
            // Two seconds in, the first page has finished its 1 s fade-in and the second page is
            // still transparent.
            Text first = Find("Page 1").GetComponentInChildren<Text>();
            Text second = Find("Page 2").GetComponentInChildren<Text>();
            Assert.Equal(1f, first.color.a);
            Assert.Equal(0f, second.color.a);

            // Three pages of 1 s fade in, 3 s shown, 1 s fade out.
            EngineLoop.Step(Frames(12f));
            Assert.Equal("Credits", ActiveScene());
            EngineLoop.Step(Frames(2f));
            Assert.Equal("Main Menu", ActiveScene());
        }

        [Fact]
        public void TheHomecomingWithoutALevelBeforeItGoesBackToTheOverworld()
        {
            StartAtMainMenu();
            // A fresh scene record means no level came before the cutscene, so it stays Idle and
            // goes to the Overworld after 1 s.
            PersistantSceneData.InitInstance();
            SceneManager.LoadScene("PuttopolisCutscenes");
            EngineLoop.Step(2);
            Animator cutscene = Find("Puttopolis Cutscene").GetComponent<Animator>();
            Assert.True(cutscene.GetCurrentAnimatorStateInfo(0).IsName("Idle"));

            EngineLoop.Step(Frames(1f));
            Assert.Equal("Overworld", ActiveScene());
        }
    }
}
