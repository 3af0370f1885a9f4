/*
 * Turns keyboard and two-gamepad input into Unity UI navigation, submit, back and alt actions.
 * Start finds the EventSystem on the same object, selects the first selection, builds a
 * ControlMapping of named actions such as "Up P1" or "controllerVertical P2", and subscribes to
 * its triggered event. The handler splits each action name into a control word and a player tag,
 * filters by the disabled flag, pause state and listened player, then routes to MoveSelection,
 * Submit, Back or Alt. Those play a sound, raise a public broadcaster, act on the selected
 * Selectable and queue a vibration event. Slider moves start a frame-counted coroutine that
 * repeats the move while the shared held flag stays set.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;

#pragma warning disable CS0618 // Use of obsolete member

public class UIInputManager : MonoBehaviour
{
	/// <summary>
	/// Both delays count frames, not seconds, because HoldKeyRoutine yields null once per step; at
	/// 60 fps the first repeat comes after about 0.25 s and later repeats every 5 frames, about
	/// 0.083 s.
	/// </summary>
	private const int HOLD_MOVE_INITIAL_DELAY = 15;
	private const int HOLD_MOVE_MOVING_DELAY = 5;

	/// <summary>
	/// Selected in Start, but only when an EventSystem sits on the same object.
	/// </summary>
	[SerializeField] private Selectable firstSelection;
	[SerializeField] private AudioClip navigateSound;
	[SerializeField] private AudioClip selectSound;
	[SerializeField] private AudioClip backSound;

	private EventSystem eventSystem;
	private Dropdown visibleDropdown;
	/// <summary>
	/// Latch that makes a stick give one move per push: set when the axis passes 0.8 in magnitude,
	/// cleared only when it falls below 0.25.
	/// </summary>
	private bool horizontalAxisInUse;
	private bool verticalAxisInUse;
	/// <summary>
	/// When true, only actions whose name contains "P1" are handled. When false, only the other
	/// actions are handled.
	/// </summary>
	private bool listenToPlayerOne = true;
	/// <summary>
	/// Set in Start when a PauseMenuController is on the same object. Input is then handled only
	/// while PauseControl reports the game as paused.
	/// </summary>
	private bool isPauseMenu;
	/// <summary>
	/// Handle of the one pending repeat. StartHoldMoveRoutine replaces it, and HoldKeyRoutine
	/// clears it once its wait ends.
	/// </summary>
	private Coroutine holdMoveCoroutine;
	/// <summary>
	/// Set by every MoveSelection call and cleared when a stick returns near centre or a direction
	/// button is released. HoldKeyRoutine repeats a move only while it is still set.
	/// </summary>
	private bool held;
	/// <summary>
	/// Checked first in the action handler, so while set every action is dropped, including
	/// releases that would clear the held flag.
	/// </summary>
	private bool inputDisabled;

	private InputMethod up;
	private InputMethod down;
	private InputMethod left;
	private InputMethod right;
	private InputMethod enter;
	private InputMethod space;
	private InputMethod escape;
	private InputMethod leftShift;
	private InputMethod rightShift;

	private InputMethod leftStickHorizontalP1;
	private InputMethod leftStickVerticalP1;
	private InputMethod rightStickHorizontalP1;
	private InputMethod rightStickVerticalP1;
	private InputMethod dPadUpP1;
	private InputMethod dPadDownP1;
	private InputMethod dPadLeftP1;
	private InputMethod dPadRightP1;
	private InputMethod gamepadAP1;
	private InputMethod gamepadBP1;
	private InputMethod gamepadYP1;
	private InputMethod gamepadXP1;

	private InputMethod leftStickHorizontalP2;
	private InputMethod leftStickVerticalP2;
	private InputMethod rightStickHorizontalP2;
	private InputMethod rightStickVerticalP2;
	private InputMethod dPadUpP2;
	private InputMethod dPadDownP2;
	private InputMethod dPadLeftP2;
	private InputMethod dPadRightP2;
	private InputMethod gamepadAP2;
	private InputMethod gamepadBP2;
	private InputMethod gamepadYP2;
	private InputMethod gamepadXP2;

	/// <summary>
	/// Each DirectInputAssignment pairs one of these sources with an input method looked up under
	/// the same device name.
	/// </summary>
	private InputSource keyboardInputSource;
	private InputSource gamepadP1InputSource;
	private InputSource gamepadP2InputSource;

	/// <summary>
	/// Created in SetupBindings during Start, and deregistered in OnDestroy.
	/// </summary>
	private ControlMapping controlMapping;

	/// <summary>
	/// The broadcasters fire before the selection is acted on. DirectionPressed passes the
	/// MoveDirection, and the other three pass nothing.
	/// </summary>
	public readonly EventBroadcaster DirectionPressed = new EventBroadcaster();
	public readonly EventBroadcaster SubmitPressed = new EventBroadcaster();
	public readonly EventBroadcaster BackPressed = new EventBroadcaster();
	public readonly EventBroadcaster AltPressed = new EventBroadcaster();

	public GameObject CurrentSelectedObject
	{
		// Yields null when no EventSystem was found on this object, or before Start has run.
		get { return eventSystem != null ? eventSystem.currentSelectedGameObject : null; }
	}

	public void SetSelectedGameobject( GameObject obj )
	{
		// Call only after Start, on an object that has an EventSystem. Unlike
		// CurrentSelectedObject, this does not check eventSystem for null.
		eventSystem.SetSelectedGameObject( obj );
	}

	public void DisableInput()
	{
		inputDisabled = true;
	}

	public void EnableInput()
	{
		inputDisabled = false;
	}

	/// <summary>
	/// The re-enable runs through LifetimeManager's delayed callback and sets the flag to false
	/// unconditionally. A DisableInput call made during the window is therefore undone when the
	/// callback fires. With overlapping calls, the earliest callback re-enables input.
	/// </summary>
	public void TemporarilyDisableInput( float disableTime )
	{
		inputDisabled = true;
		LifetimeManager.Instance.DelayedCallback( disableTime, () => inputDisabled = false );
	}

	/// <summary>
	/// The parameter shadows the field, hence the explicit this.
	/// </summary>
	public void ToggleListenPlayer( bool listenToPlayerOne )
	{
		this.listenToPlayerOne = listenToPlayerOne;
	}

	public bool ListeningToPlayerOne()
	{
		return listenToPlayerOne;
	}

	/// <summary>
	/// The EventSystem and the pause-menu check are read before bindings are set up because the
	/// action handler relies on both.
	/// </summary>
	void Start()
	{
		eventSystem = GetComponent<EventSystem>();
		isPauseMenu = GetComponent<PauseMenuController>() != null;

		if (eventSystem != null && firstSelection != null)
		{
			eventSystem.SetSelectedGameObject( firstSelection.gameObject );
		}

		SetupBindings();
	}

	private void SetupBindings()
	{
		controlMapping = new ControlMapping( string.Empty );

		LoadInputMethods();
		LoadStandardControlScheme();

		// Subscribed only after every action and assignment exists, so the handler sees the
		// complete mapping.
		controlMapping.ActionTriggeredEvent.AddListener( ControlMapping_ActionTriggeredEvent );
	}

	/// <summary>
	/// Device "Gamepad 0" fills the P1 fields and "Gamepad 1" fills the P2 fields. Keyboard methods
	/// are stored once and used only by P1 actions.
	/// </summary>
	private void LoadInputMethods()
	{
		keyboardInputSource = InputHandler.FindInputSource( "Keyboard" );

		up = InputHandler.FindInputMethod( "Keyboard", "UpArrow" );
		down = InputHandler.FindInputMethod( "Keyboard", "DownArrow" );
		left = InputHandler.FindInputMethod( "Keyboard", "LeftArrow" );
		right = InputHandler.FindInputMethod( "Keyboard", "RightArrow" );
		enter = InputHandler.FindInputMethod( "Keyboard", "Return" );
		space = InputHandler.FindInputMethod( "Keyboard", "Space" );
		escape = InputHandler.FindInputMethod( "Keyboard", "Escape" );
		leftShift = InputHandler.FindInputMethod( "Keyboard", "LeftShift" );
		rightShift = InputHandler.FindInputMethod( "Keyboard", "RightShift" );

		gamepadP1InputSource = InputHandler.FindInputSource( "Gamepad 0" );

		leftStickHorizontalP1 = InputHandler.FindInputMethod( "Gamepad 0", "LeftStickHorizontal" );
		leftStickVerticalP1 = InputHandler.FindInputMethod( "Gamepad 0", "LeftStickVertical" );
		rightStickHorizontalP1 = InputHandler.FindInputMethod( "Gamepad 0", "RightStickHorizontal" );
		rightStickVerticalP1 = InputHandler.FindInputMethod( "Gamepad 0", "RightStickVertical" );
		dPadUpP1 = InputHandler.FindInputMethod( "Gamepad 0", "DPadUp" );
		dPadDownP1 = InputHandler.FindInputMethod( "Gamepad 0", "DPadDown" );
		dPadLeftP1 = InputHandler.FindInputMethod( "Gamepad 0", "DPadLeft" );
		dPadRightP1 = InputHandler.FindInputMethod( "Gamepad 0", "DPadRight" );
		gamepadAP1 = InputHandler.FindInputMethod( "Gamepad 0", "A" );
		gamepadBP1 = InputHandler.FindInputMethod( "Gamepad 0", "B" );
		gamepadYP1 = InputHandler.FindInputMethod( "Gamepad 0", "Y" );
		gamepadXP1 = InputHandler.FindInputMethod( "Gamepad 0", "X" );

		gamepadP2InputSource = InputHandler.FindInputSource( "Gamepad 1" );

		leftStickHorizontalP2 = InputHandler.FindInputMethod( "Gamepad 1", "LeftStickHorizontal" );
		leftStickVerticalP2 = InputHandler.FindInputMethod( "Gamepad 1", "LeftStickVertical" );
		rightStickHorizontalP2 = InputHandler.FindInputMethod( "Gamepad 1", "RightStickHorizontal" );
		rightStickVerticalP2 = InputHandler.FindInputMethod( "Gamepad 1", "RightStickVertical" );
		dPadUpP2 = InputHandler.FindInputMethod( "Gamepad 1", "DPadUp" );
		dPadDownP2 = InputHandler.FindInputMethod( "Gamepad 1", "DPadDown" );
		dPadLeftP2 = InputHandler.FindInputMethod( "Gamepad 1", "DPadLeft" );
		dPadRightP2 = InputHandler.FindInputMethod( "Gamepad 1", "DPadRight" );
		gamepadAP2 = InputHandler.FindInputMethod( "Gamepad 1", "A" );
		gamepadBP2 = InputHandler.FindInputMethod( "Gamepad 1", "B" );
		gamepadYP2 = InputHandler.FindInputMethod( "Gamepad 1", "Y" );
		gamepadXP2 = InputHandler.FindInputMethod( "Gamepad 1", "X" );
	}

	/// <summary>
	/// Action names must follow the form "&lt;Control&gt; P&lt;n&gt;". The handler takes the text
	/// before the first space as the switch key and tests for "P1", so a renamed action stops
	/// working. The keyboard only feeds P1 actions, and only the left stick feeds the axis actions.
	/// </summary>
	private void LoadStandardControlScheme()
	{
		var pressUpP1 = new ControlAction( "Up P1", InputMethodType.Button );
		controlMapping.AddAction( pressUpP1 );
		controlMapping.AddInputAssignment( pressUpP1, new DirectInputAssignment( keyboardInputSource, up ) );
		controlMapping.AddInputAssignment( pressUpP1, new DirectInputAssignment( gamepadP1InputSource, dPadUpP1 ) );

		var pressUpP2 = new ControlAction( "Up P2", InputMethodType.Button );
		controlMapping.AddAction( pressUpP2 );
		controlMapping.AddInputAssignment( pressUpP2, new DirectInputAssignment( gamepadP2InputSource, dPadUpP2 ) );

		var pressDownP1 = new ControlAction( "Down P1", InputMethodType.Button );
		controlMapping.AddAction( pressDownP1 );
		controlMapping.AddInputAssignment( pressDownP1, new DirectInputAssignment( keyboardInputSource, down ) );
		controlMapping.AddInputAssignment( pressDownP1, new DirectInputAssignment( gamepadP1InputSource, dPadDownP1 ) );

		var pressDownP2 = new ControlAction( "Down P2", InputMethodType.Button );
		controlMapping.AddAction( pressDownP2 );
		controlMapping.AddInputAssignment( pressDownP2, new DirectInputAssignment( gamepadP2InputSource, dPadDownP2 ) );

		var pressLeftP1 = new ControlAction( "Left P1", InputMethodType.Button );
		controlMapping.AddAction( pressLeftP1 );
		controlMapping.AddInputAssignment( pressLeftP1, new DirectInputAssignment( keyboardInputSource, left ) );
		controlMapping.AddInputAssignment( pressLeftP1, new DirectInputAssignment( gamepadP1InputSource, dPadLeftP1 ) );

		var pressLeftP2 = new ControlAction( "Left P2", InputMethodType.Button );
		controlMapping.AddAction( pressLeftP2 );
		controlMapping.AddInputAssignment( pressLeftP2, new DirectInputAssignment( gamepadP2InputSource, dPadLeftP2 ) );

		var pressRightP1 = new ControlAction( "Right P1", InputMethodType.Button );
		controlMapping.AddAction( pressRightP1 );
		controlMapping.AddInputAssignment( pressRightP1, new DirectInputAssignment( keyboardInputSource, right ) );
		controlMapping.AddInputAssignment( pressRightP1, new DirectInputAssignment( gamepadP1InputSource, dPadRightP1 ) );

		var pressRightP2 = new ControlAction( "Right P2", InputMethodType.Button );
		controlMapping.AddAction( pressRightP2 );
		controlMapping.AddInputAssignment( pressRightP2, new DirectInputAssignment( gamepadP2InputSource, dPadRightP2 ) );

		var pressBackP1 = new ControlAction( "Back P1", InputMethodType.Button );
		controlMapping.AddAction( pressBackP1 );
		controlMapping.AddInputAssignment( pressBackP1, new DirectInputAssignment( keyboardInputSource, escape ) );
		controlMapping.AddInputAssignment( pressBackP1, new DirectInputAssignment( gamepadP1InputSource, gamepadBP1 ) );

		var pressBackP2 = new ControlAction( "Back P2", InputMethodType.Button );
		controlMapping.AddAction( pressBackP2 );
		controlMapping.AddInputAssignment( pressBackP2, new DirectInputAssignment( gamepadP2InputSource, gamepadBP2 ) );

		// Three assignments share one action: either Shift key or the Y button raises Alt for
		// player one.
		var pressAltP1 = new ControlAction( "Alt P1", InputMethodType.Button );
		controlMapping.AddAction( pressAltP1 );
		controlMapping.AddInputAssignment( pressAltP1, new DirectInputAssignment( keyboardInputSource, leftShift ) );
		controlMapping.AddInputAssignment( pressAltP1, new DirectInputAssignment( keyboardInputSource, rightShift ) );
		controlMapping.AddInputAssignment( pressAltP1, new DirectInputAssignment( gamepadP1InputSource, gamepadYP1 ) );

		var pressAltP2 = new ControlAction( "Alt P2", InputMethodType.Button );
		controlMapping.AddAction( pressAltP2 );
		controlMapping.AddInputAssignment( pressAltP2, new DirectInputAssignment( gamepadP2InputSource, gamepadYP2 ) );

		// Axis actions carry analog values that the handler compares against thresholds instead of
		// testing for a 0 to 1 edge.
		var controllerHorizontalP1 = new ControlAction( "controllerHorizontal P1", InputMethodType.Axis );
		controlMapping.AddAction( controllerHorizontalP1 );
		controlMapping.AddInputAssignment( controllerHorizontalP1, new DirectInputAssignment( gamepadP1InputSource, leftStickHorizontalP1 ) );

		var controllerHorizontalP2 = new ControlAction( "controllerHorizontal P2", InputMethodType.Axis );
		controlMapping.AddAction( controllerHorizontalP2 );
		controlMapping.AddInputAssignment( controllerHorizontalP2, new DirectInputAssignment( gamepadP2InputSource, leftStickHorizontalP2 ) );

		var controllerVerticalP1 = new ControlAction( "controllerVertical P1", InputMethodType.Axis );
		controlMapping.AddAction( controllerVerticalP1 );
		controlMapping.AddInputAssignment( controllerVerticalP1, new DirectInputAssignment( gamepadP1InputSource, leftStickVerticalP1 ) );

		var controllerVerticalP2 = new ControlAction( "controllerVertical P2", InputMethodType.Axis );
		controlMapping.AddAction( controllerVerticalP2 );
		controlMapping.AddInputAssignment( controllerVerticalP2, new DirectInputAssignment( gamepadP2InputSource, leftStickVerticalP2 ) );

		// Return, Space and the A button all map to Submit for player one.
		var pressSubmitP1 = new ControlAction( "Submit P1", InputMethodType.Button );
		controlMapping.AddAction( pressSubmitP1 );
		controlMapping.AddInputAssignment( pressSubmitP1, new DirectInputAssignment( keyboardInputSource, enter ) );
		controlMapping.AddInputAssignment( pressSubmitP1, new DirectInputAssignment( keyboardInputSource, space ) );
		controlMapping.AddInputAssignment( pressSubmitP1, new DirectInputAssignment( gamepadP1InputSource, gamepadAP1 ) );

		var pressSubmitP2 = new ControlAction( "Submit P2", InputMethodType.Button );
		controlMapping.AddAction( pressSubmitP2 );
		controlMapping.AddInputAssignment( pressSubmitP2, new DirectInputAssignment( gamepadP2InputSource, gamepadAP2 ) );
	}

	/// <summary>
	/// Gamepad-only scheme. Both sticks are assigned to each axis action, X submits alongside A,
	/// and "SubmitDpad" actions bind D-pad down, which is also bound to the Down actions. The
	/// handler sends SubmitDpad to Submit.
	/// </summary>
	private void LoadSwitchControlScheme()
	{
		var pressBackP1 = new ControlAction( "Back P1", InputMethodType.Button );
		controlMapping.AddAction( pressBackP1 );
		controlMapping.AddInputAssignment( pressBackP1, new DirectInputAssignment( gamepadP1InputSource, gamepadBP1 ) );

		var pressBackP2 = new ControlAction( "Back P2", InputMethodType.Button );
		controlMapping.AddAction( pressBackP2 );
		controlMapping.AddInputAssignment( pressBackP2, new DirectInputAssignment( gamepadP2InputSource, gamepadBP2 ) );

		var pressAltP1 = new ControlAction( "Alt P1", InputMethodType.Button );
		controlMapping.AddAction( pressAltP1 );
		controlMapping.AddInputAssignment( pressAltP1, new DirectInputAssignment( gamepadP1InputSource, gamepadYP1 ) );

		var pressAltP2 = new ControlAction( "Alt P2", InputMethodType.Button );
		controlMapping.AddAction( pressAltP2 );
		controlMapping.AddInputAssignment( pressAltP2, new DirectInputAssignment( gamepadP2InputSource, gamepadYP2 ) );

		var controllerHorizontalP1 = new ControlAction( "controllerHorizontal P1", InputMethodType.Axis );
		controlMapping.AddAction( controllerHorizontalP1 );
		controlMapping.AddInputAssignment( controllerHorizontalP1, new DirectInputAssignment( gamepadP1InputSource, rightStickHorizontalP1 ) );
		controlMapping.AddInputAssignment( controllerHorizontalP1, new DirectInputAssignment( gamepadP1InputSource, leftStickHorizontalP1 ) );

		var controllerHorizontalP2 = new ControlAction( "controllerHorizontal P2", InputMethodType.Axis );
		controlMapping.AddAction( controllerHorizontalP2 );
		controlMapping.AddInputAssignment( controllerHorizontalP2, new DirectInputAssignment( gamepadP2InputSource, leftStickHorizontalP2 ) );
		controlMapping.AddInputAssignment( controllerHorizontalP2, new DirectInputAssignment( gamepadP2InputSource, rightStickHorizontalP2 ) );

		var controllerVerticalP1 = new ControlAction( "controllerVertical P1", InputMethodType.Axis );
		controlMapping.AddAction( controllerVerticalP1 );
		controlMapping.AddInputAssignment( controllerVerticalP1, new DirectInputAssignment( gamepadP1InputSource, rightStickVerticalP1 ) );
		controlMapping.AddInputAssignment( controllerVerticalP1, new DirectInputAssignment( gamepadP1InputSource, leftStickVerticalP1 ) );

		var controllerVerticalP2 = new ControlAction( "controllerVertical P2", InputMethodType.Axis );
		controlMapping.AddAction( controllerVerticalP2 );
		controlMapping.AddInputAssignment( controllerVerticalP2, new DirectInputAssignment( gamepadP2InputSource, leftStickVerticalP2 ) );
		controlMapping.AddInputAssignment( controllerVerticalP2, new DirectInputAssignment( gamepadP2InputSource, rightStickVerticalP2 ) );

		var pressUpP1 = new ControlAction( "Up P1", InputMethodType.Button );
		controlMapping.AddAction( pressUpP1 );
		controlMapping.AddInputAssignment( pressUpP1, new DirectInputAssignment( gamepadP1InputSource, dPadUpP1 ) );

		var pressUpP2 = new ControlAction( "Up P2", InputMethodType.Button );
		controlMapping.AddAction( pressUpP2 );
		controlMapping.AddInputAssignment( pressUpP2, new DirectInputAssignment( gamepadP2InputSource, dPadUpP2 ) );

		var pressDownP1 = new ControlAction( "Down P1", InputMethodType.Button );
		controlMapping.AddAction( pressDownP1 );
		controlMapping.AddInputAssignment( pressDownP1, new DirectInputAssignment( gamepadP1InputSource, dPadDownP1 ) );

		var pressDownP2 = new ControlAction( "Down P2", InputMethodType.Button );
		controlMapping.AddAction( pressDownP2 );
		controlMapping.AddInputAssignment( pressDownP2, new DirectInputAssignment( gamepadP2InputSource, dPadDownP2 ) );

		var pressLeftP1 = new ControlAction( "Left P1", InputMethodType.Button );
		controlMapping.AddAction( pressLeftP1 );
		controlMapping.AddInputAssignment( pressLeftP1, new DirectInputAssignment( gamepadP1InputSource, dPadLeftP1 ) );

		var pressLeftP2 = new ControlAction( "Left P2", InputMethodType.Button );
		controlMapping.AddAction( pressLeftP2 );
		controlMapping.AddInputAssignment( pressLeftP2, new DirectInputAssignment( gamepadP2InputSource, dPadLeftP2 ) );

		var pressRightP1 = new ControlAction( "Right P1", InputMethodType.Button );
		controlMapping.AddAction( pressRightP1 );
		controlMapping.AddInputAssignment( pressRightP1, new DirectInputAssignment( gamepadP1InputSource, dPadRightP1 ) );

		var pressRightP2 = new ControlAction( "Right P2", InputMethodType.Button );
		controlMapping.AddAction( pressRightP2 );
		controlMapping.AddInputAssignment( pressRightP2, new DirectInputAssignment( gamepadP2InputSource, dPadRightP2 ) );

		var pressSubmitP1 = new ControlAction( "Submit P1", InputMethodType.Button );
		controlMapping.AddAction( pressSubmitP1 );
		controlMapping.AddInputAssignment( pressSubmitP1, new DirectInputAssignment( gamepadP1InputSource, gamepadAP1 ) );
		controlMapping.AddInputAssignment( pressSubmitP1, new DirectInputAssignment( gamepadP1InputSource, gamepadXP1 ) );

		var pressSubmitDpadP1 = new ControlAction( "SubmitDpad P1", InputMethodType.Button );
		controlMapping.AddAction( pressSubmitDpadP1 );
		controlMapping.AddInputAssignment( pressSubmitDpadP1, new DirectInputAssignment( gamepadP1InputSource, dPadDownP1 ) );

		var pressSubmitP2 = new ControlAction( "Submit P2", InputMethodType.Button );
		controlMapping.AddAction( pressSubmitP2 );
		controlMapping.AddInputAssignment( pressSubmitP2, new DirectInputAssignment( gamepadP2InputSource, gamepadAP2 ) );
		controlMapping.AddInputAssignment( pressSubmitP2, new DirectInputAssignment( gamepadP2InputSource, gamepadXP2 ) );

		var pressSubmitDpadP2 = new ControlAction( "SubmitDpad P2", InputMethodType.Button );
		controlMapping.AddAction( pressSubmitDpadP2 );
		controlMapping.AddInputAssignment( pressSubmitDpadP2, new DirectInputAssignment( gamepadP2InputSource, dPadDownP2 ) );
	}

	private void ControlMapping_ActionTriggeredEvent( object data )
	{
		// The event payload must be ActionTriggeredEventArguments, or the cast throws
		// InvalidCastException.
		var args = (ControlMapping.ActionTriggeredEventArguments)data;

		if (inputDisabled)
		{
			return;
		}

		// Actions are ignored while this object is inactive in the hierarchy or the component is
		// disabled. On a pause menu they are also ignored unless the game is paused.
		if (gameObject.activeInHierarchy && enabled && (!isPauseMenu || PauseControl.Instance.IsPaused))
		{
			// The text before the first space picks the control: for example,
			// "controllerHorizontal P2" gives "controllerHorizontal" and "SubmitDpad P1" gives
			// "SubmitDpad".
			string controlName = args.ActionTriggered.Name.Split( ' ' )[ 0 ];
			// "Up P2" does not contain "P1", so it counts as player two. When listening to player
			// one it is dropped, and the reverse holds for P1 actions.
			bool isForPlayerOne = args.ActionTriggered.Name.Contains( "P1" );

			if (isForPlayerOne != listenToPlayerOne)
			{
				return;
			}

			if (controlName.StartsWith( "controller" ))
			{
				if (controlName == "controllerHorizontal")
				{
					// Example: 0.9 with the latch clear moves Right and sets the latch. A
					// following 0.5 does nothing. 0.1 clears the latch and held. A later -0.85
					// then moves Left once.
					if (Mathf.Abs( args.NewValue ) > 0.8f && !horizontalAxisInUse)
					{
						horizontalAxisInUse = true;
						MoveSelection( args.NewValue < 0 ? MoveDirection.Left : MoveDirection.Right );
					}
					else if (Mathf.Abs( args.NewValue ) < 0.25f && horizontalAxisInUse)
					{
						horizontalAxisInUse = false;
						held = false;
					}
				}
				else if (controlName == "controllerVertical")
				{
					if (Mathf.Abs( args.NewValue ) > 0.8f && !verticalAxisInUse)
					{
						verticalAxisInUse = true;
						// A negative vertical value is treated as Down and a positive one as Up.
						MoveSelection( args.NewValue < 0 ? MoveDirection.Down : MoveDirection.Up );
					}
					else if (Mathf.Abs( args.NewValue ) < 0.25f && verticalAxisInUse)
					{
						verticalAxisInUse = false;
						held = false;
					}
				}
			}
			else
			{
				// Buttons act only on the press edge, when the value goes from exactly 0 to
				// exactly 1. Holding a button does not fire again here.
				if (args.NewValue == 1 && args.OldValue == 0)
				{
					switch (controlName)
					{
						case "Up":
							MoveSelection( MoveDirection.Up );
							break;

						case "Down":
							MoveSelection( MoveDirection.Down );
							break;

						case "Left":
							MoveSelection( MoveDirection.Left );
							break;

						case "Right":
							MoveSelection( MoveDirection.Right );
							break;

						case "SubmitDpad":
						case "Submit":
							Submit();
							break;

						case "Back":
							Back();
							break;

						case "Alt":
							Alt();
							break;
					}
				}
				else if (args.NewValue < 0.3f && args.OldValue > 0.3f)
				{
					switch (controlName)
					{
						case "Up":
						case "Down":
						case "Left":
						case "Right":
							held = false;
							break;
					}
				}
			}
		}
	}

	/// <summary>
	/// The sound uses Camera.main's position and SubmitPressed fires before the selection is
	/// examined, so listeners run even when nothing is selected.
	/// </summary>
	private void Submit()
	{
		AudioUtilities.PlayClipAtPoint( selectSound, Camera.main.transform.position );

		SubmitPressed.Broadcast();

		if (eventSystem != null)
		{
			GameObject currentlySelected = eventSystem.currentSelectedGameObject;
			if (currentlySelected != null)
			{
				Selectable selected = currentlySelected.GetComponent<Selectable>();

				if (selected != null)
				{
					Button button = selected as Button;
					ButtonClickNextSelect nextSelectable;
					if (button != null)
					{
						// onClick runs first. A ButtonClickNextSelect on the same object then
						// moves the selection to its NextSelect target.
						button.onClick.Invoke();

						nextSelectable = button.GetComponent<ButtonClickNextSelect>();
						if (nextSelectable != null)
						{
							eventSystem.SetSelectedGameObject( nextSelectable.NextSelect.gameObject );
						}
					}

					Toggle tog = selected as Toggle;
					if (tog != null)
					{
						// Setting isOn flips the toggle through Unity's setter, which raises
						// onValueChanged when the value changes.
						tog.isOn = !tog.isOn;
					}

					OptionSelector optionSelector = selected as OptionSelector;
					if (optionSelector != null)
					{
                        // Submit closes an opened OptionSelector through Back and otherwise calls
                        // Click.
                        if (optionSelector.Opened)
                        {
                            optionSelector.Back();
                        }
                        else
                        {
                            optionSelector.Click();
                        }
					}

					Dropdown dropdown = selected as Dropdown;
					// The dropdown opens only with two or more options, and only when no "Dropdown
					// List" child exists yet, which Show creates. A second Submit therefore does
					// not reopen an already shown list.
					if (dropdown != null && dropdown.options.Count > 1 && dropdown.transform.Find( "Dropdown List" ) == null)
					{
						dropdown.Show();

						// This depends on the hierarchy of the spawned list: list, then viewport,
						// then content. Option objects are matched by whether they are active and
						// their toggle is on, which marks the current value.
						Transform scrollRectContent = dropdown.transform.Find( "Dropdown List" ).GetChild( 0 ).GetChild( 0 );

						// Each matching option is selected in turn, so if several pass the test
						// the last one stays selected.
						for (int i = 0; i < scrollRectContent.childCount; i++)
						{
							GameObject option = scrollRectContent.GetChild( i ).gameObject;
							if (option.activeSelf && option.GetComponent<Toggle>() != null && option.GetComponent<Toggle>().isOn)
							{
								eventSystem.SetSelectedGameObject( option );
							}
						}

						// The scroll rect is looked up on the dropdown object itself and is given
						// the first child Toggle that is on.
						EventSensitiveScrollRect scrollRect = dropdown.GetComponent<EventSensitiveScrollRect>();
						if (scrollRect != null)
						{
							Toggle selectedToggle = dropdown.GetComponentsInChildren<Toggle>().FirstOrDefault( t => t.isOn );
							if (selectedToggle != null)
							{
								scrollRect.OnUpdateSelected( selectedToggle.gameObject );
							}
						}
					}

					// Vibration is queued only when the selected object had a Selectable.
					SwitchVibrationController.Instance.AddEvent( SwitchVibrationEventPresets.DoubleTapHighFreq );
				}
				else
				{
					// Reached when the selected object has no Selectable component.
					Debug.Log( "Selected is null" );
				}
			}
			else
			{
				Debug.Log( "No current selection" );
			}
		}
	}

	private void Back()
	{
		// An OptionSelector under the selection is told to go back before the sound and the
		// broadcast.
		if (eventSystem != null && eventSystem.currentSelectedGameObject != null)
		{
			OptionSelector optionSelector = eventSystem.currentSelectedGameObject.GetComponent<Selectable>() as OptionSelector;

			if(optionSelector != null)
			{
				optionSelector.Back();
			}
		}

		// Unlike the OptionSelector step, the sound, the broadcast and the vibration happen even
		// when nothing is selected.
		AudioUtilities.PlayClipAtPoint( backSound, Camera.main.transform.position );

		BackPressed.Broadcast();

		SwitchVibrationController.Instance.AddEvent( SwitchVibrationEventPresets.SingleTapHighFreq );
	}

	/// <summary>
	/// Alt plays no sound and changes no selection. It only notifies listeners and vibrates.
	/// </summary>
	private void Alt()
	{
		AltPressed.Broadcast();

		SwitchVibrationController.Instance.AddEvent( SwitchVibrationEventPresets.SingleTapHighFreq );
	}

	private void MoveSelection( MoveDirection direction, bool isHoldMove = false )
	{
		// Held is set for every move, even ones that will not repeat, so a later release or stick
		// recentre must clear it.
		held = true;

		AudioUtilities.PlayClipAtPoint( navigateSound, Camera.main.transform.position );

		DirectionPressed.Broadcast( direction );

		if (eventSystem != null)
		{
			GameObject currentlySelected = eventSystem.currentSelectedGameObject;
			if (currentlySelected != null)
			{
				Selectable activeSelected = currentlySelected.GetComponent<Selectable>();

				// The current selection must be active in the hierarchy, enabled and interactable.
				// Otherwise nothing moves and only the log runs.
				if (activeSelected != null && activeSelected.gameObject.activeInHierarchy && activeSelected.enabled && activeSelected.interactable)
				{
					Slider slider = activeSelected as Slider;
					OptionSelector optionSelector = activeSelected as OptionSelector;
					if (slider != null && (direction == MoveDirection.Left || direction == MoveDirection.Right))
					{
						// Each step shifts the value by 0.1: for example, 0.5 with Right becomes
						// 0.6. A repeat is then scheduled after 15 frames, or after 5 when this
						// call is itself a repeat. Up and Down on a slider fall through to normal
						// navigation.
						float distance = 0.1f * (direction == MoveDirection.Left ? -1 : 1);
						slider.value += distance;
                        StartHoldMoveRoutine(isHoldMove ? HOLD_MOVE_MOVING_DELAY : HOLD_MOVE_INITIAL_DELAY, direction);
					}
					else if (optionSelector != null && optionSelector.Opened)
					{
						// An opened OptionSelector takes every direction: Left steps back, and Up,
						// Down and Right all call SelectNext.
						if (direction == MoveDirection.Left)
						{
							optionSelector.SelectBack();
						}
						else
						{
							optionSelector.SelectNext();
						}
					}
					else
					{
						// Neighbours come from Unity's Selectable navigation in the pressed
						// direction.
						Selectable newSelected = null;

						switch (direction)
						{
							case MoveDirection.Up:
								newSelected = activeSelected.FindSelectableOnUp();
								break;
							case MoveDirection.Down:
								newSelected = activeSelected.FindSelectableOnDown();
								break;
							case MoveDirection.Left:
								newSelected = activeSelected.FindSelectableOnLeft();
								break;
							case MoveDirection.Right:
								newSelected = activeSelected.FindSelectableOnRight();
								break;
						}

						if (newSelected != null)
						{
							// An unusable neighbour is skipped by looking exactly one step further
							// in the same direction. If that one is unusable too, the check below
							// leaves the selection unchanged.
							if (!newSelected.enabled || !newSelected.gameObject.activeInHierarchy || !newSelected.interactable)
							{
								switch (direction)
								{
									case MoveDirection.Up:
										newSelected = newSelected.FindSelectableOnUp();
										break;
									case MoveDirection.Down:
										newSelected = newSelected.FindSelectableOnDown();
										break;
									case MoveDirection.Left:
										newSelected = newSelected.FindSelectableOnLeft();
										break;
									case MoveDirection.Right:
										newSelected = newSelected.FindSelectableOnRight();
										break;
								}
							}
						}

						if (newSelected != null && newSelected.enabled && newSelected.gameObject.activeInHierarchy && newSelected.interactable)
						{
							eventSystem.SetSelectedGameObject( newSelected.gameObject );

							// A Toggle inside a Dropdown is a list option, so the scroll rect
							// found under the dropdown is notified with the newly selected option.
							if (newSelected is Toggle)
							{
								var dropdown = newSelected.gameObject.GetComponentInParent<Dropdown>();
								if (dropdown != null)
								{
									EventSensitiveScrollRect scrollRect = dropdown.GetComponentInChildren<EventSensitiveScrollRect>();
									if (scrollRect != null)
									{
										scrollRect.OnUpdateSelected( newSelected.gameObject );
									}
								}
							}
						}
                    }

					// Vibration is queued even when no neighbour was found and the selection did
					// not change.
					SwitchVibrationController.Instance.AddEvent( SwitchVibrationEventPresets.SingleTapHighFreq );
				}
				else
				{
					Debug.Log( "Selected is null" );
				}
			}
			else
			{
				Debug.Log( "No current selection" );
			}
		}
	}

    /// <summary>
    /// Stopping the pending routine first keeps at most one repeat chain alive, so quick presses
    /// don't stack repeats.
    /// </summary>
    private void StartHoldMoveRoutine(int delay, MoveDirection direction)
    {
        if (holdMoveCoroutine != null)
        {
            StopCoroutine(holdMoveCoroutine);
        }

        holdMoveCoroutine = StartCoroutine(HoldKeyRoutine(delay, direction));
    }

	/// <summary>
	/// Waits the given number of frames, then repeats the move if held is still set. A repeat on a
	/// slider schedules the next one. If the selection has moved to something else, that repeat
	/// navigates once and the chain ends.
	/// </summary>
	private IEnumerator HoldKeyRoutine( int delay, MoveDirection direction )
	{
		for (int i = 0; i < delay; i++)
		{
			yield return null;
		}

		// Cleared before the nested MoveSelection so that StartHoldMoveRoutine does not call
		// StopCoroutine on this still-running routine.
		holdMoveCoroutine = null;

		if (held)
		{
			MoveSelection( direction, true );
		}
	}

	private void OnDestroy()
	{
		// controlMapping is only assigned in Start, so this requires Start to have run before the
		// object is destroyed.
		controlMapping.Deregister();
	}

}
