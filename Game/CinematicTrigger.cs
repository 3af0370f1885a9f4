/*
 * While triggered, hands the duel camera controller a fixed view box and can block player input,
 * then releases both after activateTime seconds through a delayed callback. The controller reads
 * Bounds to pick its zoom and centres on the transform position plus Offset. ReducedCameraSpeed
 * and MoveSpeedScale set how fast it gets there.
 */
using UnityEngine;

/// <summary>
/// The cinematic trigger will apply constraints to the camera while active
/// </summary>
public class CinematicTrigger : TriggerableObject
{
    [SerializeField]
    [Tooltip("The bounds the camera will ensure is all in view")]
    private Vector2 bounds;
    public Vector2 Bounds{ get { return bounds; } set { bounds = value; } }

    [SerializeField]
    [Tooltip("The offset of the bounds")]
    private Vector2 offset;
    public Vector2 Offset{ get { return offset; } set { offset = value; } }

    [SerializeField]
    [Tooltip("Use reduced camera speed when moving to this view box")]
    private bool reducedCameraSpeed = true;
    public bool ReducedCameraSpeed { get { return reducedCameraSpeed; } set { reducedCameraSpeed = value; } }

    [SerializeField]
    [Tooltip("Custom scale for speed of camera when it transitions to this trigger")]
    private float moveSpeedScale = 1.0f;
    /// <summary>
    /// The controller multiplies its SmoothDamp smooth time by this, so a value of 2 makes the move
    /// to this view take roughly twice as long.
    /// </summary>
    public float MoveSpeedScale { get { return moveSpeedScale; } }

    [SerializeField]
    [Tooltip("Whether player controls should be fully disabled while this trigger is active")]
    private bool disablePlayerControls;

    [SerializeField]
    [Tooltip("The time the trigger remains active")]
    private float activateTime = 1.0f;

    /// <summary>
    /// Draw gizmos for the bounds of this camera restriction
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        // Drawn at position plus offset, the same point the camera centres on while this trigger
        // is active.
        Gizmos.DrawWireCube(transform.position + (Vector3)offset, bounds);
    }

    /// <summary>
    /// Add the restrictions while the trigger is active
    /// </summary>
    public override void TriggerObject()
    {
        DuelPlayerCameraManager.Instance.DuelCameraController.ActiveCameraTrigger = this;

        if(disablePlayerControls)
        {
            PlayerInfo.Instance.TogglePlayerReceiveInput(false);
        }

        // The callback clears the controller's trigger and turns input back on, whether or not it
        // was turned off here.
        LifetimeManager.Instance.DelayedCallback(activateTime, () =>
        {
            DuelPlayerCameraManager.Instance.DuelCameraController.ActiveCameraTrigger = null;

            PlayerInfo.Instance.TogglePlayerReceiveInput(true);
        });
    }
}
