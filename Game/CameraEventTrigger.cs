/*
 * Starts DelayedAction as a coroutine on the LifetimeManager instance each time the event fires,
 * or only on the first firing while fireOnce is true.
 */
using UnityEngine;

[System.Obsolete("A new camera is now being used, it will use a new cinmatic system")]
public partial class CameraEventTrigger : EventTrigger
{
    private bool fired;

    [SerializeField()]
    private float delay;

    [SerializeField()]
    private bool fireOnce = true;

    public override void Action()
    {
        if (fireOnce && fired)
            return;

        fired = true;

        LifetimeManager.Instance.StartCoroutine(DelayedAction());
    }
}
