/*
 * Claims one InControl device for a player and serves that device's control values as input method
 * values. A static list of reserved devices is shared by all instances, so getUnreservedDevice
 * skips devices another instance holds; the constructor claims the first free one. On Windows,
 * controllers whose profile name lacks a checked substring also get a separate XInput device whose
 * controls are read instead. GetInputValue returns 0 while disconnected and, at most once every 20
 * seconds, tries to claim a new device; ConnectToNewDevice broadcasts ControllerConnected or
 * ControllerDisconnected.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using InControl; //To use InControl plugin
///<summary>Upon instantiation, determines which device is associated with the player, and then serves that controller's input.</summary>
public class GamepadInputSource : InputSource
{
    public readonly EventBroadcaster ControllerDisconnected;
    public readonly EventBroadcaster ControllerConnected;

	private static int baseControllerOffset = 0;
	/// <summary>
	/// Shared across every instance: a device in this list is skipped by getUnreservedDevice, and
	/// its XInput index by GetNewXInputDeviceIndex.
	/// </summary>
	private static List<InputDevice> reservedDevices = new List<InputDevice>();

	/// <summary>
	/// Set only on Windows player or editor when an XInput index was found; while useXInput is
	/// true, GetInputValue reads from this device rather than gamepadDevice.
	/// </summary>
	private XInputDevice xinputGamepadDevice;
	private UnityInputDevice gamepadDevice;
	public InputDevice InputDevice
	{
		get { return gamepadDevice; }
	}

    public bool Disconnected { get; private set; }

    /// <summary>
    /// Returns the first UnityInputDevice in InputManager.Devices that is not reserved, or null
    /// when there is none, which ConnectToNewDevice treats as disconnected.
    /// </summary>
    static UnityInputDevice getUnreservedDevice()
	{
		foreach (var device in InputManager.Devices)
		{
			if (device is UnityInputDevice && !reservedDevices.Contains(device))
			{
				return (UnityInputDevice)device;
			}
		}

		return null;
	}
	/// <summary>
	/// Gives Gamepad 0 for player one and Gamepad 1 otherwise, the same form
	/// ControlMappingComponent builds from PlayerIndex.
	/// </summary>
	public string Name { get { return "Gamepad " + (playerOne ? "0" : "1"); } }

	private bool useXInput;
	private readonly bool playerOne;

	private float lastReconnectAttemptTime;

	/// <summary>
	/// Only empties the list; instances keep their current devices, so a later claim can pick a
	/// device another instance still uses.
	/// </summary>
	public static void ClearReservedDevices()
	{
		reservedDevices.Clear();
	}
	/// <summary>
	/// The held devices are released first, so with no argument the current device can be claimed
	/// again if it is still the first free one. A passed device is used as given, without checking
	/// the reserved list.
	/// </summary>
	public void ConnectToNewDevice(UnityInputDevice device = null)
	{
		lastReconnectAttemptTime = Time.time;
		if (gamepadDevice != null)
		{
			reservedDevices.Remove(gamepadDevice);
		}
		if (xinputGamepadDevice != null)
		{
			reservedDevices.Remove(xinputGamepadDevice);
		}

		xinputGamepadDevice = null;

		gamepadDevice = device != null ? device : getUnreservedDevice();
		if (gamepadDevice == null)
		{
            Disconnected = true;

			Debug.Log("Player " + (playerOne ? "1" : "2") + " has no available controller, marking as disconnected");
            ControllerDisconnected.Broadcast(null);
            return;
		}

        Disconnected = false;

        reservedDevices.Add(gamepadDevice);


		Debug.Log("Assigning player " + (playerOne ? "1" : "2") + " to controller: " + gamepadDevice.Profile.Name);



		// The XInput path is taken only on Windows player or editor and only when the lowercased
		// profile name does not contain the checked substring; otherwise values come from
		// gamepadDevice.
		if (!gamepadDevice.Profile.Name.ToLower().Contains("playstation") && (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor))
		{
			// A return of -1 means no connected, unreserved index from 0 to 8 was found, so the
			// standard device is used.
			int inputIndex = GetNewXInputDeviceIndex();
			if (inputIndex >= 0)
			{
				xinputGamepadDevice = new XInputDevice(inputIndex);
				InputManager.AttachDevice(xinputGamepadDevice);
				reservedDevices.Add(xinputGamepadDevice);
				useXInput = true;
				Debug.Log("Making player " +  (playerOne ? "1" : "2") + " use xInput with device index " + inputIndex);
			}
			else
			{
				useXInput = false;
				Debug.Log("Failed to find xinput device index for player " + (playerOne ? "1" : "2") + ", marking as standard device");
			}
		}
		else
		{
			useXInput = false;
		}

		ControllerConnected.Broadcast(null);
	}

	/// <summary>
	/// Returns the current value of the given input method on this player's controller, or 0 while disconnected.
	/// </summary>
	public float GetInputValue(InputMethod input)
	{
		// input must be a key of inControlInputMethods: the indexer throws before the disconnected
		// check, even while disconnected.
		InputControlType controlType = inControlInputMethods[input];

		// A missing device list, an earlier disconnect, or an XInput device that is gone or no
		// longer connected all take the disconnected path; without XInput the connection of
		// gamepadDevice is not checked here.
		if (InputManager.Devices == null || this.Disconnected || (useXInput && (xinputGamepadDevice == null || xinputGamepadDevice.IsConnected == false)))
		{
			this.Disconnected = true;

            //Remove me from reservedDevices
            if (gamepadDevice != null)
			{
				reservedDevices.Remove(gamepadDevice);
			}
			if (xinputGamepadDevice != null)
			{
				reservedDevices.Remove(xinputGamepadDevice);
				InputManager.DetachDevice(xinputGamepadDevice);
			}
			xinputGamepadDevice = null;

			//Attempt to attach to a new device. If there are devices avaialable. If none, continue as disconnected.
			//Look for a new device no more than once every 20 seconds
			if (InputManager.Devices != null && InputManager.Devices.Count > 0 && Time.time - lastReconnectAttemptTime > 20)
			{
				ConnectToNewDevice();
			}

			return 0;
		}

		if (useXInput)
		{
			// Buttons give exactly 1 or 0 from IsPressed, while axes return the control's raw
			// Value; a control the device lacks yields 0.
			if (input.InputType == InputMethodType.Button)
			{
				InputControl c = xinputGamepadDevice.Controls[(int)controlType];
				if (c == null) return 0;


				return c.IsPressed ? 1 : 0;
			}
			else
			{
				InputControl c = xinputGamepadDevice.Controls[(int)controlType];
				if (c == null) return 0;

				return c.Value;
			}
		}
		else
		{
			if (input.InputType == InputMethodType.Button)
			{
				InputControl c = gamepadDevice.Controls[(int)controlType];
				if (c == null) return 0;


				return c.IsPressed ? 1 : 0;
			}
			else
			{
				InputControl c = gamepadDevice.Controls[(int)controlType];
				if (c == null) return 0;

				return c.Value;
			}
		}
	}

	/// <summary>
	/// Built in the constructor from the keys of inControlInputMethods, so it lists each method
	/// this source can serve.
	/// </summary>
	private List<InputMethod> inputMethods;
	public List<InputMethod> GetInputMethods()
	{
		return inputMethods;
	}

	/// <summary>
	/// Returns the enum member's name, for example A for GamepadInputValue.A, which becomes the
	/// name of the matching input method below.
	/// </summary>
	public static string GamepadInputValueAsString(GamepadInputValue gamePadInput)
	{
		return System.Enum.GetName(typeof(GamepadInputValue), gamePadInput);
	}


	/// <summary>
	/// Maps each gamepad input method to the InControl control that serves it.
	/// </summary>
	private Dictionary<InputMethod, InControl.InputControlType> inControlInputMethods = new Dictionary<InputMethod, InControl.InputControlType>()
	{
		{new InputMethod(InputSourceType.Controller, InputMethodType.Axis, GamepadInputValueAsString(GamepadInputValue.LeftStickHorizontal)),InputControlType.LeftStickX},
		{new InputMethod(InputSourceType.Controller, InputMethodType.Axis, GamepadInputValueAsString(GamepadInputValue.LeftStickVertical)),InputControlType.LeftStickY},
		{new InputMethod(InputSourceType.Controller, InputMethodType.Axis, GamepadInputValueAsString(GamepadInputValue.RightStickHorizontal)),InputControlType.RightStickX },
		{new InputMethod(InputSourceType.Controller, InputMethodType.Axis, GamepadInputValueAsString(GamepadInputValue.RightStickVertical)),InputControlType.RightStickY },


		{new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputValueAsString(GamepadInputValue.A)),InputControlType.Action1},
		{new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputValueAsString(GamepadInputValue.B)),InputControlType.Action2 },
		{new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputValueAsString(GamepadInputValue.X)),InputControlType.Action3 },
		{new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputValueAsString(GamepadInputValue.Y)),InputControlType.Action4 },
		{new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputValueAsString(GamepadInputValue.LeftBumper)),InputControlType.LeftBumper },
		{new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputValueAsString(GamepadInputValue.RightBumper)),InputControlType.RightBumper },
		{new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputValueAsString(GamepadInputValue.LeftTrigger)),InputControlType.LeftTrigger },
		{new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputValueAsString(GamepadInputValue.RightTrigger)),InputControlType.RightTrigger },
		{new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputValueAsString(GamepadInputValue.Start)),InputControlType.Start },
		{new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputValueAsString(GamepadInputValue.Back)),InputControlType.Back},
		{new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputValueAsString(GamepadInputValue.DPadUp)), InputControlType.DPadUp},
		{new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputValueAsString(GamepadInputValue.DPadDown)), InputControlType.DPadDown},
		{new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputValueAsString(GamepadInputValue.DPadRight)), InputControlType.DPadRight},
		{new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputValueAsString(GamepadInputValue.DPadLeft)), InputControlType.DPadLeft},
		{new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputValueAsString(GamepadInputValue.RightStickButton)), InputControlType.RightStickButton},
		{new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputValueAsString(GamepadInputValue.LeftStickButton)), InputControlType.LeftStickButton},
		{new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputValueAsString(GamepadInputValue.Options)), InputControlType.Options},
		{new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputValueAsString(GamepadInputValue.Select)), InputControlType.Select},
		{new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputValueAsString(GamepadInputValue.Pause)), InputControlType.Pause},
		{new InputMethod(InputSourceType.Controller, InputMethodType.Button, GamepadInputValueAsString(GamepadInputValue.System)), InputControlType.System}
	};


	/// <summary>
	/// Field initializers run before this body, so inControlInputMethods is already filled when
	/// inputMethods copies its keys; the broadcasters must exist before ConnectToNewDevice, which
	/// may broadcast on them.
	/// </summary>
	public GamepadInputSource(bool playerOne)
	{
        ControllerDisconnected = new EventBroadcaster();
        ControllerConnected = new EventBroadcaster();

		inputMethods = new List<InputMethod>(inControlInputMethods.Keys);

		this.playerOne = playerOne;
		ConnectToNewDevice();
	}

    /// <summary>
    /// Releases both devices and marks the source disconnected. lastReconnectAttemptTime is not
    /// updated here, so if the last attempt was over 20 seconds ago, the next GetInputValue call
    /// may claim a device again at once.
    /// </summary>
    public void DisconnectCurrent()
    {
        if (this.gamepadDevice != null)
        {
            reservedDevices.Remove(this.gamepadDevice);
        }

        DetachXInputDevice();

        this.gamepadDevice = null;

        Disconnected = true;
        ControllerDisconnected.Broadcast(null);
    }

	/// <summary>
	/// useXInput is left as it is, so if it was true GetInputValue then takes the disconnected
	/// path.
	/// </summary>
	public void DetachXInputDevice()
	{
        if (this.xinputGamepadDevice != null)
        {
            InputManager.DetachDevice(this.xinputGamepadDevice);
            reservedDevices.Remove(this.xinputGamepadDevice);
            this.xinputGamepadDevice = null;
        }
    }

	/// <summary>
	/// Tries indices 0 to 8 in order and returns the first one that no reserved XInput device uses
	/// and whose freshly created XInputDevice reports IsConnected, or -1 when none qualifies.
	/// </summary>
	private int GetNewXInputDeviceIndex()
	{
		for (int i = 0; i < 9; ++i)
		{
			if (!reservedDevices.Any(d => d is XInputDevice && ((XInputDevice)d).DeviceIndex == i) && new XInputDevice(i).IsConnected)
			{
				return i;
			}
		}

		return -1;
	}
}
