using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// This class is designed for objects that toggle on and off every x amount of seconds.
/// It can be used to 'time' the overwrite of gravity, a spring, etc. to gameplay.
/// For just the timing of the on/off is adeqate, an example script might be a muncher (like in Mario) that changes indivudal states
/// </summary>
[LinkedDocumentation("https://docs.example/time-interval-object-toggler")]
public class TimeIntervalObjectToggler : ToggledObject
{
    [SerializeField, Tooltip("The time the object should remain in the 'On' position")]
    private float onTime = 1f;

    [SerializeField, Tooltip("The time the object should remain in the 'Off' position")]
    private float offTime = 1f;

    [SerializeField, Tooltip("The object to toggle at intervals (Optional - you may just want to hook into the event)")]
    private ToggledObject toggleObject;

    [SerializeField, Tooltip("A random variance to modifiy the on and off time by")]
    private float randomVariance = 0f;

    private Coroutine transitionRoutine;

    private float randomVarianceVal { get { return UnityEngine.Random.Range(-randomVariance, randomVariance); } }

    public readonly EventBroadcaster IntervalTriggered = new EventBroadcaster();

    private PauseControl pauseControl;

    private void Start()
    {
        pauseControl = PauseControl.Instance;
        // Applies the serialized state at start, since the setter only reacts to changes.
        OnActiveChanged(!IsActive);
    }

    protected override void OnActiveChanged (bool previousActiveState)
    {
        // Deactivating stops the cycle and leaves toggleObject in whatever state it was.
        if (!IsActive && transitionRoutine != null)
        {
            StopCoroutine(transitionRoutine);
            transitionRoutine = null;
        }
        else if (IsActive)
        {
            // Activation always restarts with toggleObject on, so the first wait is the on time.
            if (toggleObject != null)
            {
                toggleObject.IsActive = true;
            }

            StartNewTransition(true);
        }
    }

    /// <summary>
    /// Restarts the wait for the current phase from zero, without firing IntervalTriggered or
    /// changing toggleObject.
    /// </summary>
    public void ResetTimer()
    {
        if (transitionRoutine != null)
        {
            StopCoroutine(transitionRoutine);
        }

        StartNewTransition(false);
    }

    private void StartNewTransition(bool fireEvent)
    {
        if (fireEvent)
        {
            IntervalTriggered.Broadcast();
        }

        if (toggleObject != null)
        {
            // The wait is the current state's time plus a random value within +/- randomVariance.
            // For example, onTime 1 and randomVariance 0.5 keep it on for between 0.5 s and 1.5 s.
            transitionRoutine = StartCoroutine(TransitionObject(toggleObject.IsActive ? onTime + randomVarianceVal : offTime + randomVarianceVal, !toggleObject.IsActive, StartNewTransition));
        }
        else
        {
            // With no toggleObject, the cycle just waits onTime repeatedly and fires
            // IntervalTriggered each time.
            transitionRoutine = StartCoroutine(TransitionObject(onTime + randomVarianceVal, false, StartNewTransition));
        }
    }

    private IEnumerator TransitionObject(float waitTime, bool newState, Action<bool> onComplete)
    {
        // Wait
        if (waitTime > 0)
        {
            // Skips the starting frame, so a wait never completes in the frame it began.
            yield return null;
            float time = 0f;

            while (time < waitTime)
            {
                // Paused frames are not counted toward the wait.
                while (pauseControl.IsPaused)
                {
                    yield return null;
                }

                time += Time.deltaTime;
                yield return null;
            }
        }
        else
        {
            // A zero or negative wait still takes one frame, so the cycle cannot loop within a
            // single frame.
            yield return null;
        }

        if (toggleObject != null)
        {
            toggleObject.IsActive = newState;
        }

        // Cleared before onComplete, which stores the next coroutine here.
        transitionRoutine = null;
        onComplete.Invoke(true);
    }
}
