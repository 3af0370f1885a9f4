/*
 * Maps each ControlAction to the input assignments bound to it and turns raw input changes into
 * action events. The constructor subscribes ReceiveInput to InputHandler.InputChanged, where it
 * stays until Deregister is called. For each incoming change, every matching assignment is
 * updated, and an ActionTriggeredEventArguments object from a shared static recycler is filled
 * with the translated values, broadcast on ActionTriggeredEvent and released.
 */
using DaltaFen.Recycling;
using System;
using System.Collections.Generic;

/// <summary>
/// Maintains a mapping of actions that can be mapped to input methods
/// </summary>
public class ControlMapping
{
	public class ActionTriggeredEventArguments : GenericEventArguments
	{
		public const string ActionTriggeredName = "ActionTriggered";
		public const string NewValueName = "NewValue";
		public const string OldValueName = "OldValue";
		public const string InputSourceName = "InputSource";

		public ActionTriggeredEventArguments(ControlAction action, float newValue, float oldValue, InputSourceType inputSource)
		{
			this.SetArgument(ActionTriggeredName, action);
			this.SetArgument(NewValueName, newValue);
			this.SetArgument(OldValueName, oldValue);
			this.SetArgument(InputSourceName, inputSource);
		}

		public ActionTriggeredEventArguments()
			: base()
		{
		}

		public ControlAction ActionTriggered
		{
			get
			{
				return this.GetArgument<ControlAction>(ActionTriggeredName);
			}
			set
			{
				this.SetArgument(ActionTriggeredName, value);
			}
		}

		public float NewValue
		{
			get
			{
				return this.GetArgument<float>(NewValueName);
			}
			set
			{
				this.SetArgument(NewValueName, value);
			}
		}

		public float OldValue
		{
			get
			{
				return this.GetArgument<float>(OldValueName);
			}
			set
			{
				this.SetArgument(OldValueName, value);
			}
		}

		public InputSourceType InputSource
		{
			get
			{
				return this.GetArgument<InputSourceType>(InputSourceName);
			}
			set
			{
				this.SetArgument(InputSourceName, value);
			}
		}

		/// <summary>
		/// Declares the four argument names and their types; the typed properties above read and
		/// write through the same name constants.
		/// </summary>
		public override Dictionary<string, Type> GetValidArguments()
		{
			Dictionary<string, Type> validArguments = new Dictionary<string, Type>();
			validArguments.Add(ActionTriggeredName, typeof(ControlAction));
			validArguments.Add(NewValueName, typeof(float));
			validArguments.Add(OldValueName, typeof(float));
			validArguments.Add(InputSourceName, typeof(InputSourceType));
			return validArguments;
		}
	}

	/// <summary>
	/// Static, so every ControlMapping draws its event arguments from the same recycler.
	/// </summary>
	private static GenericRecycler<ActionTriggeredEventArguments> actionTriggererdEventsRecycler = new GenericRecycler<ActionTriggeredEventArguments>();

	public readonly EventBroadcaster ActionTriggeredEvent = new EventBroadcaster();

	private string name;

	private Dictionary<ControlAction, List<InputAssignment>> actionMappings = new Dictionary<ControlAction, List<InputAssignment>>();

	public ControlMapping(string name = "")
	{
		this.name = name;
		InputHandler.InputChanged.AddListener(this.ReceiveInput);
	}

	public void Deregister()
	{
		InputHandler.InputChanged.RemoveListener(this.ReceiveInput);
	}

	/// <summary>
	/// Adds a new action to this mapping
	/// </summary>
	/// <param name="action"></param>
	public void AddAction(ControlAction action)
	{
		// Adding an existing action keeps its current assignments instead of replacing them.
		if (!this.actionMappings.ContainsKey(action))
		{
			this.actionMappings.Add(action, new List<InputAssignment>());
		}
	}

	/// <summary>
	/// Removes an action from this mapping
	/// </summary>
	/// <param name="action"></param>
	public void RemoveAction(ControlAction action)
	{
		if (this.actionMappings.ContainsKey(action))
		{
			// Removing an action also drops every assignment bound to it.
			this.actionMappings.Remove(action);
		}
	}

	/// <summary>
	/// Binds an input assignment to an action
	/// </summary>
	/// <param name="action"></param>
	/// <param name="assignment"></param>
	public void AddInputAssignment(ControlAction action, InputAssignment assignment)
	{
		// Starts true so that when reading either InputType throws, for example on a null
		// assignment, the catch below still treats the types as matching.
		bool inputsMatch = true;
		try
		{
			inputsMatch = action.InputType == assignment.InputType;
		}
		catch
		{
		}

		// The list accepts duplicates, and ReceiveInput updates and broadcasts each copy
		// separately. When the types differ, the type error is thrown even if the action is also
		// unmapped.
		if (this.actionMappings.ContainsKey(action) && inputsMatch != false)
		{
			this.actionMappings[action].Add(assignment);
		}
		else if (action.InputType != assignment.InputType)
		{
			throw new ArgumentException("The Input Types do not match");
		}
		else
		{
			throw new ArgumentException("The given action does not exist in this ControlMapping");
		}
	}

	public void RemoveInputAssignment(ControlAction action, InputAssignment assignment)
	{
		if (this.actionMappings.ContainsKey(action))
		{
			// List.Remove drops only the first occurrence, and an assignment not in the list is
			// ignored.
			this.actionMappings[action].Remove(assignment);
		}
		else
		{
			throw new ArgumentException("The given action does not exist in this ControlMapping");
		}
	}

	/// <summary>
	/// Gets this control mapping object
	/// </summary>
	/// <returns></returns>
	public Dictionary<ControlAction, List<InputAssignment>> GetMappings()
	{
		// Returns the live dictionary, not a copy, so changes made by the caller alter this
		// mapping.
		return this.actionMappings;
	}

	public void ReceiveInput(object data)
	{
		// Throws InvalidCastException when data is not InputHandler.InputEventArguments.
		InputHandler.InputEventArguments args = (InputHandler.InputEventArguments)data;

		foreach (KeyValuePair<ControlAction, List<InputAssignment>> pair in this.actionMappings)
		{
			foreach (InputAssignment assignment in pair.Value)
			{
				// One input can match several assignments across several actions, giving one
				// broadcast per match; listeners must not add or remove actions during these
				// broadcasts, because changing a Dictionary while it is enumerated throws.
				if (assignment.MatchesInputMethod(args.InputSource, args.InputMethod))
				{
					// The assignment is updated before its values are read, so NewValue reflects
					// this input and OldValue the value before it.
					assignment.UpdateInputMethodValue(args.InputMethod, args.NewValue, args.OldValue);

					ActionTriggeredEventArguments actionEventArguments = actionTriggererdEventsRecycler.GetNew();
					actionEventArguments.ActionTriggered = pair.Key;
					float newValue = assignment.GetTranslatedValue();

					actionEventArguments.NewValue = newValue;
					actionEventArguments.OldValue = assignment.GetTranslatedOldValue();
					actionEventArguments.InputSource = assignment.InputSource;

					this.ActionTriggeredEvent.Broadcast(actionEventArguments);

					// The arguments go back to the recycler as soon as Broadcast returns, so
					// listeners can read them only during the broadcast.
					actionTriggererdEventsRecycler.Release(actionEventArguments);
				}
			}
		}
	}
}
