using UnityEngine;
using System.Collections;

public class ObjectDestoryEventTrigger : EventTrigger
{
    [SerializeField()]
    private float delay;

    /// <summary>
    /// Triggers when the object this event trigger is attached to is destroyed
    /// </summary>
    public readonly EventBroadcaster ObjectWasDestroyed = new EventBroadcaster();

    public override void Action()
    {
        // Unity's overloaded equality makes a destroyed trigger compare equal to null, so a late
        // call does nothing.
        if (this != null && this.gameObject != null)
        {
            //Delay the destruction of the object
            LifetimeManager.Instance.StartCoroutine(DelayAction(delay));
        }
    }

    private IEnumerator DelayAction(float delay)
    {
        //Wait for the delay to occure
        yield return new WaitForSeconds(delay);

        //If the object still exists
        if (this != null && this.gameObject != null)
        {
            // Listeners are notified before Destroy is called, while the object still exists.
            ObjectWasDestroyed.Broadcast();
            GameObject.Destroy(this.gameObject);
        }
    }
}
