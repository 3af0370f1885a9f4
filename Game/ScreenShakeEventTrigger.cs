/*
 * Adds a screen shake around this object's transform when the event fires, passing the configured
 * ramp-up, duration, drop-off, intensities and maximum player distance to ScreenShake.
 */
using UnityEngine;

public class ScreenShakeEventTrigger : EventTrigger
{
    [SerializeField()]
    [Tooltip("The time it takes for the shake event to ramp up")]
    private float RampupTime;

    /// <summary>
    /// This field named Time hides UnityEngine.Time inside this class, so Time here means the shake
    /// duration.
    /// </summary>
    [SerializeField()]
    [Tooltip("The time of the shake event")]
    private float Time = 0.5f;

    [SerializeField()]
    [Tooltip("The time it takes for the event to smoothly drop off")]
    private float DropoffTime = 0.5f;

    [SerializeField()]
    [Tooltip("How intensily it shakes the position of the camera")]
    private float PositionIntensity = 0.5f;

    [SerializeField()]
    [Tooltip("How intensily it shakes the zoom of the camera")]
    private float ZoomIntensity = 0.5f;

    [SerializeField()]
    [Tooltip("How intensily it shakes the rotation of the camera")]
    private float RotationIntensity = 0.5f;

    [SerializeField()]
    [Tooltip("The max distance the players can be from this object to expeirance the shape")]
    private float MaxDistance = 10.0f;

    public override void Action()
    {
        // The argument order differs from the field order: the duration comes before the ramp-up
        // time.
        ScreenShake.Instance.AddScreenShakeEvent(Time, RampupTime, DropoffTime, PositionIntensity, ZoomIntensity, RotationIntensity, this.transform, MaxDistance);
    }
}
