using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Simple debug text component which will display what we believe some information about what the switch controllers are doing.
/// </summary>
public class SwitchControllerDebugInfo : MonoBehaviour
{
    [SerializeField]
    private Text playerOne;

    [SerializeField]
    private Text playerTwo;

    void Update()
    {
        UpdatePlayerText(InputHandler.PlayerOneSwitchInputSource, playerOne, true);
        // Only player two's text carries the FPS reading.
        UpdatePlayerText(InputHandler.PlayerTwoSwitchInputSource, playerTwo, false, true);
    }

    /// <summary>
    /// Updates a player text component with the state of the player's controller.
    /// </summary>
    /// <param name="controller">The switch controller.</param>
    /// <param name="text">The text to set.</param>
    /// <param name="playerOne">true if player one, false if player two.</param>
    /// <param name="includeFPS">whether or not to include FPS counter information.</param>
    private void UpdatePlayerText(SwitchControllerInputSource controller, Text text, bool playerOne, bool includeFPS = false)
    {
        StringBuilder stringBuilder = new StringBuilder();

        // With no controller, only the FPS part is written if requested, so player one's text
        // becomes empty.
        if (controller != null)
        {
            stringBuilder.Append("player " + (playerOne ? "one" : "two") + " - ");
            stringBuilder.Append("npadId: " + controller.NpadId + " - ");
            stringBuilder.Append(controller.Style + " - ");
            stringBuilder.Append(controller.State);
        }

        if (includeFPS)
        {
            // The FPS follows the state with no separator. It uses this frame's scaled deltaTime,
            // so it is not averaged and shows Infinity when deltaTime is 0.
            stringBuilder.AppendLine("FPS: " + 1.0f / Time.deltaTime);
        }

        // text must be set in the inspector, since it is written even when controller is null.
        text.text = stringBuilder.ToString();
    }
}
