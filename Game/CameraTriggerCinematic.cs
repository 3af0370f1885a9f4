using UnityEngine;

/// <summary>
/// The cinematic half of CameraTrigger: the trigger hands the camera to a CinematicTrigger.
/// </summary>
public partial class CameraTrigger
{
    [SerializeField]
    [Tooltip("The cinematic to play when this trigger fires")]
    private CinematicTrigger cinematic;

    /// <summary>
    /// Plays the cinematic; with FireOnce, only the first time.
    /// </summary>
    private void PlayCinematic()
    {
        if (FireOnce && fired)
        {
            return;
        }

        fired = true;

        if (cinematic != null)
        {
            cinematic.TriggerObject();
        }
    }
}
