/*
 * Forwards UI input events from a UIInputManager on the same object to the OverworldManager,
 * turning move directions and the submit, back and alt presses into OverworldInputType values.
 */
using UnityEngine;

public class OverworldInputManager : MonoBehaviour {

	private OverworldManager manager;

	void Start() {
		manager = GetComponent<OverworldManager>();

		UIInputManager uiInput = GetComponent<UIInputManager>();

		uiInput.DirectionPressed.AddListener(delegate(object data) {
			UnityEngine.EventSystems.MoveDirection dir = (UnityEngine.EventSystems.MoveDirection)data;
			// Down is the default, so a direction outside the four checked, such as
			// MoveDirection.None, is passed on as Down.
			OverworldInputType inputType = OverworldInputType.Down;
			if (dir == UnityEngine.EventSystems.MoveDirection.Left) 
			{
				inputType = OverworldInputType.Left;
			} 
			else if (dir == UnityEngine.EventSystems.MoveDirection.Right) 
			{
				inputType = OverworldInputType.Right;
			} 
			else if (dir == UnityEngine.EventSystems.MoveDirection.Up) 
			{
				inputType = OverworldInputType.Up;
			} 
			else if (dir == UnityEngine.EventSystems.MoveDirection.Down) 
			{
				inputType = OverworldInputType.Down;
			}
			manager.HandleInput(inputType);
		});

		uiInput.SubmitPressed.AddListener(delegate() {
			manager.HandleInput(OverworldInputType.Select);
		});

		uiInput.BackPressed.AddListener(delegate() {
			manager.HandleInput(OverworldInputType.Back);
		});

		uiInput.AltPressed.AddListener(delegate() {
			manager.HandleInput(OverworldInputType.Alt);
		});
	}
}
