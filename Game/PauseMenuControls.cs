using UnityEngine;

/// <summary>
/// Class to represent the pause menu controls
/// </summary>
public class PauseMenuControls : MonoBehaviour 
{
    #region Inspector Variables
    [SerializeField, Tooltip("THe xbox controller sprite")]
    GameObject xboxControls;

    [SerializeField, Tooltip("The keyboard controls")]
    GameObject keyboardControls;
    #endregion

    /// <summary>
    /// Called to set the starting state of the controls
    /// </summary>
    private void Start()
    {
        // Start only forces the keyboard controls on. The gamepad object keeps its scene state
        // until the first UpdateControls call.
        keyboardControls.SetActive(true);
    }

    /// <summary>
    /// Updates which controls are being shown to the player
    /// </summary>
    /// <param name="type">The type of control the player is using</param>
    public void UpdateControls(ButtonPromptType type)
    {
        // Every prompt type other than Keyboard shows the gamepad controls, so the two objects are
        // always set opposite to each other.
        if (type == ButtonPromptType.Keyboard)
        {
            keyboardControls.SetActive(true);
            xboxControls.SetActive(false);
        }
        else
        {
            keyboardControls.SetActive(false);
            xboxControls.SetActive(true);
        }
    }
}
