using System.Collections;
using UnityEngine;

/// <summary>
/// The delayed half of CameraEventTrigger: after the delay the camera is handed to a
/// CinematicTrigger.
/// </summary>
public partial class CameraEventTrigger
{
    [SerializeField()]
    [Tooltip("The cinematic to play once the delay has passed")]
    private CinematicTrigger cinematic;

    /// <summary>
    /// Waits delay seconds (scaled time), then plays the cinematic.
    /// </summary>
    private IEnumerator DelayedAction()
    {
        yield return new WaitForSeconds(delay);

        if (cinematic != null)
        {
            cinematic.TriggerObject();
        }
    }
}
