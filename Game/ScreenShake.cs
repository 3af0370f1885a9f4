/*
 * Combines any number of timed, randomised shake events into one position, zoom and rotation
 * offset for the camera, exposed through ICameraViewModifier. Instances come from the scene-scoped
 * LifetimeManager service. Each Update clears the offsets and adds a random contribution from
 * every active event. Each contribution is scaled by the event's ramp-up, drop-off and distance
 * falloff. Update then removes events whose time has run out.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenShake : ICameraViewModifier
{
    private static ScreenShake instance;
    public static ScreenShake Instance { get { return LifetimeManager.Instance.GetService<ScreenShake>(LifetimeManager.Scope.Scene); } }

    private Camera camera;

    private List<ScreenShakeEvent> currentShakeEvents = new List<ScreenShakeEvent>();
    private List<ScreenShakeEvent> removeList = new List<ScreenShakeEvent>();

    public Vector2 Offset { get; private set; }
    public float ZoomOffset { get; private set; }
    public float RotationOffset { get; private set; }

    public ScreenShake()
    {
        camera = Camera.main;
    }

    public ScreenShakeEvent AddScreenShakeEvent(float time, float rampupTime, float dropoffTime, float positionIntensity, float zoomIntensity, float rotationIntensity, Transform targetObject = null, float maxDistance = 10)
    {
        // Events whose drop-off is longer than their total time are rejected with an exception.
        if (time < dropoffTime)
            throw new System.ArgumentException("Dropoff time cannot be less then time for shake event");

        var shakeEvent = new ScreenShakeEvent() { StartTime = time, Time = time, RampupTime = rampupTime, DropoffTime = dropoffTime, PositionIntensity = positionIntensity, RotationIntensity = rotationIntensity, ZoomIntensity = zoomIntensity, TargetObject = targetObject, MaxDistance = maxDistance };
        currentShakeEvents.Add(shakeEvent);
        return shakeEvent;
    }

    public void CancelEvent(ScreenShakeEvent ev)
    {
        currentShakeEvents.Remove(ev);
    }

    public void Update()
    {
        Offset = Vector2.zero;
        ZoomOffset = 0;
        RotationOffset = 0;
        foreach (var shakeEvent in currentShakeEvents)
        {
            UpdateShakeEvent(shakeEvent);
        }

        RemoveExpiredShakeEvents();
    }

    void UpdateShakeEvent(ScreenShakeEvent shakeEvent)
    {
        var intensityModifier = 1f;

        if (shakeEvent.TargetObject != null)
        {
            var distance = Vector2.Distance(camera.transform.position, shakeEvent.TargetObject.position);
            // Intensity is 1 at the target and falls linearly to 0 at MaxDistance, clamped beyond
            // it. For example, with MaxDistance 10, a target 4 units away gives 0.6.
            intensityModifier = Mathf.InverseLerp(shakeEvent.MaxDistance, 0, distance);
        }

        // Time counts down from StartTime, so StartTime - Time is the elapsed time. For example,
        // with time 2, ramp-up 0.5 and drop-off 1, the factor is 0.5 after 0.25 s, clamps to 1 in
        // the middle and is 0.4 with 0.4 s left. The smaller of this factor and the distance
        // factor is used.
        shakeEvent.Time -= Time.deltaTime;
        if (shakeEvent.StartTime - shakeEvent.Time < shakeEvent.RampupTime)
            intensityModifier = Mathf.Min(intensityModifier, Mathf.InverseLerp(shakeEvent.StartTime, shakeEvent.StartTime - shakeEvent.RampupTime, shakeEvent.Time));
        else
            intensityModifier = Mathf.Min(intensityModifier, Mathf.InverseLerp(0f, shakeEvent.DropoffTime, shakeEvent.Time));

        // x and y are drawn independently within ±intensity × modifier, and contributions from all
        // events are summed.
        Offset += new Vector2(GetRandValue(shakeEvent.PositionIntensity, intensityModifier), GetRandValue(shakeEvent.PositionIntensity, intensityModifier));
        ZoomOffset += GetRandValue(shakeEvent.ZoomIntensity, intensityModifier);
        RotationOffset += GetRandValue(shakeEvent.RotationIntensity, intensityModifier);
    }

    float GetRandValue(float max, float intensity)
    {
        return Random.Range(-max * intensity, max * intensity);
    }

    /// <summary>
    /// Expired events are collected first and removed afterwards, because a List cannot be changed
    /// while it is being enumerated.
    /// </summary>
    void RemoveExpiredShakeEvents()
    {
        foreach (var ev in currentShakeEvents)
        {
            if (ev.Time <= 0)
                removeList.Add(ev);
        }

        foreach (var ev in removeList)
        {
            currentShakeEvents.Remove(ev);
        }
        removeList.Clear();
    }

    /// <summary>
    /// StartTime holds the full duration and Time holds the seconds remaining.
    /// </summary>
    public class ScreenShakeEvent
    {
        public float StartTime;
        public float Time;
        public float RampupTime;
        public float DropoffTime;
        public float PositionIntensity;
        public float ZoomIntensity;
        public float RotationIntensity;
        public Transform TargetObject;
        public float MaxDistance;
    }
}
