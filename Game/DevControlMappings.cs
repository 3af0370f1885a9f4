/*
 * Provides developer keyboard shortcuts that respawn players, step through respawn points, kill
 * players, load levels or reload the current scene. AddLevelControlMapping stores the scene name
 * in the action name as "level-" plus the scene. ActionTriggeredEvent reads that name back from
 * the text after the first hyphen. Every branch of ActionTriggeredEvent acts only when the
 * action's new value is 1.
 */
using UnityEngine;

[DocumentationNotRequired]
public class DevControlMappings : MonoBehaviour {

    private ControlMapping controlMapping;

    private MultipleInputAssignment playerOneCycle;
    private MultipleInputAssignment playerTwoCycle;
    private MultipleInputAssignment playerOneNextCheckpoint;
    private MultipleInputAssignment playerTwoNextCheckpoint;
    private MultipleInputAssignment playerOnePrevCheckpoint;
    private MultipleInputAssignment playerTwoPrevCheckpoint;

	void Awake () {
	
	}

    /// <summary>
    /// Registers a button action named after the scene and binds it to the given keyboard key.
    /// keyCode must be a key name the input handler can find.
    /// </summary>
    void AddLevelControlMapping(ControlMapping controlMapping, string keyCode, string levelSceneName, bool useControl = false) {
        ControlAction action = new ControlAction("level-" + levelSceneName, InputMethodType.Button);
        controlMapping.AddAction(action);
        InputMethod key = InputHandler.FindInputMethod("Keyboard", keyCode);
        InputAssignment quitAssignment = new DirectInputAssignment(InputHandler.FindInputSource("Keyboard"), key);
        if(useControl) {
            // Replaces the single-key binding made above, so with useControl the action's binding
            // lists both the key and left Control.
            quitAssignment = new MultipleInputAssignment(new InputMethod[] { key, InputHandler.FindInputMethod("Keyboard", KeyCode.LeftControl.ToString()) });
        }
        controlMapping.AddInputAssignment(action, quitAssignment);
    }

    void ActionTriggeredEvent(object data) {
        // The cast throws InvalidCastException if data is any other type.
        ControlMapping.ActionTriggeredEventArguments trigger = (ControlMapping.ActionTriggeredEventArguments)data;
        // Unsticks and kills both players but leaves the respawn point unchanged, unlike the next
        // two branches.
        if(trigger.NewValue == 1 && trigger.ActionTriggered.Name == "CycleRespawn") {
            PlayerInfo.Instance.PlayerOneData.MovementData.StuckController.UnStickPlayer();
            PlayerInfo.Instance.PlayerTwoData.MovementData.StuckController.UnStickPlayer();
            PlayerInfo.Instance.PlayerOneData.GameplayData.KillPlayer();
            PlayerInfo.Instance.PlayerTwoData.GameplayData.KillPlayer();
        } else if(trigger.NewValue == 1 && trigger.ActionTriggered.Name == "NextCheckpoint") {
            // The respawn point moves before the kill, so anything the kill sets off sees the new
            // point.
            RespawnSystem.Instance.CycleRespawnPoint();
            PlayerInfo.Instance.PlayerOneData.MovementData.StuckController.UnStickPlayer();
            PlayerInfo.Instance.PlayerTwoData.MovementData.StuckController.UnStickPlayer();
            PlayerInfo.Instance.PlayerOneData.GameplayData.KillPlayer();
            PlayerInfo.Instance.PlayerTwoData.GameplayData.KillPlayer();
        } else if(trigger.NewValue == 1 && trigger.ActionTriggered.Name == "PrevCheckpoint") {
            RespawnSystem.Instance.CyclePreviousRespawnPoint();
            PlayerInfo.Instance.PlayerOneData.MovementData.StuckController.UnStickPlayer();
            PlayerInfo.Instance.PlayerTwoData.MovementData.StuckController.UnStickPlayer();
            PlayerInfo.Instance.PlayerOneData.GameplayData.KillPlayer();
            PlayerInfo.Instance.PlayerTwoData.GameplayData.KillPlayer();
        } else if(trigger.NewValue == 1 && trigger.ActionTriggered.Name.StartsWith("level")) {
            // For example, "level-Forest-2" gives "Forest-2". If the name has no hyphen, IndexOf
            // returns -1 and the whole name is used.
            string sceneName = trigger.ActionTriggered.Name.Substring(trigger.ActionTriggered.Name.IndexOf('-') + 1);
            SceneUtilities.LoadNewScene(0, 0.5f, sceneName, true, false);
        } else if(trigger.NewValue == 1 && trigger.ActionTriggered.Name == "KillPlayers") {
            PlayerInfo.Instance.PlayerOneData.GameplayData.KillPlayer();
            PlayerInfo.Instance.PlayerTwoData.GameplayData.KillPlayer();
        } else if(trigger.NewValue == 1 && trigger.ActionTriggered.Name == "Reset") {
            // Reloads the current scene by name with the same arguments used for level loads.
            SceneUtilities.LoadNewScene(0, 0.5f, SceneUtilities.CurrentSceneName, true, false);
        }
    }
}
