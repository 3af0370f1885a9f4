/*
 * Builds ready-made rumble events, taking a new one from the recycler on each property read, so no
 * two callers share a preset instance. Chained presets pass their later steps as follow events,
 * which the controller plays in sequence.
 */
using UnityEngine;

public class SwitchVibrationEventPresets
{
    public static SwitchVibrationEvent DoubleTapHighFreq
    {
        get
        {
            // A 0.1 s high-frequency buzz, then 0.1 s of silence, then a SingleTapHighFreq tap:
            // 0.3 s in all.
            return SwitchVibrationEvent.Create(0, 0.5f, 0.1f, SwitchVibrationEvent.DropoffType.None, false, SwitchVibrationEvent.Create(0, 0.0f, 0.1f, SwitchVibrationEvent.DropoffType.None, false, SingleTapHighFreq));
        }
    }

    public static SwitchVibrationEvent SingleTapHighFreq
    {

        get
        {
            return SwitchVibrationEvent.Create(0, 0.5f, 0.1f);
        }
    }

    public static SwitchVibrationEvent SingleTapLowFreq
    {
        get
        {
            return SwitchVibrationEvent.Create(0.2f, 0, 0.1f);
        }
    }

    public static SwitchVibrationEvent LongRandomReleaseLowFreq
    {
        get
        {
            // Linear dropoff with random set: each frame's low amplitude is a random value up to
            // 0.5 times the fraction left of 0.8 s.
            return SwitchVibrationEvent.Create(0.5f, 0, 0.8f, SwitchVibrationEvent.DropoffType.Linear, true);
        }
    }

    public static SwitchVibrationEvent HardLongRelease
    {
        get
        {
            return SwitchVibrationEvent.Create(1, 0.5f, 0.8f, SwitchVibrationEvent.DropoffType.Linear, true);
        }
    }

    public static SwitchVibrationEvent LowLongRumble
    {
        get
        {
            return SwitchVibrationEvent.Create(0.5f, 0, 1f, SwitchVibrationEvent.DropoffType.Linear, true);
        }
    }

    public static SwitchVibrationEvent TrippleTapHighFreq
    {
        get
        {
            // Buzzes of 0.2, 0.2 and 0.1 s separated by 0.1 s gaps, 0.7 s in all.
            return SwitchVibrationEvent.Create(
                0, 0.5f, 0.2f, SwitchVibrationEvent.DropoffType.None, false, SwitchVibrationEvent.Create(
                    0, 0.0f, 0.1f, SwitchVibrationEvent.DropoffType.None, false, SwitchVibrationEvent.Create(
                        0, 0.5f, 0.2f, SwitchVibrationEvent.DropoffType.None, false, SwitchVibrationEvent.Create(
                        0, 0.0f, 0.1f, SwitchVibrationEvent.DropoffType.None, false, SingleTapHighFreq))));
        }
    }

}
