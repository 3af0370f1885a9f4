/*
 * Shows the shared slingshot controller's current state on the debug UI, adding the variable in
 * Start and overwriting it each frame while debug info is shown.
 */
using UnityEngine;

/// <summary>
/// This class displays the current slingshot state onto the debug UI
/// </summary>
[LinkedDocumentation("https://docs.example/slingshot-debug-manager")]
public class SlingshotDebugManager : MonoBehaviour
{
    private SlingshotController controller;
    private SlingshotController.SlingshotState lastState;
    private DebugUIVariable uiVariable;

    private void Start()
    {
        // Accessing this property creates the controller if PlayerInfo has none yet.
        controller = PlayerInfo.Instance.SlingshotController;

        if (DebugUIManager.ShowDebugInfo)
            uiVariable = DebugUIManager.Instance.AddVariable(controller.CurrentState, "current state", "slingshot", float.PositiveInfinity, Color.red);
    }

    private void Update()
    {
        if (DebugUIManager.ShowDebugInfo)
            uiVariable.Variable = controller.CurrentState;
    }
}
