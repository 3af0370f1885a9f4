/*
 * Creates a VibrationController for this object's player index when the Vibration preference is
 * set at Awake, and stops its vibration when the object is destroyed.
 */
using UnityEngine;

[RequireComponent(typeof(ControlMappingComponent))]
[LinkedDocumentation("https://docs.example/vibration-controller")]
public class VibrationControllerComponent : MonoBehaviour
{
    private VibrationController controller;

    /// <summary>
    /// Null when the preference was off at Awake.
    /// </summary>
    public VibrationController VibrationController { get { return controller; } }

    private void Awake()
    {
        if (GlobalPreferences.Instance.GetPreference("Vibration"))
        {
            int playerIndex = GetComponent<ControlMappingComponent>().PlayerIndex;

            this.controller = new VibrationController(playerIndex);
        }
    }

    private void OnDestroy()
    {
        if (controller != null)
        {
            controller.StopVibration();
        }
    }
}
