/*
 * Wraps one ControlAction with its input assignments so AddToControlMapping can register both on a
 * ControlMapping.
 */
using System.Collections.Generic;

public class Ability
{
	private ControlAction controlAction;
	private List<InputAssignment> inputAssignments;

	public enum Name
	{
		Merge,
		Trampoline
	}

	public Ability() { }
	public Ability(ControlAction controlAction, List<InputAssignment> inputAssignments)
	{
		this.controlAction = controlAction;
		this.inputAssignments = inputAssignments;
	}

	/// <summary>
	/// The action is added before its assignments because AddInputAssignment throws for an action
	/// the mapping does not hold.
	/// </summary>
	public void AddToControlMapping(ControlMapping controlMapping)
	{
		controlMapping.AddAction(this.controlAction);
		foreach (InputAssignment inputAssignment in this.inputAssignments)
		{
			controlMapping.AddInputAssignment(this.controlAction, inputAssignment);
		}
	}
}
