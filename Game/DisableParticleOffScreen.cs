using UnityEngine;

/// <summary>
/// Will stop particle systems when not in the culling box.
/// Requires a particle system.
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class DisableParticleOffScreen : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// The particle system.
    /// </summary>
    private ParticleSystem system;

    /// <summary>
    /// Only checks if the object culled each 60th frame to increase performance.
    /// </summary>
    private int updateFrame;

    /// <summary>
    /// Set in Start from DuelPlayerCameraManager, which must exist by then.
    /// </summary>
    private DuelPlayerCameraController cameraController;

    /// <summary>
    /// Keeps track of the update frames and makes sure they differ.
    /// </summary>
    private static int updateFrameCounter = 0;

    #endregion

    #region Methods

    /// <summary>
    /// Sets the components of the game object if needed.
    /// </summary>
    private void Start()
    {
        system = GetComponent<ParticleSystem>();
        cameraController = DuelPlayerCameraManager.Instance.DuelCameraController;

        // Each instance gets its own offset, 0 to 60, so checks spread across frames instead of
        // all landing on one.
        updateFrame = updateFrameCounter++;

        if (updateFrameCounter > 60)
            updateFrameCounter = 0;
    }

    /// <summary>
    /// Checks if the system is in bounds or not and disables it if it is out of bounds.
    /// </summary>
    void Update()
    {
        // Runs once every 60 frames per instance; an offset of 5 checks when frameCount % 60 is
        // 55.
        if ((Time.frameCount + updateFrame) % 60 == 0)
        {
            // Play and Stop are called only when the state differs. Stop with default arguments
            // stops emitting and lets live particles finish.
            if (cameraController.CameraBounds.Contains(transform.position))
            {
                if (!system.isPlaying)
                    system.Play();
            }
            else if (system.isPlaying)
                system.Stop();
        }
    }

    #endregion
}
