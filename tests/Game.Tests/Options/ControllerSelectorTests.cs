/*
 * Checks that the player-one controller button cycles gamepad assignment. Two attached pads start
 * out one per player. A click should move player one to the other pad and give the freed pad to
 * player two. The label and player one's Gamepad 0 input methods should then follow the new pad.
 * The finally block disconnects both input sources, so later tests start without pads.
 */
using InControl;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Options
{
    // Gamepad assignment
    public class ControllerSelectorTests : OptionsWorld
    {
        [Fact]
        public void ClickingGivesPlayerOneTheNextPadAndPlayerTwoTheOneLeftFree()
        {
            TestWorld.Fresh();
            UnityInputDevice padA = new UnityInputDevice("Pad A");
            UnityInputDevice padB = new UnityInputDevice("Pad B");
            InputManager.AttachDevice(padA);
            InputManager.AttachDevice(padB);
            GamepadInputSource one = InputHandler.PlayerOneInputSource;
            GamepadInputSource two = InputHandler.PlayerTwoInputSource;
            try
            {
                // Fixed starting assignment (player one on Pad A, player two on Pad B), so the
                // effect of the click is known in advance.
                InputHandler.SwapPlayerController(0, padA);
                InputHandler.SwapPlayerController(1, padB);
                Button button = new GameObject("Player One Controller").AddComponent<Button>();
                Text label = new GameObject("Text").AddComponent<Text>();
                label.transform.SetParent(button.transform, false);
                button.gameObject.AddComponent<ControllerSelectorMenu>();
                // One step lets the menu start and write the current pad's name into the child
                // Text.
                EngineLoop.Step();
                Assert.Equal("Pad A", label.text);

                button.onClick.Invoke();

                Assert.Same(padB, one.InputDevice);
                Assert.Same(padA, two.InputDevice);
                Assert.Equal("Pad B", label.text);

                // The value is set on padB, which player one now holds. After a step, DPadRight on
                // Gamepad 0 should read 1 while DPadLeft stays 0.
                padB.Controls[(int)InputControlType.DPadRight].SetValue(1f);
                EngineLoop.Step();
                Assert.Equal(1f, one.GetInputValue(InputHandler.FindInputMethod("Gamepad 0", "DPadRight")));
                Assert.Equal(0f, one.GetInputValue(InputHandler.FindInputMethod("Gamepad 0", "DPadLeft")));
            }
            finally
            {
                one.DisconnectCurrent();
                two.DisconnectCurrent();
            }
        }
    }
}
