/*
 * After an initial delay that skips paused frames, broadcasts IntervalTrigger every intervalLength
 * seconds while the object is active. Update, the delay coroutine and Interval share startTime and
 * the delay-complete flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TriggerEventAtInterval : ToggledObject
{

    [SerializeField]
    private float intervalLength;

    [SerializeField]
    private float initialDelay;

    private float startTime;
    private bool initialDelayComplete = false;

    private PauseControl pauseControl;

    public readonly EventBroadcaster IntervalTrigger = new EventBroadcaster();

    private void Start()
    {
        pauseControl = PauseControl.Instance;

        StartCoroutine(InitialDelayRoutine(initialDelay));
        startTime = Time.fixedTime;
    }

    private void Update()
    {
        if(IsActive && initialDelayComplete && pauseControl.IsPaused)
        {
            // While paused, startTime moves forward by each frame's time, so paused time does not
            // count toward the next broadcast.
            startTime += Time.deltaTime;
        }
        else if (IsActive && initialDelayComplete)
        {
            Interval(intervalLength);
        }
    }

    private IEnumerator InitialDelayRoutine(float delay)
    {
        float time = 0f;
        while(time < delay)
        {
            while(pauseControl.IsPaused)
            {
                yield return null;
            }

            time += Time.deltaTime;
            yield return null;
        }

        initialDelayComplete = true;
    }

    private void Interval(float delay)
    {
        // Elapsed fixed time is measured from the last broadcast or from Start: with
        // intervalLength 2 and the last broadcast at 10, the next one comes on the first frame
        // after 12.
        if(Time.fixedTime - startTime > intervalLength)
        {
            IntervalTrigger.Broadcast();
            startTime = Time.fixedTime;
        }
    }

    protected override void OnActiveChanged(bool previousActiveState) { }
}
