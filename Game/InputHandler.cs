using System;
using System.Collections.Generic;
using System.Linq;
using DaltaFen.Recycling;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Class the handles how player input is taken in
/// </summary>
public class InputHandler
{
    /// <summary>
    /// All possible input sources in the game
    /// </summary>
    private static List<InputSource> inputSources = new List<InputSource>();

    /// <summary>
    /// Player one input source
    /// </summary>
    public static GamepadInputSource PlayerOneInputSource
    {
        get;
        private set;
    }

    /// <summary>
    /// Player two input source
    /// </summary>
    public static GamepadInputSource PlayerTwoInputSource
    {
        get;
        private set;
    }

    /// <summary>
    /// Player one switch input source
    /// </summary>
    public static SwitchControllerInputSource PlayerOneSwitchInputSource
    {
        get;
        private set;
    }

    /// <summary>
    /// Player two switch input source
    /// </summary>
    public static SwitchControllerInputSource PlayerTwoSwitchInputSource
    {
        get;
        private set;
    }

    /// <summary>
    /// All input methods that are being polled
    /// </summary>
    private static Dictionary<InputMethod, float> oldInputMethodValues = new Dictionary<InputMethod, float>();

    /// <summary>
    /// Broadcaster for input events
    /// </summary>
    public static readonly EventBroadcaster InputChanged = new EventBroadcaster();

    private static bool IgnoreStandardInput = false;

    private static bool AllowSwitchControllerDisconnectedPopup = false;

    private static bool inControlManagerCreated = false;

    /// <summary>
    /// All possible UnityInputDevices available
    /// </summary>
    public static List<InControl.UnityInputDevice> AvailableInputDeviecs
    {
        get
        {
            // Entries that are not UnityInputDevice become null under "as" and are filtered out,
            // so XInput devices never appear here. A new list is built on every read.
            return InControl.InputManager.Devices.Select(d => d as InControl.UnityInputDevice).Where(d => d != null).ToList();
        }
    }

    /// <summary>
    /// Recycler for input event args
    /// </summary>
    private static GenericRecycler<InputEventArguments> inputEventArgsRecycler = new GenericRecycler<InputEventArguments>();

    /// <summary>
    /// Static constructor
    /// </summary>
    static InputHandler()
    {
        // Setup the input sources
        SetupInputSources();

        // The static constructor runs only once, so if LifetimeManager does not exist yet at that
        // point, OnSceneDestroy is never registered.
        if (LifetimeManager.Instance != null)
        {
            LifetimeManager.Instance.OnSceneDestroy.AddListener(OnSceneDestroy);
        }

        // Each scene load resets IgnoreStandardInput and the Switch popup flag (see
        // SceneManager_sceneLoaded).
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    /// <summary>
    /// Tells the InputHandler to not broadcast input speicifically keyboard input while on the settings screens so that we can have
    /// inputs that count everywhere while ignoring the keyboard while in the menus.
    /// </summary>
    /// <param name="ignore"></param>
    public static void SetIgnoreStandardInput(bool ignore)
    {
        IgnoreStandardInput = ignore;
    }
    
    public static void SetAllowSwitchControllerPopup(bool allow)
    {
        AllowSwitchControllerDisconnectedPopup = allow;
    }

    /// <summary>
    /// Adds an input source
    /// </summary>
    /// <param name="inputSource"></param>
    public static void AddInputSource(InputSource inputSource)
    {
        // A source already in the list is ignored. Adding a new one rebuilds the old-values map
        // with every value at 0, so inputs that are already held are reported once as changes from
        // 0.
        if (!inputSources.Contains(inputSource))
        {
            inputSources.Add(inputSource);
            InitOldValuesDictionary();
        }
    }

    /// <summary>
    /// Resets inputs
    /// </summary>
    public static void ResetInput()
    {
        // The two player gamepad sources are static properties, and SetupInputSources only creates
        // them when they are null, so they are reused here. The keyboard source is created again.
        inputSources = new List<InputSource>();
        oldInputMethodValues = new Dictionary<InputMethod, float>();
        SetupInputSources();
    }

    /// <summary>
    /// Whether or not the input handler has a specific input source
    /// </summary>
    /// <param name="inputSource"></param>
    /// <returns></returns>
    public static bool HasInputSource(InputSource inputSource)
    {
        return inputSources.Contains(inputSource);
    }

    /// <summary>
    /// Gets the input sources
    /// </summary>
    /// <returns></returns>
    public static List<InputSource> GetInputSources()
    {
        // This is the live list, so adding to it or removing from it changes what PollInput
        // iterates.
        return inputSources;
    }

    /// <summary>
    /// Polls all the input sources and tests for changes, broadcasting changes when needed
    /// </summary>
    public static void PollInput()
    {
        // While input is ignored, old values are not updated. A key that changes during that time
        // is compared against its stale value once polling resumes.
        if (!IgnoreStandardInput)
        {
            // Iterate over each input source
            for (int i = 0; i < inputSources.Count; i++)
            {
                // Get the specific input source at the index
                InputSource inputSource = inputSources[i];

                // Iterate over all input methods for a specific input source
                List<InputMethod> inputMethods = inputSource.GetInputMethods();
                // Every method must already be a key in oldInputMethodValues, otherwise the lookup
                // throws KeyNotFoundException. InputMethod has no Equals override, so lookup is by
                // reference and rebuilt method objects need InitOldValuesDictionary.
                for (int j = 0; j < inputMethods.Count; j++)
                {
                    // Get the current input method
                    InputMethod inputMethod = inputMethods[j];

                    // Read the input value
                    float value = inputSource.GetInputValue(inputMethod);

                    // Compare to old input values for changes
                    float oldValue = oldInputMethodValues[inputMethod];

                    // Broadcast any changes
                    if (value != oldValue && InputChanged != null)
                    {
                        // The args object is returned to the recycler as soon as Broadcast
                        // returns. Listeners must copy what they need and must not keep the
                        // reference.
                        InputEventArguments inputEventArgs = inputEventArgsRecycler.GetNew();
                        inputEventArgs.InputSource = inputSource;
                        inputEventArgs.InputMethod = inputMethod;
                        inputEventArgs.NewValue = value;
                        inputEventArgs.OldValue = oldValue;
                        InputChanged.Broadcast(inputEventArgs);
                        inputEventArgsRecycler.Release(inputEventArgs);
                    }

                    // Set the input method's value in the dictionary
                    oldInputMethodValues[inputMethod] = value;
                }
            }
        }
    }

    /// <summary>
    /// Finds an input source by the given name
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static InputSource FindInputSource(string name)
    {
        foreach (InputSource inputSource in inputSources)
        {
            // The first source whose name matches wins. Returns null when no source matches.
            if (inputSource.Name == name)
            {
                return inputSource;
            }
        }
        return null;
    }

    /// <summary>
    /// Finds an input method by the given name
    /// </summary>
    /// <param name="inputSourceName"></param>
    /// <param name="inputMethodName"></param>
    /// <returns></returns>
    public static InputMethod FindInputMethod(string inputSourceName, string inputMethodName)
    {
        // Returns null if either the source name or the method name has no match.
        foreach (InputSource inputSource in InputHandler.inputSources)
        {
            if (inputSource.Name == inputSourceName)
            {
                foreach (InputMethod inputMethod in inputSource.GetInputMethods())
                {
                    if (inputMethod.InputName == inputMethodName)
                    {
                        return inputMethod;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Index 0 means player one and any other index means player two. If the other player holds the
    /// device, that player is disconnected first so the device is never held by both. It is
    /// reconnected with null only after the target has taken the device.
    /// </summary>
    public static void SwapPlayerController(int playerIndex, InControl.UnityInputDevice device)
    {
        GamepadInputSource target = playerIndex == 0 ? PlayerOneInputSource : PlayerTwoInputSource;
        GamepadInputSource other = playerIndex == 0 ? PlayerTwoInputSource : PlayerOneInputSource;
        bool swap = false;
        if (other.InputDevice == device)
        {
            other.DisconnectCurrent();
            swap = true;
        }
        target.DetachXInputDevice();
        target.ConnectToNewDevice(device);

        if (swap)
        {
            other.ConnectToNewDevice(null);
        }      
    }

    /// <summary>
    /// Resets dic
    /// </summary>
    public static void InitOldValuesDictionary()
    {
        // Starts every method at 0 instead of its current reading, so the first poll afterward
        // reports inputs that are already non-zero.
        oldInputMethodValues = new Dictionary<InputMethod, float>();
        foreach (InputSource inputSource in inputSources)
        {
            foreach (InputMethod inputMethod in inputSource.GetInputMethods())
            {
                oldInputMethodValues[inputMethod] = 0;
            }
        }
    }

    public static void UpdateSwitchControllerSchemes()
    {
        // SaveSystem.Instance and both Switch sources must be set before this is called, or it
        // throws NullReferenceException.
        var remap = SaveSystem.Instance.SwitchRemap;
        // The single-player scheme is shared by both players. The full-controller and Joy-Con
        // two-player schemes are separate for each player.
        PlayerOneSwitchInputSource.SetRemappingScheme(remap.SwitchRemapSinglePlayer, remap.SwitchRemapTwoPlayerFullPlayerOne, remap.SwitchRemapTwoPlayerJoyConPlayerOne);
        PlayerTwoSwitchInputSource.SetRemappingScheme(remap.SwitchRemapSinglePlayer, remap.SwitchRemapTwoPlayerFullPlayerTwo, remap.SwitchRemapTwoPlayerJoyConPlayerTwo);
    }

    public static void ToggleSwitchIgnoreRemapping(bool ignore)
    {
        PlayerOneSwitchInputSource.ToggleIgnoreRemapping(ignore);
        PlayerTwoSwitchInputSource.ToggleIgnoreRemapping(ignore);
    }

    /// <summary>
    /// Setup input sources (add to list)
    /// </summary>
    private static void SetupInputSources()
    {
        // The manager object is marked DontDestroyOnLoad so it outlives scene loads. It is
        // created, and both device handlers subscribed, only on the first call.
        if (!inControlManagerCreated)
        {
            inControlManagerCreated = true;
            var manager = UnityEngine.Object.Instantiate(Resources.Load("InControlManager"));
            UnityEngine.Object.DontDestroyOnLoad(manager);
            InControl.InputManager.OnDeviceDetached += InputManager_OnDeviceDetached;
            InControl.InputManager.OnDeviceAttached += InputManager_OnDeviceAttached;
        }

        // Reservations are cleared before player sources are created or reused.
        GamepadInputSource.ClearReservedDevices();

        if (PlayerOneInputSource == null)
        {
            PlayerOneInputSource = new GamepadInputSource(true);
        }

        if (PlayerTwoInputSource == null)
        {
            PlayerTwoInputSource = new GamepadInputSource(false);
        }

        // On the Switch its pads are the gamepads: their sources, named "Gamepad 0" and
        // "Gamepad 1" like the InControl ones, come first, so FindInputSource returns them.
        if (Application.platform == RuntimePlatform.Switch)
        {
            PlayerOneSwitchInputSource = new SwitchControllerInputSource(true);
            PlayerTwoSwitchInputSource = new SwitchControllerInputSource(false);
            // Its vibration set-up reads both sources' pads.
            SwitchControllerManager.SetupSwitchInput();
            PlayerOneSwitchInputSource.ControllerDisconnected.AddListener(OnSwitchControllerDisconnected);
            PlayerTwoSwitchInputSource.ControllerDisconnected.AddListener(OnSwitchControllerDisconnected);
            AddInputSource(PlayerOneSwitchInputSource);
            AddInputSource(PlayerTwoSwitchInputSource);
        }

        AddInputSource(PlayerOneInputSource);
        AddInputSource(PlayerTwoInputSource);
        AddInputSource(new KeyboardInputSource());
    }

    /// <summary>
    /// Called on a device being attached to the device
    /// </summary>
    /// <param name="obj"></param>
    private static void InputManager_OnDeviceAttached(InControl.InputDevice obj)
    {
        // XInput devices are skipped on both attach and detach.
        if (obj is InControl.XInputDevice)
        {
            return;
        }

        // Player one is filled first, and one attached device fills at most one empty player slot.
        // The popup appears only if the reconnect actually succeeded.
        if (PlayerOneInputSource != null && PlayerOneInputSource.Disconnected)
        {
            Debug.Log("reconnecting player one");
            PlayerOneInputSource.ConnectToNewDevice(null);
            // The cast assumes every device that is not XInput is a UnityInputDevice. Any other
            // type throws InvalidCastException.
            if (!PlayerOneInputSource.Disconnected) PopupMessage.Instance.ShowMessage(String.Format("{0} connected. Assigned to player one", ((InControl.UnityInputDevice)obj).Profile.Name), 2);
        }
        else if (PlayerTwoInputSource != null && PlayerTwoInputSource.Disconnected)
        {
            Debug.Log("reconnecting player two");
            PlayerTwoInputSource.ConnectToNewDevice(null);
            if (!PlayerTwoInputSource.Disconnected) PopupMessage.Instance.ShowMessage(String.Format("{0} connected. Assigned to player two", ((InControl.UnityInputDevice)obj).Profile.Name), 2);
        }
        else
        {
            PopupMessage.Instance.ShowMessage(String.Format("{0} connected", ((InControl.UnityInputDevice)obj).Profile.Name), 2);
        }
    }

    /// <summary>
    /// Called for when a device is deteched from the computer
    /// </summary>
    /// <param name="obj"></param>
    private static void InputManager_OnDeviceDetached(InControl.InputDevice obj)
    {
        if (obj is InControl.XInputDevice)
        {
            return;
        }
        Debug.Log("controller detach detected");
        string reassignText = String.Empty;
        // Only the player that held the detached device is reassigned. If no player held it, or
        // reassignment failed, reassignText stays empty and the popup only reports the detach.
        if (PlayerOneInputSource != null && PlayerOneInputSource.InputDevice == obj)
        {
            Debug.Log("Player one disconnected");
            PlayerOneInputSource.DetachXInputDevice();
            PlayerOneInputSource.ConnectToNewDevice(null);
            if (!PlayerOneInputSource.Disconnected)
            {
                reassignText = String.Format(". Player one reassigned to {0}", ((InControl.UnityInputDevice)PlayerOneInputSource.InputDevice).Profile.Name);
            }
        }
        else if (PlayerTwoInputSource != null && PlayerTwoInputSource.InputDevice == obj)
        {
            Debug.Log("Player two disconnected");
            PlayerTwoInputSource.DetachXInputDevice();
            PlayerTwoInputSource.ConnectToNewDevice(null);
            if (!PlayerTwoInputSource.Disconnected)
            {
                reassignText = String.Format(". Player two reassigned to {0}", ((InControl.UnityInputDevice)PlayerTwoInputSource.InputDevice).Profile.Name);
            }

        }
        PopupMessage.Instance.ShowMessage(((InControl.UnityInputDevice)obj).Profile.Name + " detached" + reassignText, 2);
    }

    /// <summary>
    /// Clears the InputChanged broadcaster
    /// </summary>
    private static void OnSceneDestroy()
    {
        // All listeners are dropped on each scene teardown, so listeners must subscribe again in
        // every scene.
        InputChanged.ClearListeners();
    }

    /// <summary>
    /// Called on a switch controller being disconnected (one of joy-cons)
    /// Spawns the popup to ask if the player wants to switch controllers
    /// </summary>
    private static void OnSwitchControllerDisconnected()
    {
        // When the popup is not allowed, both sources reset their disconnect broadcast instead.
        if (AllowSwitchControllerDisconnectedPopup)
        {
            UnityEngine.Object controllerSelector = UnityEngine.Object.Instantiate(Resources.Load("Switch Disconnected Controller Canvas"));
            // The prefab's first child must carry SwitchControllerSelector, or Activate throws
            // NullReferenceException.
            SwitchControllerSelector selector = ((GameObject)controllerSelector).transform.GetChild(0).GetComponent<SwitchControllerSelector>();
            selector.Activate();
        }
        else
        {
            PlayerOneSwitchInputSource.ResetDisconnectBroadcast();
            PlayerTwoSwitchInputSource.ResetDisconnectBroadcast();
        }
    }

    /// <summary>
    /// The menu check uses SceneUtilities.CurrentSceneName, not the Scene argument.
    /// </summary>
    private static void SceneManager_sceneLoaded(Scene s, LoadSceneMode l)
    {
        // Whenever a scene loads, stop ignoring standard input
        IgnoreStandardInput = false;

        // Only allow the disconnected controller popup outside the main menu
        AllowSwitchControllerDisconnectedPopup = SceneUtilities.CurrentSceneName != "Main Menu";
    }

    /// <summary>
    /// Values are stored as named arguments. The parameterless constructor serves the recycler, and
    /// the properties are then filled through their setters.
    /// </summary>
    public class InputEventArguments : GenericEventArguments
    {
        public const string InputSourceName = "InputSource";
        public const string InputMethodName = "InputMethod";
        public const string NewValueName = "NewValue";
        public const string OldValueName = "OldValue";

        public InputEventArguments(InputSource inputSource, InputMethod inputMethod, float newValue, float oldValue)
        {
            SetArgument(InputSourceName, inputSource);
            SetArgument(InputMethodName, inputMethod);
            SetArgument(NewValueName, newValue);
            SetArgument(OldValueName, oldValue);
        }

        public InputEventArguments()
        {
        }

        public InputSource InputSource
        {
            get { return GetArgument<InputSource>(InputSourceName); }
            set { SetArgument(InputSourceName, value); }
        }

        public InputMethod InputMethod
        {
            get { return GetArgument<InputMethod>(InputMethodName); }
            set { SetArgument(InputMethodName, value); }
        }

        public float NewValue
        {
            get { return GetArgument<float>(NewValueName); }
            set { SetArgument(NewValueName, value); }
        }

        public float OldValue
        {
            get { return GetArgument<float>(OldValueName); }
            set { SetArgument(OldValueName, value); }
        }

        /// <summary>
        /// These names and types must stay in step with the four constants and properties above.
        /// </summary>
        public override Dictionary<string, Type> GetValidArguments()
        {
            Dictionary<string, Type> validArgs = new Dictionary<string, Type>();
            validArgs.Add(InputSourceName, typeof(InputSource));
            validArgs.Add(InputMethodName, typeof(InputMethod));
            validArgs.Add(NewValueName, typeof(float));
            validArgs.Add(OldValueName, typeof(float));
            return validArgs;
        }
    }
}
