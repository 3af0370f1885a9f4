using UnityEngine;
using System.Collections;
using System;
using InControl;

/// <summary>
/// A class containing a set of vibration commands, having
/// multiple <see cref="VibrationEvent"/>s chained after	
/// each other.
/// </summary>
public class VibrationController
{
    /// <summary>
    /// A vibration event, containing all relevant information
    /// for an event, including the time the event should last,
    /// the dropoff (method for decreasing the vibration strength over time)
    /// </summary>
    public class VibrationEvent
    {
        public enum DropoffType
        {
            Instant,
            Linear,
            InverseLinear,
        }

        public readonly float LeftMotor;
        public readonly float RightMotor;
        public readonly float Time;

        public readonly DropoffType Dropoff;

        public VibrationEvent(float strength, float time, DropoffType dropoff)
        {
            this.LeftMotor = this.RightMotor = strength;
            this.Time = time;
            this.Dropoff = dropoff;
        }

        public VibrationEvent(float leftStrength, float rightStrength, float time, DropoffType dropoff)
        {
            this.LeftMotor = leftStrength;
            this.RightMotor = rightStrength;
            this.Time = time;
            this.Dropoff = dropoff;
        }
    }

    /// <summary>
    /// The input source for the vibration.
    /// </summary>
    private InputDevice gamepad;
    /// <summary>
    /// Only one event plays at a time. Adding another stops the current coroutine and replaces it;
    /// there is no queue.
    /// </summary>
    private Coroutine currentEventCoroutine;
    private VibrationEvent currentEvent;

    /// <summary>
    /// Creates a new vibration controller for the specified gampad.
    /// </summary>
    /// <param name="GamepadIndex">The index of the gamepad to use</param>
    public VibrationController(int GamepadIndex)
    {
		try 
		{
            // If construction throws, gamepad stays null and every AddVibrationEvent call does
            // nothing.
            gamepad = new XInputDevice(GamepadIndex);		
		} 
		catch (Exception)
		{
			Debug.LogError("Attempt to create vibration controller with unknown device index: "  + GamepadIndex);
		}        
    }

    /// <summary>
    /// Adds a new vibration event to the sequence.
    /// </summary>
    /// <param name="newEvent">The event to add</param>
    public void AddVibrationEvent(VibrationEvent newEvent)
    {
        if (gamepad != null)
        {
            if (currentEventCoroutine != null)
            {
                // Stopping the old coroutine skips its final Vibrate(0). The new event sets the
                // motors on its first tick.
                LifetimeManager.Instance.StopCoroutine(currentEventCoroutine);
            }
            currentEvent = newEvent;
            this.currentEventCoroutine = LifetimeManager.Instance.StartCoroutine(TickVibrationEvent());
        }

    }

    /// <summary>
    /// Sends zero even when no event is running.
    /// </summary>
    public void StopVibration()
    {
        if (currentEventCoroutine != null)
        {
            LifetimeManager.Instance.StopCoroutine(currentEventCoroutine);
            currentEventCoroutine = null;
            currentEvent = null;
        }

        if (gamepad != null)
        {
            gamepad.Vibrate(0f);
        }
    }

    /// <summary>
    /// Called every 60hz to tick a vibration event forward.
    /// </summary>
    private IEnumerator TickVibrationEvent()
    {
        // Real time is used, so the event keeps its length when Time.timeScale changes or is 0.
        float startTime = Time.realtimeSinceStartup;

        float currentTime = startTime;

        // An event with a Time of 0 or less never enters the loop and only switches the motors
        // off.
        while (currentTime - startTime < currentEvent.Time)
        {
            // Fraction elapsed, from 0 to 1, e.g. 0.15 s into a 0.6 s event gives 0.25.
            float timeComplete = Mathf.InverseLerp(startTime, startTime + currentEvent.Time, currentTime);
            // Clamp01 keeps strengths above 1 within the motor range.
            gamepad.Vibrate(Mathf.Clamp01(GetStrength(currentEvent.LeftMotor, timeComplete, currentEvent.Dropoff)), Mathf.Clamp01(GetStrength(currentEvent.RightMotor, timeComplete, currentEvent.Dropoff)));
            yield return new WaitForSecondsRealtime(1.0f / 60.0f);
            currentTime = Time.realtimeSinceStartup;
        }
        gamepad.Vibrate(0.0f);
        currentEvent = null;
        currentEventCoroutine = null;
    }

    /// <summary>
    /// Gets the strength of the vibration for the event factoring in the dropoff.
    /// </summary>
    private float GetStrength(float baseStrength, float timeComplete, VibrationEvent.DropoffType dropoffType)
    {
        // Linear fades from full strength to 0, and InverseLinear ramps from 0 up to full. At
        // timeComplete 0.25 with strength 0.8, Linear gives 0.6 and InverseLinear gives 0.2.
        switch (dropoffType)
        {
            case VibrationEvent.DropoffType.Instant:
                return baseStrength;
            case VibrationEvent.DropoffType.Linear:
                return Mathf.Lerp(baseStrength, 0.0f, timeComplete);
            case VibrationEvent.DropoffType.InverseLinear:
                return Mathf.Lerp(0.0f, baseStrength, timeComplete);
            default:
                throw new ArgumentException("Unknown dropoff type: " + dropoffType);
        }
    }
}
