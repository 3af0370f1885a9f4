/*
 * Polls Switch controllers through the nn.hid Npad API once per frame, and offers two listening
 * modes and per-player confirmation prompts for assigning controllers. SetupSwitchInput must run
 * first. HandleControllerInput then refreshes the cached style of each id, reads button state into
 * a nine-slot array (slot 0 is the handheld, slot i is the id GetIdFromIndex gives), and
 * dispatches to whichever listening mode or confirmation listeners are active. While any of those
 * is active, styles refresh every frame and every controller is read, not only the two player ids.
 * Callbacks return true to end their mode or to remove their listener.
 */
using System.Collections.Generic;

using UnityEngine;

public class SwitchControllerManager
{
    /// <summary>
    /// Fires with the new HandheldActive value whenever HandleControllerInput sees it differ from
    /// the last frame's value. DeactivateListeningMode clears its listeners.
    /// </summary>
    public static readonly EventBroadcaster HandheldStateChanged = new EventBroadcaster();

    private static PauseControl pauseControl;

    /// <summary>
    /// Button-listening mode. While it is set, the first controller to newly press a face button or
    /// D-pad direction is passed to the callback with its cached style, and a true return ends the
    /// mode.
    /// </summary>
    private static bool listeningMode;
    private static System.Func<nn.hid.NpadId, nn.hid.NpadStyle, bool> listeningModeCallback;

    /// <summary>
    /// Bumper-listening mode waits for L+R on a full controller or handheld, SL+SR on a single
    /// Joy-Con, or L on a left Joy-Con together with R on a right one. A true callback return ends
    /// the mode.
    /// </summary>
    private static bool bumperListeningMode;
    private static System.Func<nn.hid.NpadId, nn.hid.NpadId?, nn.hid.NpadStyle, bool> bumperListeningModeCallback;
    /// <summary>
    /// AddConfirmationListener keeps one listener per player. During a pass, removals are gathered
    /// in the second list and applied afterwards, so the index loop never sees the list shrink.
    /// </summary>
    private static List<ConfirmationListener> confirmationListeners = new List<ConfirmationListener>();
    private static List<ConfirmationListener> confirmationRemoveList = new List<ConfirmationListener>();

    /// <summary>
    /// Holds the last value broadcast through HandheldStateChanged. It starts false, so a handheld
    /// detected after the first style refresh is broadcast once.
    /// </summary>
    private static bool handheldWasActive = false;

    /// <summary>
    /// The handheld plus eight numbered ids; this sizes both the state array and the snapshot
    /// array.
    /// </summary>
    private const int controllerCount = 9;
    private static nn.hid.NpadState[] npadStates = new nn.hid.NpadState[controllerCount];
    /// <summary>
    /// For each slot, the buttons already held when listening mode started. A bit is cleared as its
    /// button is released, so that button can only trigger after a fresh press.
    /// </summary>
    private static nn.hid.NpadButton[] listenModePrePressedButtons = new nn.hid.NpadButton[controllerCount];
    /// <summary>
    /// The two player slots: index 0 is player one and index 1 is player two. Outside paused
    /// states, only these ids and the handheld are read each frame.
    /// </summary>
    private static readonly nn.hid.NpadId[] activeNpadIds = { nn.hid.NpadId.No1, nn.hid.NpadId.No2 };

    /// <summary>
    /// Reads the cached style, so outside paused states it can lag the hardware by up to 60 frames.
    /// </summary>
    public static bool HandheldActive { get { return currentNpadStyles[nn.hid.NpadId.Handheld] == nn.hid.NpadStyle.Handheld; } }

    public static IEnumerable<nn.hid.NpadState> NpadStates { get { return npadStates; } }

    public static bool SinglePlayer { get; private set; }

    /// <summary>
    /// Must run before HandleControllerInput. It creates the nine state slots, restricts styles to
    /// the five listed, makes handheld mode need both Joy-Cons attached (Dual), sets horizontal
    /// grip for single Joy-Cons, and limits ids to validNpadIds.
    /// </summary>
    public static void SetupSwitchInput()
    {
        nn.hid.Npad.Initialize();
        for (int i = 0; i < controllerCount; i++)
        {
            npadStates[i] = new nn.hid.NpadState();
        }
        nn.hid.Npad.SetSupportedStyleSet(
            nn.hid.NpadStyle.JoyDual |
            nn.hid.NpadStyle.JoyLeft |
            nn.hid.NpadStyle.JoyRight |
            nn.hid.NpadStyle.FullKey |
            nn.hid.NpadStyle.Handheld);

        nn.hid.NpadJoy.SetHandheldActivationMode(nn.hid.NpadHandheldActivationMode.Dual);
        nn.hid.NpadJoy.SetHoldType(nn.hid.NpadJoyHoldType.Horizontal);
        nn.hid.Npad.SetSupportedIdType(validNpadIds);

        SwitchVibrationController.Instance.Init();
    }

    /// <summary>
    /// Per-frame entry point, and the order of steps matters. Styles must be fresh before states
    /// are read with them, and states must be read before the listening and confirmation updates
    /// test them.
    /// </summary>
    public static void HandleControllerInput()
    {
        if (HandheldActive != handheldWasActive)
        {
            HandheldStateChanged.Broadcast(HandheldActive);
            handheldWasActive = HandheldActive;
        }

        // Any listening or confirmation state counts as paused, which widens polling to every
        // controller.
        bool gameIsPaused = listeningMode || bumperListeningMode || confirmationListeners.Count > 0;
        // Style queries are throttled to every 60th frame (for example frames 60, 120 and 180)
        // unless something is listening and needs plug changes at once.
        if (Time.frameCount % 60 == 0 || gameIsPaused)
        {
            UpdateStyles();
        }

        if (HandheldActive || gameIsPaused)
        {
            HandleInput(0, nn.hid.NpadId.Handheld);
        }

        // Starts at 1 because slot 0 is the handheld, which is read above.
        for (int i = 1; i < controllerCount; i++)
        {
            nn.hid.NpadId currentId = validNpadIds[i];
            if (gameIsPaused || activeNpadIds[0] == currentId || activeNpadIds[1] == currentId)
            {
                HandleInput(i, currentId);
            }
        }

        SwitchVibrationController.Instance.Update();

        if (listeningMode)
        {
            UpdateListeningMode();
        }

        if (bumperListeningMode)
        {
            UpdateBumperListeningMode();
        }

        if (gameIsPaused)
        {
            UpdateConfirmationListeners();
        }
    }

    /// <summary>
    /// Returns the style cached by the last UpdateStyles rather than a live query; the value is
    /// None until the first refresh.
    /// </summary>
    public static nn.hid.NpadStyle GetCurrentStyle(nn.hid.NpadId id)
    {
        return currentNpadStyles[id];
    }

    /// <summary>
    /// Refreshes styles right away so the merged pair reads as JoyDual without waiting for the
    /// 60-frame refresh.
    /// </summary>
    public static void MergeJoyCons(nn.hid.NpadId first, nn.hid.NpadId second)
    {
        nn.hid.NpadJoy.MergeSingleAsDual(first, second);
        UpdateStyles();
    }

    /// <summary>
    /// Repeats whole passes, refreshing styles after each, until no cached style is JoyDual. A pass
    /// that finds one sets it to single assignment and forces another pass to confirm the change.
    /// </summary>
    public static void SplitAllJoyCons()
    {
        bool somethingChanged;
        do
        {
            somethingChanged = false;
            for (int i = 0; i < validNpadIds.Length; i++)
            {
                if (GetCurrentStyle(validNpadIds[i]) == nn.hid.NpadStyle.JoyDual)
                {
                    nn.hid.NpadJoy.SetAssignmentModeSingle(validNpadIds[i]);
                    somethingChanged = true;
                }
            }
            UpdateStyles();
        } while (somethingChanged);
    }

    /// <summary>
    /// playerOne picks slot 0 and otherwise slot 1. Vibration devices are re-bound because the
    /// target controller changed.
    /// </summary>
    public static void SetActiveNpad(bool playerOne, nn.hid.NpadId id)
    {
        activeNpadIds[playerOne ? 0 : 1] = id;
        SwitchVibrationController.Instance.ReInitPlayerVibrationDevices();
    }

    /// <summary>
    /// Inverse of GetIdFromIndex: the handheld is slot 0, and any other id is one slot past its
    /// numeric value.
    /// </summary>
    public static nn.hid.NpadState GetState(nn.hid.NpadId id)
    {
        return id == nn.hid.NpadId.Handheld ? npadStates[0] : npadStates[(int)id + 1];
    }

    /// <summary>
    /// Deactivating first drops any bumper mode, so at most one mode runs at a time. The snapshot
    /// stops a button held during activation from firing at once.
    /// </summary>
    public static void ActivateListeningMode(System.Func<nn.hid.NpadId, nn.hid.NpadStyle, bool> callback)
    {
        DeactivateListeningMode();
        listeningMode = true;
        listeningModeCallback = callback;
        for (int i = 0; i < npadStates.Length; i++)
        {
            listenModePrePressedButtons[i] = npadStates[i].buttons;
        }
    }

    /// <summary>
    /// Splits every dual Joy-Con pair so each half can be pressed and paired on its own.
    /// </summary>
    public static void ActivateBumperListeningMode(System.Func<nn.hid.NpadId, nn.hid.NpadId?, nn.hid.NpadStyle, bool> callback)
    {
        DeactivateListeningMode();
        bumperListeningMode = true;
        bumperListeningModeCallback = callback;
        SplitAllJoyCons();
    }

    /// <summary>
    /// Both Activate methods call this first. Besides the mode state, it also removes every
    /// HandheldStateChanged listener.
    /// </summary>
    public static void DeactivateListeningMode()
    {
        listeningMode = false;
        listeningModeCallback = null;
        bumperListeningMode = false;
        bumperListeningModeCallback = null;
        HandheldStateChanged.ClearListeners();
    }

    public static void SetSinglePlayerMode(bool singlePlayer)
    {
        SinglePlayer = singlePlayer;
    }

    /// <summary>
    /// Builds one line per slot from the cached styles, in the form "id &lt;id&gt; :
    /// &lt;style&gt;".
    /// </summary>
    public static string GetConnectedControllerDebugInfo()
    {
        System.Text.StringBuilder info = new System.Text.StringBuilder();
        for (int i = 0; i < controllerCount; i++)
        {
            info.AppendFormat("id {0} : {1}\n", GetIdFromIndex(i), GetCurrentStyle(GetIdFromIndex(i)));
        }
        return info.ToString();
    }

    /// <summary>
    /// Replaces the first existing listener for the same player, so each player keeps one prompt.
    /// Id2 lets either half of a split pair answer the prompt.
    /// </summary>
    public static void AddConfirmationListener(nn.hid.NpadId id, nn.hid.NpadId? id2, nn.hid.NpadStyle style, System.Func<bool, bool> callback, bool playerOne)
    {
        for (int i = 0; i < confirmationListeners.Count; i++)
        {
            if (confirmationListeners[i].PlayerOne == playerOne)
            {
                confirmationListeners.RemoveAt(i);
                break;
            }
        }
        confirmationListeners.Add(new ConfirmationListener
        {
            Id = id,
            Id2 = id2,
            Style = style,
            Callback = callback,
            PlayerOne = playerOne
        });
    }

    public static void ClearConfirmationListeners()
    {
        confirmationListeners.Clear();
    }

    /// <summary>
    /// Refreshes every cached style from the hardware and also stores the current PauseControl
    /// instance.
    /// </summary>
    public static void UpdateStyles()
    {
        for (int i = 0; i < validNpadIds.Length; i++)
        {
            currentNpadStyles[validNpadIds[i]] = nn.hid.Npad.GetStyleSet(validNpadIds[i]);
        }
        pauseControl = PauseControl.Instance;
    }

    /// <summary>
    /// Full controllers confirm with A or D-pad Right and cancel with B or Down. A single Joy-Con
    /// held sideways uses X or Down to confirm and A or Left to cancel. Either bound id may answer,
    /// and confirm is tested first, so holding both confirms. A held button calls the callback
    /// every frame until the callback returns true.
    /// </summary>
    private static void UpdateConfirmationListeners()
    {
        nn.hid.NpadButton confirmButton = nn.hid.NpadButton.A | nn.hid.NpadButton.Right;
        nn.hid.NpadButton confirmButtonJoyCon = nn.hid.NpadButton.X | nn.hid.NpadButton.Down;
        nn.hid.NpadButton cancelButton = nn.hid.NpadButton.B | nn.hid.NpadButton.Down;
        nn.hid.NpadButton cancelButtonJoyCon = nn.hid.NpadButton.A | nn.hid.NpadButton.Left;

        for (int i = 0; i < confirmationListeners.Count; i++)
        {
            ConfirmationListener listener = confirmationListeners[i];

            nn.hid.NpadButton currentConfirmButton = confirmButton;
            nn.hid.NpadButton currentCancelButton = cancelButton;
            if (listener.Style == nn.hid.NpadStyle.JoyLeft || listener.Style == nn.hid.NpadStyle.JoyRight)
            {
                currentConfirmButton = confirmButtonJoyCon;
                currentCancelButton = cancelButtonJoyCon;
            }

            if ((GetState(listener.Id).buttons & currentConfirmButton) != 0 ||
                (listener.Id2 != null && (GetState(listener.Id2.Value).buttons & currentConfirmButton) != 0))
            {
                if (listener.Callback(true))
                {
                    confirmationRemoveList.Add(listener);
                }
            }
            else if ((GetState(listener.Id).buttons & currentCancelButton) != 0 ||
                (listener.Id2 != null && (GetState(listener.Id2.Value).buttons & currentCancelButton) != 0))
            {
                if (listener.Callback(false))
                {
                    confirmationRemoveList.Add(listener);
                }
            }
        }
        // Removal runs after the loop so indices stay valid while callbacks run.
        for (int i = 0; i < confirmationRemoveList.Count; i++)
        {
            confirmationListeners.Remove(confirmationRemoveList[i]);
        }
        confirmationRemoveList.Clear();
    }

    /// <summary>
    /// Every defined button flag, used to clear released bits one at a time.
    /// </summary>
    private static nn.hid.NpadButton[] buttonValues = (nn.hid.NpadButton[])System.Enum.GetValues(typeof(nn.hid.NpadButton));

    /// <summary>
    /// First clears snapshot bits for buttons that have been released. It then accepts only
    /// activation buttons that are not still held from the snapshot. The first controller with such
    /// a press ends the scan for this frame, whatever the callback returns.
    /// </summary>
    private static void UpdateListeningMode()
    {
        for (int i = 0; i < npadStates.Length; i++)
        {
            for (int j = 0; j < buttonValues.Length; j++)
            {
                if ((listenModePrePressedButtons[i] & buttonValues[j]) != 0 && (npadStates[i].buttons & buttonValues[j]) == 0)
                {
                    // This is the same array reference, so the snapshot is updated in place.
                    var temp = listenModePrePressedButtons;
                    temp[i] = temp[i] & ~buttonValues[j];
                }
            }

            // Masking drops activation buttons held since activation. For example, if A was held, only
            // B, X, Y and the D-pad count until A is released.
            nn.hid.NpadButton realPressedButtons = listenActivationButton & ~listenModePrePressedButtons[i];
            if ((npadStates[i].buttons & realPressedButtons) != 0)
            {
                nn.hid.NpadId id = GetIdFromIndex(i);
                if (listeningModeCallback(id, GetCurrentStyle(id)))
                {
                    DeactivateListeningMode();
                }
                return;
            }
        }
    }

    /// <summary>
    /// The face buttons and D-pad directions that count as a press in listening mode.
    /// </summary>
    private static nn.hid.NpadButton listenActivationButton = nn.hid.NpadButton.A | nn.hid.NpadButton.B | nn.hid.NpadButton.X | nn.hid.NpadButton.Y | nn.hid.NpadButton.Left | nn.hid.NpadButton.Up | nn.hid.NpadButton.Right | nn.hid.NpadButton.Down;
    /// <summary>
    /// Slot indices of the single left and right Joy-Cons found this frame. The lists are reused on
    /// each call to pair L on one Joy-Con with R on another.
    /// </summary>
    private static List<int> leftJoyCons = new List<int>();
    private static List<int> rightJoyCons = new List<int>();

    /// <summary>
    /// Scans each slot by its cached style. A full controller or handheld answers with L+R, and a
    /// single Joy-Con with SL+SR on its rail. A dual pair pressing SL+SR is split so its halves can
    /// answer singly. A false callback return lets the scan continue.
    /// </summary>
    private static void UpdateBumperListeningMode()
    {
        leftJoyCons.Clear();
        rightJoyCons.Clear();

        for (int i = 0; i < npadStates.Length; i++)
        {
            nn.hid.NpadId currentId = GetIdFromIndex(i);
            nn.hid.NpadStyle style = GetCurrentStyle(currentId);
            // The comparison is exact equality, so a style set with extra bits matches none of
            // these branches.
            if (style == nn.hid.NpadStyle.FullKey || style == nn.hid.NpadStyle.Handheld)
            {
                //Bumpers for full controllers and handheld
                if ((npadStates[i].buttons & nn.hid.NpadButton.R) != 0 && (npadStates[i].buttons & nn.hid.NpadButton.L) != 0)
                {
                    if (bumperListeningModeCallback(currentId, null, style))
                    {
                        DeactivateListeningMode();
                        return;
                    }
                }
            }
            else if (style == nn.hid.NpadStyle.JoyLeft || style == nn.hid.NpadStyle.JoyRight)
            {
                if (style == nn.hid.NpadStyle.JoyLeft)
                {
                    leftJoyCons.Add(i);
                }
                else
                {
                    rightJoyCons.Add(i);
                }

                //Bumpers for single joy cons
                if (((npadStates[i].buttons & nn.hid.NpadButton.LeftSR) != 0 && (npadStates[i].buttons & nn.hid.NpadButton.LeftSL) != 0) ||
                    ((npadStates[i].buttons & nn.hid.NpadButton.RightSR) != 0 && (npadStates[i].buttons & nn.hid.NpadButton.RightSL) != 0))
                {
                    if (bumperListeningModeCallback(currentId, null, style))
                    {
                        DeactivateListeningMode();
                        return;
                    }
                }
            }
            else if (style == nn.hid.NpadStyle.JoyDual)
            {
                //Split dual joy cons
                if (((npadStates[i].buttons & nn.hid.NpadButton.LeftSR) != 0 && (npadStates[i].buttons & nn.hid.NpadButton.LeftSL) != 0) ||
                    ((npadStates[i].buttons & nn.hid.NpadButton.RightSR) != 0 && (npadStates[i].buttons & nn.hid.NpadButton.RightSL) != 0))
                {
                    // Styles refresh at once so later slots, and the next frame, see the halves as
                    // single.
                    nn.hid.NpadJoy.SetAssignmentModeSingle(currentId);
                    UpdateStyles();
                }
            }
        }

        // Pairs the first left Joy-Con holding L with the first right Joy-Con holding R. For
        // example, slots 3 and 4 become (GetIdFromIndex(3), GetIdFromIndex(4), JoyDual). After one
        // such pair the scan stops for this frame.
        for (int i = 0; i < leftJoyCons.Count; i++)
        {
            if ((npadStates[leftJoyCons[i]].buttons & nn.hid.NpadButton.L) != 0)
            {
                for (int j = 0; j < rightJoyCons.Count; j++)
                {
                    if ((npadStates[rightJoyCons[j]].buttons & nn.hid.NpadButton.R) != 0)
                    {
                        if (bumperListeningModeCallback(GetIdFromIndex(leftJoyCons[i]), GetIdFromIndex(rightJoyCons[j]), nn.hid.NpadStyle.JoyDual))
                        {
                            DeactivateListeningMode();
                        }
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Slot 0 is the handheld; slot i is the id whose value is i - 1.
    /// </summary>
    private static nn.hid.NpadId GetIdFromIndex(int index)
    {
        return index == 0 ? nn.hid.NpadId.Handheld : (nn.hid.NpadId)(index - 1);
    }

    /// <summary>
    /// Seeded with None for every id so lookups by these nine ids never miss before the first
    /// UpdateStyles.
    /// </summary>
    private static Dictionary<nn.hid.NpadId, nn.hid.NpadStyle> currentNpadStyles = new Dictionary<nn.hid.NpadId, nn.hid.NpadStyle>(new NpadIdComparer())
    {
        { nn.hid.NpadId.Handheld, nn.hid.NpadStyle.None },
        { nn.hid.NpadId.No1, nn.hid.NpadStyle.None },
        { nn.hid.NpadId.No2, nn.hid.NpadStyle.None },
        { nn.hid.NpadId.No3, nn.hid.NpadStyle.None },
        { nn.hid.NpadId.No4, nn.hid.NpadStyle.None },
        { nn.hid.NpadId.No5, nn.hid.NpadStyle.None },
        { nn.hid.NpadId.No6, nn.hid.NpadStyle.None },
        { nn.hid.NpadId.No7, nn.hid.NpadStyle.None },
        { nn.hid.NpadId.No8, nn.hid.NpadStyle.None }
    };

    /// <summary>
    /// Handheld first, then No1 to No8. HandleControllerInput reads slot i with the id at position
    /// i.
    /// </summary>
    private static readonly nn.hid.NpadId[] validNpadIds = new nn.hid.NpadId[] { nn.hid.NpadId.Handheld, nn.hid.NpadId.No1, nn.hid.NpadId.No2, nn.hid.NpadId.No3,
                                                                          nn.hid.NpadId.No4, nn.hid.NpadId.No5, nn.hid.NpadId.No6, nn.hid.NpadId.No7, nn.hid.NpadId.No8};

    /// <summary>
    /// Returns the first of the two player ids whose cached style exactly equals style, or null if
    /// none does.
    /// </summary>
    private static nn.hid.NpadId? FindControllerWithStyle(nn.hid.NpadStyle style)
    {
        for (int i = 0; i < activeNpadIds.Length; i++)
        {
            if (currentNpadStyles[activeNpadIds[i]] == style)
            {
                return activeNpadIds[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Fills the slot by reference, using the cached style for that id.
    /// </summary>
    private static void HandleInput(int controllerIndex, nn.hid.NpadId npadId)
    {
        nn.hid.Npad.GetState(ref npadStates[controllerIndex], npadId, currentNpadStyles[npadId]);
    }

    /// <summary>
    /// One pending prompt: the ids whose buttons answer it, the style that selects the button set,
    /// and the owning player.
    /// </summary>
    private class ConfirmationListener
    {
        public nn.hid.NpadId Id;
        public nn.hid.NpadId? Id2;
        public nn.hid.NpadStyle Style;
        public System.Func<bool, bool> Callback;
        public bool PlayerOne;
    }
}
