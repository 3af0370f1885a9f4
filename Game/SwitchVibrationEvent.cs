/*
 * Holds one rumble's base amplitudes, remaining time and shaping, and reports scaled amplitudes to
 * SwitchVibrationController. Instances come from a shared recycler through the Create overloads,
 * which set every per-use field, so a reused event keeps nothing from earlier use. The controller
 * calls Update each frame and reads the amplitudes while the event runs. Once EventFinished holds,
 * the controller removes the event and queues FollowEvent.
 */
using System;
using UnityEngine;

public class SwitchVibrationEvent
{
    private static DaltaFen.Recycling.GenericRecycler<SwitchVibrationEvent> eventRecycler = new DaltaFen.Recycling.GenericRecycler<SwitchVibrationEvent>();

    public enum DropoffType
    {
        None, Linear
    }

    private float lowAmplitude;
    private float highAmplitude;

    private float time;
    private float startTime;
    /// <summary>
    /// Frame number of the last countdown; the starting value of -1 lets the first Update run.
    /// </summary>
    private int lastUpdateFrame = -1;

    private bool random;
    private DropoffType dropoff;

    /// <summary>
    /// Checked on each Update; once it returns false, the event finishes.
    /// </summary>
    private Func<bool> completeCondition;

    private SwitchVibrationEvent followEvent;

    #region Public Properties
    public bool EventFinished
    {
        get
        {
            return time <= 0;
        }
    }

    /// <summary>
    /// Each read applies CurrentScale afresh, so with random set the low and high amplitudes use
    /// separate random draws.
    /// </summary>
    public float LowAmplitude
    {
        get
        {
            return lowAmplitude * CurrentScale;
        }

        set
        {
            lowAmplitude = value;
        }
    }

    public float HighAmplitude
    {
        get
        {
            return highAmplitude * CurrentScale;
        }

        set
        {
            highAmplitude = value;
        }
    }

    public SwitchVibrationEvent FollowEvent
    {
        get
        {
            return followEvent;
        }
    }
    #endregion

    private float CurrentScale
    {
        get
        {
            // Linear scales by the fraction of time left; for example, startTime 0.8 and time 0.4
            // give 0.5, and a negative time clamps to 0.
            float baseTime = dropoff == DropoffType.Linear ? Mathf.InverseLerp(0.0f, startTime, time) : 1.0f;

            if (random)
            {
                // Picks a new value between 0 and baseTime on every read.
                return UnityEngine.Random.Range(0, baseTime);
            }

            return baseTime;
        }
    }

    #region Public functions
    public static SwitchVibrationEvent Create(float lowAmplitude, float highAmplitdue, float time, DropoffType dropoff = DropoffType.None, bool random = false, SwitchVibrationEvent followEvent = null)
    {
        SwitchVibrationEvent e = eventRecycler.GetNew();

        e.lowAmplitude = lowAmplitude;
        e.highAmplitude = highAmplitdue;
        e.time = e.startTime = time;
        e.dropoff = dropoff;
        e.random = random;
        e.completeCondition = null;
        e.followEvent = followEvent;

        return e;
    }

    /// <summary>
    /// A time of float.MaxValue makes the event effectively endless, so it ends only through
    /// completeCondition or MarkFinished.
    /// </summary>
    public static SwitchVibrationEvent Create(float lowAmplitude, float highAmplitude, bool random = false, Func<bool> completeCondition = null, SwitchVibrationEvent followEvent = null)
    {
        SwitchVibrationEvent e = eventRecycler.GetNew();

        e.lowAmplitude = lowAmplitude;
        e.highAmplitude = highAmplitude;
        e.time = e.startTime = float.MaxValue;
        e.dropoff = DropoffType.None;
        e.random = random;
        e.completeCondition = completeCondition;
        e.followEvent = followEvent;

        return e;
    }

    public static void Release(SwitchVibrationEvent e)
    {
        eventRecycler.Release(e);
    }

    /// <summary>
    /// Counts down once a frame, so an event that vibrates both players' pads lasts its whole
    /// time on each.
    /// </summary>
    public void Update()
    {
        if (EventFinished || lastUpdateFrame == Time.frameCount)
        {
            return;
        }
        lastUpdateFrame = Time.frameCount;

        if (completeCondition != null && !completeCondition())
        {
            time = 0;
            return;
        }

        time -= Time.deltaTime;
    }

    /// <summary>
    /// Used for complete conditions, marks the vibration event as finished.
    /// </summary>
    public void MarkFinished()
    {
        time = 0;
    }


    #endregion
}
