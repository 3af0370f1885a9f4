/*
 * Builds a pause-toggle input mapping for two players and forwards the presses to the pause
 * system. Awake creates two button actions. It binds Escape and gamepad 0's Start, Back and Select
 * to player one, and gamepad 1's Start and Select to player two, then listens for triggered
 * actions. The handler tells UIInputManager which player opened the menu and toggles pause, except
 * while the pause menu's controller selector is listening. OnDestroy deregisters the mapping.
 */
using UnityEngine;

public class PauseControlMappings : MonoBehaviour
{
    public ControlMapping ControlMapping { get; private set; }

    /// <summary>
    /// Frame of the last event that passed the debounce check below.
    /// </summary>
    private int lastPauseOpenFrame;

    private void Awake()
    {
        ControlMapping = new ControlMapping(string.Empty);
        var togglePauseP1 = new ControlAction("TogglePause P1", InputMethodType.Button);
        ControlMapping.AddAction(togglePauseP1);

        var togglePauseP2 = new ControlAction("TogglePause P2", InputMethodType.Button);
        ControlMapping.AddAction(togglePauseP2);

        var gamepadOne = InputHandler.FindInputSource("Gamepad 0");
        var gamepadOneStart = InputHandler.FindInputMethod("Gamepad 0", "Start");
        var gamepadOneSelect = InputHandler.FindInputMethod("Gamepad 0", "Back");
        var gamepadOneSelectXBox = InputHandler.FindInputMethod("Gamepad 0", "Select");

        var gamepadTwo = InputHandler.FindInputSource("Gamepad 1");
        var gamepadTwoStart = InputHandler.FindInputMethod("Gamepad 1", "Start");
        var gamepadTwoSelect = InputHandler.FindInputMethod("Gamepad 1", "Back");
        var gamepadTwoSelectXBox = InputHandler.FindInputMethod("Gamepad 1", "Select");

        var keyboard = InputHandler.FindInputSource("Keyboard");
        var escape = InputHandler.FindInputMethod("Keyboard", "Escape");

        InputAssignment p1Start = new DirectInputAssignment(gamepadOne, gamepadOneStart);
        InputAssignment p2Start = new DirectInputAssignment(gamepadTwo, gamepadTwoStart);
        InputAssignment esc = new DirectInputAssignment(keyboard, escape);

        ControlMapping.AddInputAssignment(togglePauseP1, esc);
        ControlMapping.AddInputAssignment(togglePauseP2, new DirectInputAssignment(gamepadTwo, gamepadTwoSelectXBox));

        ControlMapping.AddInputAssignment(togglePauseP1, new DirectInputAssignment(gamepadOne, gamepadOneSelectXBox));
        ControlMapping.AddInputAssignment(togglePauseP1, new DirectInputAssignment(gamepadOne, gamepadOneSelect));

        ControlMapping.AddInputAssignment(togglePauseP2, p2Start);
        ControlMapping.AddInputAssignment(togglePauseP1, p1Start);

        ControlMapping.ActionTriggeredEvent.AddListener(ActionTriggeredEvent);
    }

    private void ActionTriggeredEvent(object data)
    {
        var eventData = (ControlMapping.ActionTriggeredEventArguments)data;

        // An event that passes the check records its frame even if it is a release. For example, a
        // press handled at frame 100 followed by its release at frame 112 moves the window to 112,
        // so the next press counts only from frame 122.
        if (Time.frameCount - lastPauseOpenFrame < 10) //DO NOT CHANGE.
        {
            return;
        }
        lastPauseOpenFrame = Time.frameCount;

        if (eventData.NewValue == 1f)
        {
            if (eventData.ActionTriggered.Name == "TogglePause P1" || eventData.ActionTriggered.Name == "TogglePause P2")
            {
                // While the controller selector is listening for input, these presses do not
                // toggle pause.
                if (!FindObjectOfType<PauseMenuController>().SwitchControllerSelector.ControllerListenerActive)
                {
                    // An action name containing P1 selects player one; any other name selects
                    // player two.
                    FindObjectOfType<UIInputManager>().ToggleListenPlayer(eventData.ActionTriggered.Name.Contains("P1"));
                    PauseControl.Instance.TogglePause();
                }
            }
        }
    }

    private void OnDestroy()
    {
        ControlMapping.Deregister();
    }
}
