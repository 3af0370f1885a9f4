/*
 * Broadcasts DelayTrigger once, the set number of scaled-time seconds after Start, through a
 * coroutine that logs a message just before broadcasting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TriggerEventAfterDelay : MonoBehaviour
{
    [SerializeField]
    private float delay;

    public readonly EventBroadcaster DelayTrigger = new EventBroadcaster();

    private void Start()
    {
        StartCoroutine(DelayRoutine(delay));
    }

    private IEnumerator DelayRoutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        Debug.Log("Delay Finished");
        DelayTrigger.Broadcast();
    }
}
