/*
 * Turns abstract InputMethod requests into readings of one Switch controller's npad state, giving
 * stick axes as raw value / 32767 and buttons as 0 or 1. GetInputValue finds the npad button for
 * the request, refreshes the cached style every 60th frame and raises ControllerDisconnected once
 * when the state has no attributes. It then picks one of three readers, based on style,
 * single-player mode and whether a menu or pause is showing. Each reader first rewrites the button
 * through fixed layout tables, then through the user remapping stored by SetRemappingScheme unless
 * ignoreRemapping is set. SetNPadId changes which controller is read.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;


public class SwitchControllerInputSource : InputSource
{
    // stick axes are tracked as extra button flags above the regular buttons
    private const nn.hid.NpadButton LeftStickXAxis = (nn.hid.NpadButton)(1 << 28);
    private const nn.hid.NpadButton LeftStickYAxis = (nn.hid.NpadButton)(1 << 29);
    private const nn.hid.NpadButton RightStickXAxis = (nn.hid.NpadButton)(1 << 30);
    private const nn.hid.NpadButton RightStickYAxis = (nn.hid.NpadButton)(1 << 31);

    /// <summary>
    /// When true, all three readers skip the user remapping dictionaries but still apply the fixed
    /// layout tables.
    /// </summary>
    private bool ignoreRemapping;

    private bool playerOne;
    private List<InputMethod> inputMethods;

    /// <summary>
    /// The constructor always replaces this with No1 or No2. The style field keeps Handheld until
    /// the 60-frame refresh in GetInputValue or a call to SetNPadId.
    /// </summary>
    private nn.hid.NpadId currentNpadId = nn.hid.NpadId.Handheld;
    private nn.hid.NpadStyle style = nn.hid.NpadStyle.Handheld;
    /// <summary>
    /// Recomputed on every GetInputValue call before dispatch; GetSinglePlayerFullControllerButton
    /// reads it to decide whether to apply the handheld layout.
    /// </summary>
    private bool inMenuScreen;
    private PauseControl pauseControl;

    /// <summary>
    /// Latch so ControllerDisconnected fires once. Only a scene load or ResetDisconnectBroadcast
    /// clears it.
    /// </summary>
    private bool disconnectedBroadcast;


    /// <summary>
    /// Null until SetRemappingScheme runs; each reader checks for null and then skips user
    /// remapping.
    /// </summary>
    private Dictionary<nn.hid.NpadButton, nn.hid.NpadButton> singlePlayerRemapping;
    private Dictionary<nn.hid.NpadButton, nn.hid.NpadButton> twoPlayerFullRemapping;
    private Dictionary<nn.hid.NpadButton, nn.hid.NpadButton> twoPlayerJoyconRemapping;

    /// <summary>
    /// Maps a right Joy-Con control to its left Joy-Con counterpart, e.g. A reads the d-pad Left.
    /// It is used when player one holds a single left Joy-Con.
    /// </summary>
    private static Dictionary<nn.hid.NpadButton, nn.hid.NpadButton> RightToLeftMappings = new Dictionary<nn.hid.NpadButton, nn.hid.NpadButton>(new NPadButtonComparer())
    {
        // sticks
        { RightStickXAxis, LeftStickXAxis },
        { RightStickYAxis, LeftStickYAxis },
        // ABXY
        { nn.hid.NpadButton.A, nn.hid.NpadButton.Left },
        { nn.hid.NpadButton.B, nn.hid.NpadButton.Up },
        { nn.hid.NpadButton.Y, nn.hid.NpadButton.Right },
        { nn.hid.NpadButton.X, nn.hid.NpadButton.Down },

        // +/-, shoulders
        { nn.hid.NpadButton.Plus, nn.hid.NpadButton.Minus },
        { nn.hid.NpadButton.R, nn.hid.NpadButton.L },
        { nn.hid.NpadButton.ZR, nn.hid.NpadButton.ZL }
    };
    /// <summary>
    /// Built by swapping keys and values, which needs distinct values in RightToLeftMappings, as
    /// the nine shown are. Static initializers run in textual order, so this must stay below
    /// RightToLeftMappings.
    /// </summary>
    private static Dictionary<nn.hid.NpadButton, nn.hid.NpadButton> LeftToRightMappings = RightToLeftMappings.ToDictionary(v => v.Value, v => v.Key, new NPadButtonComparer());
    /// <summary>
    /// Outside menus, requests for X, Down, Y, Right, A and Left are read from R, L, ZR, ZL, StickR
    /// and StickL. This runs before user remapping, so user remapping keys name the rewritten
    /// buttons.
    /// </summary>
    private static Dictionary<nn.hid.NpadButton, nn.hid.NpadButton> HandheldReMappings = new Dictionary<nn.hid.NpadButton, nn.hid.NpadButton>(new NPadButtonComparer()) {
        { nn.hid.NpadButton.X, nn.hid.NpadButton.R },
        { nn.hid.NpadButton.Down, nn.hid.NpadButton.L },
        { nn.hid.NpadButton.Y, nn.hid.NpadButton.ZR },
        { nn.hid.NpadButton.Right, nn.hid.NpadButton.ZL },
        { nn.hid.NpadButton.A, nn.hid.NpadButton.StickR },
        { nn.hid.NpadButton.Left, nn.hid.NpadButton.StickL }
    };
    /// <summary>
    /// Used by the two-player full controller reader. It folds pairs onto one control: X and Down
    /// both read R, Y and Right both read ZR, A and Left both read StickL, and right-stick axes
    /// read the left stick.
    /// </summary>
    private static Dictionary<nn.hid.NpadButton, nn.hid.NpadButton> SinglePlayerFullControllerMappings = new Dictionary<nn.hid.NpadButton, nn.hid.NpadButton>(new NPadButtonComparer()) {
        { nn.hid.NpadButton.X, nn.hid.NpadButton.R },
        { nn.hid.NpadButton.Down, nn.hid.NpadButton.R },
        { RightStickXAxis, LeftStickXAxis },
        { RightStickYAxis, LeftStickYAxis },
        { nn.hid.NpadButton.Y, nn.hid.NpadButton.ZR },
        { nn.hid.NpadButton.Right, nn.hid.NpadButton.ZR },
        { nn.hid.NpadButton.A, nn.hid.NpadButton.StickL },
        { nn.hid.NpadButton.Left, nn.hid.NpadButton.StickL },
    };

    /// <summary>
    /// The only requests this source understands. Callers should pass InputMethods obtained from
    /// GetInputMethods, since any other key throws from the lookup in GetInputValue.
    /// </summary>
    private Dictionary<InputMethod, nn.hid.NpadButton> switchInputMethods = new Dictionary<InputMethod, nn.hid.NpadButton>()
    {
         // axes
        { new InputMethod(InputSourceType.Controller, InputMethodType.Axis, GamepadInputSource.GamepadInputValueAsString(GamepadInputValue.LeftStickHorizontal)), LeftStickXAxis },
        { new InputMethod(InputSourceType.Controller, InputMethodType.Axis, GamepadInputSource.GamepadInputValueAsString(GamepadInputValue.RightStickHorizontal)), RightStickXAxis },
        { new InputMethod(InputSourceType.Controller, InputMethodType.Axis, GamepadInputSource.GamepadInputValueAsString(GamepadInputValue.LeftStickVertical)), LeftStickYAxis },
        { new InputMethod(InputSourceType.Controller, InputMethodType.Axis, GamepadInputSource.GamepadInputValueAsString(GamepadInputValue.RightStickVertical)), RightStickYAxis },
         // buttons
        { new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputSource.GamepadInputValueAsString(GamepadInputValue.A)), nn.hid.NpadButton.A },
        { new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputSource.GamepadInputValueAsString(GamepadInputValue.B)), nn.hid.NpadButton.B },
        { new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputSource.GamepadInputValueAsString(GamepadInputValue.Y)), nn.hid.NpadButton.Y },
        { new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputSource.GamepadInputValueAsString(GamepadInputValue.X)), nn.hid.NpadButton.X },
        { new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputSource.GamepadInputValueAsString(GamepadInputValue.DPadUp)), nn.hid.NpadButton.Up },
        { new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputSource.GamepadInputValueAsString(GamepadInputValue.DPadDown)), nn.hid.NpadButton.Down },
        { new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputSource.GamepadInputValueAsString(GamepadInputValue.DPadLeft)), nn.hid.NpadButton.Left },
        { new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputSource.GamepadInputValueAsString(GamepadInputValue.DPadRight)), nn.hid.NpadButton.Right },
        { new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputSource.GamepadInputValueAsString(GamepadInputValue.Start)), nn.hid.NpadButton.Plus },
        { new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputSource.GamepadInputValueAsString(GamepadInputValue.Back)), nn.hid.NpadButton.Minus }
    };

    public readonly EventBroadcaster ControllerDisconnected = new EventBroadcaster();
    public readonly EventBroadcaster ControllerUpdated = new EventBroadcaster();

    public SwitchControllerInputSource(bool playerOne)
    {
        this.playerOne = playerOne;
        if (playerOne)
        {
            currentNpadId = nn.hid.NpadId.No1;
        }
        else
        {
            currentNpadId = nn.hid.NpadId.No2;
        }
        // GetInputMethods returns this same list instance on every call.
        inputMethods = new List<InputMethod>(switchInputMethods.Keys);
        pauseControl = PauseControl.Instance;

        // A newly loaded scene lets the disconnect notice fire again.
        SceneManager.sceneLoaded += (Scene s, LoadSceneMode e) =>
        {
            disconnectedBroadcast = false;
        };
    }

    /// <summary>
    /// "Gamepad 0" for player one, "Gamepad 1" otherwise.
    /// </summary>
    public string Name { get { return "Gamepad " + (playerOne ? "0" : "1"); } }
    public nn.hid.NpadId NpadId { get { return currentNpadId; } }
    public nn.hid.NpadStyle Style { get { return style; } }
    /// <summary>
    /// Queries the manager on every access rather than caching.
    /// </summary>
    public nn.hid.NpadState State { get { return SwitchControllerManager.GetState(currentNpadId); } }
    public SwitchRemappingSinglePlayer SinglePlayerRemapping { get; private set; }
    public SwitchRemappingTwoPlayerFull TwoPlayerFullRemapping { get; private set; }
    public SwitchRemappingTwoPlayerJoycon TwoPlayerJoyConRemapping { get; private set; }

    /// <summary>
    /// Sets remapping scheme the input source should use for button inputs.
    /// </summary>
    /// <param name="singlePlayer"></param>
    /// <param name="twoPlayerFull"></param>
    /// <param name="twoPlayerJoycon"></param>
    public void SetRemappingScheme(SwitchRemappingSinglePlayer singlePlayer, SwitchRemappingTwoPlayerFull twoPlayerFull, SwitchRemappingTwoPlayerJoycon twoPlayerJoycon)
    {
        // Local that shadows the field; it is worked out by identity against InputHandler and used
        // only in the log line.
        bool playerOne = InputHandler.PlayerOneSwitchInputSource == this;

        // set remapping scheme
        Debug.Log("Remap for player " + (playerOne ? "one" : "two") + " set to " + "'single player': " + singlePlayer + ", two player full: " + twoPlayerFull + ", two player joycon: " + twoPlayerJoycon);
        SinglePlayerRemapping = singlePlayer;
        TwoPlayerFullRemapping = twoPlayerFull;
        TwoPlayerJoyConRemapping = twoPlayerJoycon;

        // The enum properties above keep the chosen schemes for reading back; the readers use only
        // these dictionaries.
        singlePlayerRemapping = SwitchControllerRemappings.GetRemapping(singlePlayer);
        twoPlayerFullRemapping = SwitchControllerRemappings.GetRemapping(twoPlayerFull);
        twoPlayerJoyconRemapping = SwitchControllerRemappings.GetRemapping(twoPlayerJoycon);

        // Listeners are notified only after all three properties and dictionaries are updated.
        ControllerUpdated.Broadcast();
    }

    public void ResetDisconnectBroadcast()
    {
        disconnectedBroadcast = false;
    }

    public List<InputMethod> GetInputMethods()
    {
        return inputMethods;
    }

    public float GetInputValue(InputMethod input)
    {
        // This lookup sits outside the try below, so an unknown InputMethod is not caught there.
        nn.hid.NpadButton switchButton = switchInputMethods[input];
        // Style changes are seen at most once per 60 frames here, unless SetNPadId runs sooner.
        if (Time.frameCount % 60 == 0)
        {
            style = SwitchControllerManager.GetCurrentStyle(currentNpadId);
            pauseControl = PauseControl.Instance;
        }

        try
        {
            nn.hid.NpadState state = SwitchControllerManager.GetState(currentNpadId);
            // Zero attributes count as a disconnect. Reading still continues and returns whatever
            // the state holds.
            if (state.attributes == 0)
            {
                if (!disconnectedBroadcast)
                {
                    disconnectedBroadcast = true;
                    ControllerDisconnected.Broadcast();
                }
            }
            inMenuScreen = !GameManager.IsGameLevel || pauseControl.IsPaused;
            // Examples: Handheld always goes here. A FullKey pad in two-player mode goes here
            // while paused, and to the multiplayer reader in an unpaused level.
            if (style == nn.hid.NpadStyle.Handheld || ((SwitchControllerManager.SinglePlayer || inMenuScreen) && (style == nn.hid.NpadStyle.FullKey || style == nn.hid.NpadStyle.JoyDual)))
            {
                // handheld, or a full controller in single player mode or in the menu/pause screen
                return GetSinglePlayerFullControllerButton(state, switchButton);
            }
            else if (SwitchControllerManager.SinglePlayer == false && (style == nn.hid.NpadStyle.FullKey || style == nn.hid.NpadStyle.JoyDual))
            {
                // full controller for each player
                return GetMultiplayerFullControllerInput(state, switchButton, style);
            }
            // Every other style, including JoyLeft and JoyRight, and full controllers when none of
            // the above matched.
            return GetSingleJoyConInputButton(state, switchButton);
        }
        catch (KeyNotFoundException)
        {
            // Logs and reads as released instead of throwing.
            Debug.LogError("Couldn't find given button in dictionary: " + switchButton);
            return 0;
        }
    }

    public void SetNPadId(nn.hid.NpadId newId)
    {
        // Styles are refreshed before the new id's style is logged and cached below.
        SwitchControllerManager.UpdateStyles();
        Debug.Log("New npadid set, player one: " + playerOne + ", new id: " + newId + ", style: " + SwitchControllerManager.GetCurrentStyle(newId));
        Debug.Log("new npadid set, current connected controllers:\n" + SwitchControllerManager.GetConnectedControllerDebugInfo());
        currentNpadId = newId;
        style = SwitchControllerManager.GetCurrentStyle(currentNpadId);
        // The manager is told which npad this player now uses before listeners are notified.
        SwitchControllerManager.SetActiveNpad(playerOne, newId);
        ControllerUpdated.Broadcast();
    }

    public void ToggleIgnoreRemapping(bool ignore)
    {
        ignoreRemapping = ignore;
    }

    /// <summary>
    /// Example: in a level, a request for X becomes R via HandheldReMappings. If the single-player
    /// remapping maps R to ZR, ZR's bit is tested.
    /// </summary>
    private float GetSinglePlayerFullControllerButton(nn.hid.NpadState state, nn.hid.NpadButton button)
    {
        nn.hid.NpadButton newButton;
        // outside of menus and pause, map to the handheld layout
        if (!inMenuScreen)
        {
            if (HandheldReMappings.TryGetValue(button, out newButton))
            {
                button = newButton;
            }
        }
        // check if a remapping can be found
        if (!ignoreRemapping && singlePlayerRemapping != null && singlePlayerRemapping.TryGetValue(button, out newButton))
        {
            button = newButton;
        }
        float value = 0;


        // get event from the given state.
        if (button == LeftStickXAxis)
        {
            value = state.analogStickL.x / 32767f;
        }
        else if (button == LeftStickYAxis)
        {
            value = state.analogStickL.y / 32767f;
        }
        else if (button == RightStickXAxis)
        {
            value = state.analogStickR.x / 32767f;
        }
        else if (button == RightStickYAxis)
        {
            value = state.analogStickR.y / 32767f;
        }
        else if ((state.buttons & button) != 0)
        {
            value = 1;
        }

        return value;
    }

    /// <summary>
    /// Trace: a DPadLeft request (Left) becomes A through LeftToRightMappings, then StickL through
    /// SinglePlayerFullControllerMappings. A LeftStickX request becomes RightStickXAxis and then
    /// LeftStickXAxis again.
    /// </summary>
    private float GetMultiplayerFullControllerInput(nn.hid.NpadState state, nn.hid.NpadButton button, nn.hid.NpadStyle style)
    {
        nn.hid.NpadButton newButton;
        if (LeftToRightMappings.TryGetValue(button, out newButton))
        {
            button = newButton;
        }
        // Always true when called from GetInputValue, which only dispatches FullKey or JoyDual
        // here.
        if (style == nn.hid.NpadStyle.FullKey || style == nn.hid.NpadStyle.JoyDual)
        {
            if (SinglePlayerFullControllerMappings.TryGetValue(button, out newButton))
            {
                button = newButton;
            }
        }
        if (!ignoreRemapping && twoPlayerFullRemapping != null && twoPlayerFullRemapping.TryGetValue(button, out newButton))
        {
            button = newButton;
        }
        if (button == LeftStickXAxis)
        {
            return state.analogStickL.x / 32767f;

        }
        else if (button == LeftStickYAxis)
        {
            return state.analogStickL.y / 32767f;
        }
        else if (button == RightStickXAxis)
        {
            return state.analogStickR.x / 32767f;
        }
        else if (button == RightStickYAxis)
        {
            return state.analogStickR.y / 32767f;
        }
        else if ((state.buttons & button) != 0)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Mirroring happens only for player one on JoyLeft (right to left) or player two on JoyRight
    /// (left to right). The style is read fresh here rather than from the cached field.
    /// </summary>
    private float GetSingleJoyConInputButton(nn.hid.NpadState state, nn.hid.NpadButton button)
    {
        nn.hid.NpadButton newButton;
        if (playerOne && SwitchControllerManager.GetCurrentStyle(currentNpadId) == nn.hid.NpadStyle.JoyLeft)
        {
            if (RightToLeftMappings.TryGetValue(button, out newButton))
            {
                button = newButton;
            }
        }

        else if (!playerOne && SwitchControllerManager.GetCurrentStyle(currentNpadId) == nn.hid.NpadStyle.JoyRight)
        {
            if (LeftToRightMappings.TryGetValue(button, out newButton))
            {
                button = newButton;
            }
        }
        if (!ignoreRemapping && twoPlayerJoyconRemapping != null && twoPlayerJoyconRemapping.TryGetValue(button, out newButton))
        {
            button = newButton;
        }

        // Axes are rotated for a sideways-held Joy-Con. The X request returns minus the left
        // stick's y, so raw y 32767 gives -1. The right stick returns y for X and minus x for Y.
        if (button == LeftStickXAxis)
        {
            return -state.analogStickL.y / 32767f;
        }
        else if (button == LeftStickYAxis)
        {
            return state.analogStickL.x / 32767f;
        }
        else if (button == RightStickXAxis)
        {
            return state.analogStickR.y / 32767f;
        }
        else if (button == RightStickYAxis)
        {
            return -state.analogStickR.x / 32767f;
        }
        else if ((state.buttons & button) != 0)
        {
            return 1;
        }
        return 0;
    }
}
