/*
 * Builds one player's ControlMapping in Awake. Keyboard methods come from that player's saved key
 * bindings and gamepad methods from the gamepad source named by PlayerIndex. They are then wired
 * to named actions by either the Switch scheme or the standard one. Abilities are built in the
 * same pass but held in lockedAbilities, and they only reach the mapping through UnlockAbility.
 * DirectInputAssignment ties one source and one method to an action and caches the latest and
 * previous values pushed to it for that method.
 */
using System.Collections.Generic;
using UnityEngine;

[LinkedDocumentation("https://docs.example/control-mapping-flow-chart")]
public class ControlMappingComponent : MonoBehaviour
{

	/// <summary>
	/// Starts with an empty name and receives every action during Awake; the property returns null
	/// if it is read before Awake has run.
	/// </summary>
	private ControlMapping controlMapping;
	public ControlMapping ControlMapping { get { return controlMapping; } }

	/// <summary>
	/// Read in LoadInputMethods to pick both this player's key bindings and the gamepad source, so
	/// it must be set before Awake runs; on the Switch scheme index 0 also selects the right-hand
	/// set of controls and any other index the left-hand set.
	/// </summary>
	public int PlayerIndex;

	private InputSource keyboardInputSource;
	private InputSource gamePadInputSource;

	private Dictionary<Ability.Name, Ability> lockedAbilities; // all initialized abilities not currently mapped to input
	/// <summary>
	/// When set, Awake adds every locked ability to the mapping right after the scheme is built;
	/// the abilities also stay in lockedAbilities.
	/// </summary>
	[SerializeField] private bool UnlockAllAbilities;

	//Keyboard Input Methods
	InputMethod up;
	InputMethod down;
	InputMethod left;
	InputMethod right;
	InputMethod jumpKeyboard;
	InputMethod trampolineKeyboard;
	InputMethod merge1;
	InputMethod thumbsUpKeyboard;
	InputMethod thumbsDownKeyboard;

	//GamePad Input Methods
	InputMethod leftStickHorizontal;
	InputMethod leftStickVertical;
	InputMethod rightStickHorizontal;
	InputMethod rightStickVertical;
	InputMethod a;
	InputMethod b;
	InputMethod x;
	InputMethod y;
	InputMethod dUP;
	InputMethod dDown;
	InputMethod dLeft;
	InputMethod dRight;
	InputMethod rightTrigger;
	InputMethod leftTrigger;
	InputMethod rightBumper;
	InputMethod rightThumbstickButton;
	InputMethod leftThumbstickButton;

	/// <summary>
	/// The order matters: the dictionary and mapping must exist before the scheme methods add to
	/// them, and the input methods must be loaded first because the schemes pass those fields into
	/// their assignments.
	/// </summary>
	void Awake()
	{
		lockedAbilities = new Dictionary<Ability.Name, Ability>();
		controlMapping = new ControlMapping(string.Empty);
		LoadInputMethods();
		// Only one scheme is built; the Switch scheme adds no keyboard assignments at all.
		if (Application.platform == RuntimePlatform.Switch)
		{
			MapSwitchControlScheme();
		}
		else
		{
			MapStandardControlScheme();
		}
		if (UnlockAllAbilities) //For Testing
		{
			// Iterating Keys is fine here because UnlockAbility only reads lockedAbilities and
			// never adds or removes entries.
			foreach (Ability.Name name in lockedAbilities.Keys)
			{
				UnlockAbility(name);
			}
		}
	}

	private void LoadInputMethods()
	{
		// Keyboard methods come from per-player bindings, so two players can share the single
		// Keyboard source yet react to different keys; gamepad methods use fixed control names and
		// differ only by source.
		CustomQuality.PlayerKeyBindings bindings = CustomQuality.Instance.KeyBindings;
		keyboardInputSource = InputHandler.FindInputSource("Keyboard");

		up = InputHandler.FindInputMethod("Keyboard", bindings.GetBinding(PlayerIndex, KeyBindingValues.Up));
	
		down = InputHandler.FindInputMethod("Keyboard", bindings.GetBinding(PlayerIndex, KeyBindingValues.Down));

		left = InputHandler.FindInputMethod("Keyboard", bindings.GetBinding(PlayerIndex, KeyBindingValues.Left));

		right = InputHandler.FindInputMethod("Keyboard", bindings.GetBinding(PlayerIndex, KeyBindingValues.Right));

		jumpKeyboard = InputHandler.FindInputMethod("Keyboard", bindings.GetBinding(PlayerIndex, KeyBindingValues.Jump));

		trampolineKeyboard = InputHandler.FindInputMethod("Keyboard", bindings.GetBinding(PlayerIndex, KeyBindingValues.Trampoline));

		merge1 = InputHandler.FindInputMethod("Keyboard", bindings.GetBinding(PlayerIndex, KeyBindingValues.Merge));
		thumbsUpKeyboard = InputHandler.FindInputMethod("Keyboard", bindings.GetBinding(PlayerIndex, KeyBindingValues.ThumbsUp));

		thumbsDownKeyboard = InputHandler.FindInputMethod("Keyboard", bindings.GetBinding(PlayerIndex, KeyBindingValues.ThumbsDown));

		// With PlayerIndex 1 this looks up the source and methods under Gamepad 1; every gamepad
		// method below uses the same prefix.
		gamePadInputSource = InputHandler.FindInputSource("Gamepad " + PlayerIndex);
		leftStickHorizontal = InputHandler.FindInputMethod("Gamepad " + PlayerIndex, "LeftStickHorizontal");
		leftStickVertical = InputHandler.FindInputMethod("Gamepad " + PlayerIndex, "LeftStickVertical");
		rightStickHorizontal = InputHandler.FindInputMethod("Gamepad " + PlayerIndex, "RightStickHorizontal");
		rightStickVertical = InputHandler.FindInputMethod("Gamepad " + PlayerIndex, "RightStickVertical");
		a = InputHandler.FindInputMethod("Gamepad " + PlayerIndex, "A");
		b = InputHandler.FindInputMethod("Gamepad " + PlayerIndex, "B");
		x = InputHandler.FindInputMethod("Gamepad " + PlayerIndex, "X");
		y = InputHandler.FindInputMethod("Gamepad " + PlayerIndex, "Y");
		dUP = InputHandler.FindInputMethod("Gamepad " + PlayerIndex, "DPadUp");
		dDown = InputHandler.FindInputMethod("Gamepad " + PlayerIndex, "DPadDown");
		dLeft = InputHandler.FindInputMethod("Gamepad " + PlayerIndex, "DPadLeft");
		dRight = InputHandler.FindInputMethod("Gamepad " + PlayerIndex, "DPadRight");
		rightTrigger = InputHandler.FindInputMethod("Gamepad " + PlayerIndex, "RightTrigger");
		leftTrigger = InputHandler.FindInputMethod("Gamepad " + PlayerIndex, "LeftTrigger");
		rightBumper = InputHandler.FindInputMethod("Gamepad " + PlayerIndex, "RightBumper");
		rightThumbstickButton = InputHandler.FindInputMethod("Gamepad " + PlayerIndex, "RightStickButton");
		leftThumbstickButton = InputHandler.FindInputMethod("Gamepad " + PlayerIndex, "LeftStickButton");
	}

	/// <summary>
	/// Adds each action to controlMapping with a keyboard assignment, a gamepad assignment or both;
	/// Cancel, RightHorizontal and RightVertical get only a gamepad assignment.
	/// </summary>
	private void MapStandardControlScheme()
	{
		// Uses the keyboard trampoline key and the right trigger. By default the trampoline key is
		// the down key, which also drives the negative half of Vertical.
		Ability trampolineAbility = new Ability(new ControlAction("Trampoline", InputMethodType.Button), new List<InputAssignment> { new DirectInputAssignment(keyboardInputSource, trampolineKeyboard), new DirectInputAssignment(gamePadInputSource, rightTrigger) }); //standard trampoline mapping
		lockedAbilities.Add(Ability.Name.Trampoline, trampolineAbility);


		ControlAction merge = new ControlAction("Merge", InputMethodType.Button);
		controlMapping.AddAction(merge);
		controlMapping.AddInputAssignment(merge, new DirectInputAssignment(gamePadInputSource, rightBumper));
		controlMapping.AddInputAssignment(merge, new DirectInputAssignment(keyboardInputSource, merge1));

		ControlAction inputHorizontal = new ControlAction("Horizontal", InputMethodType.Axis);
		controlMapping.AddAction(inputHorizontal);
		// The keyboard axis is built from two keys, right then left, in the same order that
		// Vertical passes up then down.
		controlMapping.AddInputAssignment(inputHorizontal, new CompositeInputAssignment(keyboardInputSource, right, left));
		controlMapping.AddInputAssignment(inputHorizontal, new DirectInputAssignment(gamePadInputSource, leftStickHorizontal));

		ControlAction inputVertical = new ControlAction("Vertical", InputMethodType.Axis);
		controlMapping.AddAction(inputVertical);
		controlMapping.AddInputAssignment(inputVertical, new CompositeInputAssignment(keyboardInputSource, up, down));
		controlMapping.AddInputAssignment(inputVertical, new DirectInputAssignment(gamePadInputSource, leftStickVertical));

		ControlAction inputRightHorizontal = new ControlAction("RightHorizontal", InputMethodType.Axis);
		controlMapping.AddAction(inputRightHorizontal);
		controlMapping.AddInputAssignment(inputRightHorizontal, new DirectInputAssignment(gamePadInputSource, rightStickHorizontal));

		ControlAction inputRightVertical = new ControlAction("RightVertical", InputMethodType.Axis);
		controlMapping.AddAction(inputRightVertical);
		controlMapping.AddInputAssignment(inputRightVertical, new DirectInputAssignment(gamePadInputSource, rightStickVertical));

		//Basic gameplay controls
		ControlAction jump = new ControlAction("Jump", InputMethodType.Button);
		controlMapping.AddAction(jump);
		// By default the jump key is the up key, which also drives the positive half of Vertical.
		controlMapping.AddInputAssignment(jump, new DirectInputAssignment(keyboardInputSource, jumpKeyboard));
		controlMapping.AddInputAssignment(jump, new DirectInputAssignment(gamePadInputSource, a));

		ControlAction cancel = new ControlAction("Cancel", InputMethodType.Button);
		controlMapping.AddAction(cancel);
		controlMapping.AddInputAssignment(cancel, new DirectInputAssignment(gamePadInputSource, b));

		ControlAction thumbsUp = new ControlAction ("ThumbsUp", InputMethodType.Button);
		controlMapping.AddAction(thumbsUp);
		controlMapping.AddInputAssignment(thumbsUp, new DirectInputAssignment(keyboardInputSource, thumbsUpKeyboard));


		// The right stick's vertical axis feeds three actions, RightVertical, ThumbsUpStick and
		// ThumbsDownStick, so one stick movement updates all of them.
		ControlAction thumbsUpStick = new ControlAction ("ThumbsUpStick", InputMethodType.Axis);
		controlMapping.AddAction(thumbsUpStick);
		controlMapping.AddInputAssignment(thumbsUpStick, new DirectInputAssignment(gamePadInputSource, rightStickVertical));

		ControlAction thumbsDown = new ControlAction("ThumbsDown", InputMethodType.Button);
		controlMapping.AddAction(thumbsDown);
		controlMapping.AddInputAssignment(thumbsDown, new DirectInputAssignment(keyboardInputSource, thumbsDownKeyboard));

		ControlAction thumbsDownStick = new ControlAction("ThumbsDownStick", InputMethodType.Axis);
		controlMapping.AddAction(thumbsDownStick);
		controlMapping.AddInputAssignment(thumbsDownStick, new DirectInputAssignment(gamePadInputSource, rightStickVertical));
	}

	/// <summary>
	/// Gamepad only: every action reads one control chosen by PlayerIndex, for example Jump reads X
	/// for player 0 and DPadDown for any other index. Cancel, ThumbsDown, the stick-based thumbs
	/// actions and the right-stick axes are not mapped in this scheme.
	/// </summary>
	private void MapSwitchControlScheme()
	{
		Ability trampolineAbility = new Ability(new ControlAction("Trampoline", InputMethodType.Button), new List<InputAssignment> { new DirectInputAssignment(gamePadInputSource, PlayerIndex == 0 ? y : dRight) });
		lockedAbilities.Add(Ability.Name.Trampoline, trampolineAbility);


		ControlAction merge = new ControlAction("Merge", InputMethodType.Button);
		controlMapping.AddAction(merge);
		controlMapping.AddInputAssignment(merge, new DirectInputAssignment(gamePadInputSource, PlayerIndex == 0 ? a : dLeft));

		ControlAction inputHorizontal = new ControlAction("Horizontal", InputMethodType.Axis);
		controlMapping.AddAction(inputHorizontal);
		// Player 0 steers with the right stick and every other player with the left stick.
		controlMapping.AddInputAssignment(inputHorizontal, new DirectInputAssignment(gamePadInputSource, PlayerIndex == 0 ? rightStickHorizontal : leftStickHorizontal));

		ControlAction inputVertical = new ControlAction("Vertical", InputMethodType.Axis);
		controlMapping.AddAction(inputVertical);
		controlMapping.AddInputAssignment(inputVertical, new DirectInputAssignment(gamePadInputSource, PlayerIndex == 0 ? rightStickVertical : leftStickVertical));



		//Basic gameplay controls
		ControlAction jump = new ControlAction("Jump", InputMethodType.Button);
		controlMapping.AddAction(jump);
		controlMapping.AddInputAssignment(jump, new DirectInputAssignment(gamePadInputSource, PlayerIndex == 0 ? x : dDown));



		ControlAction thumbsUp = new ControlAction("ThumbsUp", InputMethodType.Button);
		controlMapping.AddAction(thumbsUp);
		controlMapping.AddInputAssignment(thumbsUp, new DirectInputAssignment(gamePadInputSource, PlayerIndex == 0 ? dUP :  b));
	}

	/// <summary>
	/// Looks the ability up by name and lets it add its action and assignments to controlMapping;
	/// the ability stays in lockedAbilities afterwards. TryGetValue overwrites the value created on
	/// the line above, so the name must be one the scheme stored, which is only Trampoline.
	/// </summary>
	public void UnlockAbility(Ability.Name name)
	{
		Ability ability = new Ability();
		lockedAbilities.TryGetValue(name, out ability);
		ability.AddToControlMapping(controlMapping);

	}
}

/// <summary>
/// Links one source and method to an action and caches the value pair last pushed for that method;
/// both values read 0 until the first matching update.
/// </summary>
public class DirectInputAssignment : InputAssignment
{
	private InputSource inputSource;
	public InputMethod inputMethod;

	private float inputValue;
	private float oldInputValue;

	public DirectInputAssignment(InputSource inputSource, InputMethod inputMethod)
	{
		this.inputSource = inputSource;
		this.inputMethod = inputMethod;
	}

	/// <summary>
	/// Both properties read from the method, not from the stored source, so InputSource here is the
	/// method's source type rather than the InputSource instance passed in.
	/// </summary>
	public InputMethodType InputType { get { return inputMethod.InputType; } }

	public InputSourceType InputSource { get { return inputMethod.InputSource; } }

	/// <summary>
	/// Updates for any other method are ignored; the source is not compared here, unlike in
	/// MatchesInputMethod, so only the method decides which assignment stores the value.
	/// </summary>
	public void UpdateInputMethodValue(InputMethod inputMethod, float newValue, float oldValue)
	{
		if(this.inputMethod == inputMethod)
		{
			inputValue = newValue;
			oldInputValue = oldValue;
		}			
	}

	/// <summary>
	/// Returns the stored value unchanged, with no scaling or dead zone applied.
	/// </summary>
	public float GetTranslatedValue()
	{
		return inputValue;
	}


	public float GetTranslatedOldValue()
	{
		return oldInputValue;
	}

	/// <summary>
	/// Both the source and the method must be the ones given to the constructor, compared with ==.
	/// </summary>
	public bool MatchesInputMethod(InputSource inputSource, InputMethod inputMethod)
	{
		return this.inputSource == inputSource && this.inputMethod == inputMethod;
	}


}
