/*
 * Checks the title and menu input: the main menu's any-key title, opening Options and backing out,
 * slider key repeat and OptionSelector cycling, submitting on a dropdown, stick pushes turned into
 * single menu moves, and InputFixer restoring a lost selection. The main menu tests start from
 * MenuFlow's StartAtMainMenu. The other tests build their own scene from an InputHandlerComponent,
 * a main camera and an EventSystem carrying UIInputManager, whose private firstSelection is set
 * through Serialized. Press, Find and Selected come from MenuFlow.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Flow.MenuFlow;

namespace Game.Tests.Flow
{
    // Title: any key; Menu navigation
    public class TitleMenuTests
    {
        [Fact]
        public void AnyKeyPlaysTheTitleOnceThenTheButtonsFadeInWithPlaySelected()
        {
            StartAtMainMenu();
            GameObject anyKey = Find("Any Key");
            Text play = Find("Play").GetComponentInChildren<Text>();
            // Before any key the Play label is fully transparent, since the buttons have not faded
            // in.
            Assert.Equal(0f, play.color.a);

            // The key that starts the title does not also move the (still disabled) menu.
            Press(KeyCode.DownArrow, 1);
            // One frame after the press the Any Key object is already inactive. Nothing is
            // selected yet, so the DownArrow that started the title moved nothing.
            Assert.False(anyKey.activeSelf);
            Assert.Null(Selected());

            // After 90 frames the fade has finished: Play is opaque, selected and animating. Only
            // now does DownArrow move the selection, to Options.
            EngineLoop.Step(90);
            Assert.Equal(1f, play.color.a);
            Assert.Equal("Play", Selected());
            Assert.True(Find("Play").GetComponent<Animator>().enabled);

            Press(KeyCode.DownArrow);
            Assert.Equal("Options", Selected());
        }

        [Fact]
        public void ReturnOpensOptionsAndEscapeComesBackToTheOptionsButton()
        {
            StartAtMainMenu();
            PastTitle();
            GameObject panel = Find("Options Menu");

            // DownArrow moves from Play to Options and Return opens that panel. The panel hides
            // Buttons and selects its first entry, Resolution.
            Press(KeyCode.DownArrow);
            Press(KeyCode.Return);
            Assert.True(panel.activeSelf);
            Assert.False(Find("Buttons").activeSelf);
            Assert.Equal("Resolution", Selected());

            Press(KeyCode.Escape);
            Assert.False(panel.activeSelf);
            Assert.True(Find("Buttons").activeSelf);
            // Escape returns the selection to the Options button that opened the panel, not to
            // Play.
            Assert.Equal("Options", Selected());
        }

        [Fact]
        public void AHeldArrowStepsASliderThenRepeatsAndAnOpenSelectorCyclesUntilBack()
        {
            TestWorld.Fresh();
            new GameObject("Input Handler").AddComponent<InputHandlerComponent>();
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            GameObject events = new GameObject("EventSystem");
            events.AddComponent<EventSystem>();
            UIInputManager input = events.AddComponent<UIInputManager>();
            Slider slider = new GameObject("Volume").AddComponent<Slider>();
            // The slider sits 100 units above the selector, which stays at the origin, so
            // DownArrow from the slider reaches Language.
            slider.transform.position = new Vector3(0, 100, 0);
            GameObject selectorObject = new GameObject("Language");
            new GameObject("Arrows").transform.SetParent(selectorObject.transform, false);
            new GameObject("Text").AddComponent<Text>().transform.SetParent(selectorObject.transform, false);
            OptionSelector selector = selectorObject.AddComponent<OptionSelector>();
            selector.SetOptions(new[] { "English", "German", "French" }.Select(n => new OptionSelector.Option { Name = n }));
            // The slider is the first selection, so the held arrow acts on it.
            Host.Serialized.Set(input, "firstSelection", slider);
            EngineLoop.Step();

            // One step on the press, the first repeat 15 frames later, then one every 5 frames.
            EngineLoop.SetKey(KeyCode.RightArrow, true);
            EngineLoop.Step();
            // Trace: the press frame gives 0.1. Fourteen more frames leave it at 0.1, and frame 15
            // repeats to 0.2. Ten more frames bring two repeats at 5-frame spacing, giving 0.4.
            Assert.Equal(0.1f, slider.value, 3);
            EngineLoop.Step(14);
            Assert.Equal(0.1f, slider.value, 3);
            EngineLoop.Step(1);
            Assert.Equal(0.2f, slider.value, 3);
            EngineLoop.Step(10);
            Assert.Equal(0.4f, slider.value, 3);
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            EngineLoop.Step(20);
            // After release, 20 frames change nothing, so repeats stop with the key.
            Assert.Equal(0.4f, slider.value, 3);

            Press(KeyCode.DownArrow);
            Assert.Equal("Language", Selected());
            Press(KeyCode.Return);
            Assert.True(selector.Opened);
            // Return opens the selector and shows its Arrows child, which switches left and right
            // from navigation to cycling the options.
            Assert.True(selectorObject.transform.Find("Arrows").gameObject.activeSelf);

            // Right steps to the previous option, wrapping; Left steps forward.
            Press(KeyCode.RightArrow);
            // From English, the first option, Right wraps back to French. Two Left presses step
            // forward from French to English and then to German.
            Assert.Equal("French", selector.SelectedOption.Name);
            Press(KeyCode.LeftArrow);
            Press(KeyCode.LeftArrow);
            Assert.Equal("German", selector.SelectedOption.Name);
            // The child Text shows the chosen option's Name.
            Assert.Equal("German", selectorObject.GetComponentInChildren<Text>().text);

            bool back = false;
            input.BackPressed.AddListener(() => back = true);
            Press(KeyCode.Escape);
            Assert.False(selector.Opened);
            Assert.True(back);
            // Escape closes the selector, fires BackPressed and leaves Language selected.
            Assert.Equal("Language", Selected());
        }

        [Fact]
        public void SubmitOnADropdownOpensItsListWithTheCurrentOptionSelected()
        {
            TestWorld.Fresh();
            new GameObject("Input Handler").AddComponent<InputHandlerComponent>();
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            GameObject events = new GameObject("EventSystem");
            events.AddComponent<EventSystem>();
            UIInputManager input = events.AddComponent<UIInputManager>();
            Dropdown dropdown = new GameObject("Level").AddComponent<Dropdown>();
            // Twelve options, Level 1 through Level 12. Value 1 is the second one, Level 2.
            dropdown.options = Enumerable.Range(1, 12).Select(n => new Dropdown.OptionData("Level " + n)).ToList();
            dropdown.value = 1;
            Host.Serialized.Set(input, "firstSelection", dropdown);
            EngineLoop.Step();

            Press(KeyCode.Return);
            // Unity's dropdown names each list item "Item {index}: {text}", so the open list has
            // the item for the current value selected.
            Assert.Equal("Item 1: Level 2", Selected());
        }

        [Fact]
        public void APlayerOneStickPushMovesOnceUntilTheStickIsBackNearTheCentre()
        {
            TestWorld.Fresh();
            InControl.UnityInputDevice pad = new InControl.UnityInputDevice("Pad");
            // The pad is attached and set as player one's controller. The finally block
            // disconnects and detaches it so that static input state does not carry into other
            // tests.
            InControl.InputManager.AttachDevice(pad);
            InputHandler.SwapPlayerController(0, pad);
            try
            {
                new GameObject("Input Handler").AddComponent<InputHandlerComponent>();
                new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
                GameObject events = new GameObject("EventSystem");
                events.AddComponent<EventSystem>();
                UIInputManager input = events.AddComponent<UIInputManager>();
                for (int i = 0; i < 3; i++)
                {
                    // The three buttons are stacked 60 units apart going down, so a downward push
                    // moves one button at a time.
                    new GameObject("Button " + i).AddComponent<Button>().transform.position = new Vector3(0, -60 * i, 0);
                }
                Host.Serialized.Set(input, "firstSelection", GameObject.Find("Button 0").GetComponent<Button>());
                EngineLoop.Step();
                InControl.InputControl stickY = pad.Controls[(int)InControl.InputControlType.LeftStickY];

                // Four frames held at -1, -0.9, -0.5 and -1 move the selection only once, to
                // Button 1, because -0.5 is not close enough to the centre to allow another move.
                foreach (float y in new[] { -1f, -0.9f, -0.5f, -1f })
                {
                    stickY.SetValue(y);
                    EngineLoop.Step();
                }
                Assert.Equal("Button 1", Selected());

                // At -0.1 the stick counts as back near the centre, so the next push to -1 moves
                // on to Button 2.
                stickY.SetValue(-0.1f);
                EngineLoop.Step();
                stickY.SetValue(-1f);
                EngineLoop.Step();
                Assert.Equal("Button 2", Selected());
            }
            finally
            {
                InputHandler.PlayerOneInputSource.DisconnectCurrent();
                InControl.InputManager.DetachDevice(pad);
            }
        }

        [Fact]
        public void InputFixerReselectsTheFirstSelectionWhenTheSelectionIsLost()
        {
            TestWorld.Fresh();
            Button first = new GameObject("First").AddComponent<Button>();
            GameObject events = new GameObject("EventSystem");
            EventSystem eventSystem = events.AddComponent<EventSystem>();
            eventSystem.firstSelectedGameObject = first.gameObject;
            events.AddComponent<InputFixer>();
            EngineLoop.Step();

            // Once the selection is cleared, a single frame is enough for InputFixer to select the
            // EventSystem's firstSelectedGameObject again.
            eventSystem.SetSelectedGameObject(null);
            EngineLoop.Step();
            Assert.Same(first.gameObject, eventSystem.currentSelectedGameObject);
        }
    }
}
