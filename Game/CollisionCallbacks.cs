using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class relays any Unity 2D collision callbacks into event broadcasts which can be listened to
/// </summary>
[LinkedDocumentation("https://docs.example/collision-callbacks")]
public class CollisionCallbacks : MonoBehaviour
{
    /// <summary>
    /// Provides details of any collision broadcast
    /// </summary>
    public class CollisionEventArguments : GenericEventArguments
    {
        // The only static event argument parameters
        public const string ColliderName = "Collider";

        /// <summary>
        /// The argument holds the other object's GameObject, not this one.
        /// </summary>
        public CollisionEventArguments(GameObject collider)
        {
            // The only key, which must match the one declared in GetValidArguments.
            SetArgument(ColliderName, collider);
        }

        public GameObject Collider
        {
            get { return this.GetArgument<GameObject>(ColliderName); }
        }

        /// <summary>
        /// This lists the single Collider argument with its type. It must match what the
        /// constructor sets.
        /// </summary>
        public override Dictionary<string, System.Type> GetValidArguments()
        {
            var returnDict = new Dictionary<string, System.Type>();
            returnDict.Add(ColliderName, typeof(GameObject));

            return returnDict;
        }
    }

    /// <summary>
    /// Callback which triggers on collision entering this component
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Pass to our broadcast system
        OnCollisionEnter.Broadcast(new CollisionEventArguments(collision.collider.gameObject));
    }

    /// <summary>
    /// Callback which triggers on collision exiting this component
    /// </summary>
    private void OnCollisionExit2D(Collision2D collision)
    {
        // Pass to our broadcast system
        OnCollisionExit.Broadcast(new CollisionEventArguments(collision.collider.gameObject));
    }

    /// <summary>
    /// Callback which triggers on collision staying on this component
    /// </summary>
    private void OnCollisionStay2D(Collision2D collision)
    {
        // Pass to our broadcast system
        OnCollisionStay.Broadcast(new CollisionEventArguments(collision.collider.gameObject));
    }

    /// <summary>
    /// Callback which triggers on a trigger being entered on this component
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collider)
    {
        // Pass to our broadcast system
        OnTriggerEnter.Broadcast(new CollisionEventArguments(collider.gameObject));
    }

    /// <summary>
    /// Callback which triggers on a trigger being exited on this component
    /// </summary>
    private void OnTriggerExit2D(Collider2D collider)
    {
        // Pass to our broadcast system
        OnTriggerExit.Broadcast(new CollisionEventArguments(collider.gameObject));
    }

    /// <summary>
    /// Callback which triggers on a trigger being stayed in on this component
    /// </summary>
    private void OnTriggerStay2D(Collider2D collider)
    {
        // Pass to our broadcast system
        OnTriggerStay.Broadcast(new CollisionEventArguments(collider.gameObject));
    }

    /// <summary>
    /// Collision events need two non-trigger colliders, with a Rigidbody2D on at least one side, as
    /// Unity requires for its 2D callbacks.
    /// </summary>
    public readonly EventBroadcaster OnCollisionEnter = new EventBroadcaster();
    public readonly EventBroadcaster OnCollisionExit = new EventBroadcaster();
    /// <summary>
    /// Stay events broadcast every physics step while the contact lasts, and each one allocates a
    /// new arguments object.
    /// </summary>
    public readonly EventBroadcaster OnCollisionStay = new EventBroadcaster();

    /// <summary>
    /// Trigger events fire instead of collision events when either collider involved is a trigger.
    /// </summary>
    public readonly EventBroadcaster OnTriggerEnter = new EventBroadcaster();
    public readonly EventBroadcaster OnTriggerExit = new EventBroadcaster();
    public readonly EventBroadcaster OnTriggerStay = new EventBroadcaster();
}
