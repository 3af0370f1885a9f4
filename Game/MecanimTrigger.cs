using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class holds script object that can be attached to eg. clouds
/// in order to trigger events on mecanim
/// </summary>
[LinkedDocumentation("https://docs.example/document/mecanim-trigger")]
public class MecanimTrigger : MonoBehaviour
{
    /// <summary>
    /// To prevent duplicate collisions from being processed
    /// </summary>
    private const float COLLISION_TIME_THRESHOLD = 0.3f;

    /// <summary>
    /// The animator to trigger once the specified event occures
    /// </summary>
    [SerializeField]
    [Tooltip("The animator you want this trigger to control")]
    private Animator animator;

    /// <summary>
    /// Triggers the animation when the blob collides with the object
    /// </summary>
    [SerializeField]
    [Tooltip("Triggers the animation when the blob collides with the object")]
    private bool TriggerOnBlobCollision;

    /// <summary>
    /// Whether to trigger the animation when blob exits the object
    /// </summary>
    [SerializeField]
    [Tooltip("Triggers the animation when the blob exits the object")]
    private bool TriggerOnBlobCollisionExit;

    /// <summary>
    /// Triggers the animation when the object is toggled (ie. gate opened)
    /// </summary>
    [SerializeField]
    [Tooltip("Triggers the animation when the object is toggled (ie. gate opened)")]
    private bool TriggerOnObjectToggled;

    /// <summary>
    /// Triggers the animation when a switch is toggled
    /// </summary>
    [SerializeField]
    [Tooltip("Triggers the animation when a switch is toggled")]
    private bool TriggerOnSwitchToggled;

    /// <summary>
    /// Whether the trigger should only fire once
    /// </summary>
    [SerializeField]
    [Tooltip("Whether the trigger should only fire once")]
    private bool FireOnce;

    /// <summary>
    /// The trigger should fire when this object collides with another.
    /// </summary>
    [SerializeField]
    [Tooltip("Whether the trigger should fire when this object collides with another")]
    private bool TriggerOnCollision;

    /// <summary>
    /// The last time the collision was entered
    /// </summary>
    private float lastCollisionEnteredTime = 0f;


    /// <summary>
    /// The last time the collision was exited
    /// </summary>
    private float lastCollisionExitedTime = 0f;

    /// <summary>
    /// Whether this has fired
    /// </summary>
    private bool fired;

    /// <summary>
    /// List of properties and their attributes that will be changed when the event is
    /// triggered
    /// </summary>
    [SerializeField]
    [Tooltip("List of properties and their attributes that will be changed when the event is triggered")]
    private List<TriggerParameter> parameters = new List<TriggerParameter>();

    /// <summary>
    /// Dictionary for storing the mecanim params for 
    /// </summary>
    private Dictionary<string, AnimatorControllerParameterType> parameterTypes = new Dictionary<string, AnimatorControllerParameterType>();

    /// <summary>
    /// Gets the animator being controlled by this component.
    /// </summary>
    /// <value>The animator.</value>
    public Animator Animator
    {
        // This exposes the serialized animator field.
        get
        {
            return animator;
        }
    }

    /// <summary>
    /// Gets the Paramters that will be set when this component fires.
    /// </summary>
    /// <value>The paramters.</value>
    public IEnumerable<TriggerParameter> Paramters
    {
        // This returns the live list, not a copy.
        get
        {
            return parameters;
        }
    }

    /// <summary>
    /// Run when the object is created
    /// </summary>
    private void Start()
    {
        // Types are cached in Start. A call to TriggerParameters before Start finds no types, and
        // every name is then logged as unknown.
        foreach (var parameter in animator.parameters)
        {
            parameterTypes[parameter.name] = parameter.type;
        }

        if (TriggerOnObjectToggled)
        {
            // These flags require a ToggledObject or SwitchesComponent, respectively, on this
            // object.
            GetComponent<ToggledObject>().Activated.AddListener(TriggerParameters);
        }

        if (TriggerOnSwitchToggled)
        {
            GetComponent<SwitchesComponent>().switchActivated.AddListener(TriggerParameters);
        }
    }

    /// <summary>
    /// Called when object enters a collision.
    /// </summary>
    /// <param name="collision">Collision.</param>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Enters accepted within 0.3 s of the previous accepted enter are dropped. The timestamp
        // updates even when TriggerOnCollision is off. It is shared with blob enters, so a physics
        // enter also suppresses a blob enter within 0.3 s, and the reverse. Because it starts at
        // 0, enters in the first 0.3 s of play are dropped.
        if (Time.time - lastCollisionEnteredTime > COLLISION_TIME_THRESHOLD)
        {
            lastCollisionEnteredTime = Time.time;

            if (TriggerOnCollision)
            {
                TriggerParameters();
            }
        }
    }

    /// <summary>
    /// Called when a blob enters a collision
    /// </summary>
    /// <param name="collision">collision</param>
    private void OnBlobCollisionEnter(BlobCollision collision)
    {
        // This shares lastCollisionEnteredTime with OnCollisionEnter2D, so the 0.3 s window covers
        // both kinds of enter.
        if (Time.time - lastCollisionEnteredTime > COLLISION_TIME_THRESHOLD)
        {
            lastCollisionEnteredTime = Time.time;

            if (TriggerOnBlobCollision)
            {
                TriggerParameters();
            }
        }
    }

    /// <summary>
    /// Triggered when the blob collides with this object
    /// </summary>
    /// <param name="collision">collision</param>
    private void OnBlobCollisionExit(BlobCollision collision)
    {
        // Exits keep their own timestamp, so an enter never suppresses an exit.
        if (Time.time - lastCollisionExitedTime > COLLISION_TIME_THRESHOLD)
        {
            lastCollisionExitedTime = Time.time;

            if (TriggerOnBlobCollisionExit)
            {
                TriggerParameters();
            }
        }
    }

    /// <summary>
    /// Sets the animator to have its parameters triggered so triggered types exhibit
    /// the events in the animator
    /// </summary>
    private void TriggerParameters()
    {
        // fired is set before the parameters are applied, so with FireOnce a failure part-way
        // still counts as the single firing.
        if (FireOnce)
        {
            if (fired)
            {
                return;
            }

            fired = true;
        }

        foreach (TriggerParameter parameter in parameters)
        {
            AnimatorControllerParameterType targetParameterType;

            // Unknown names are logged and skipped, and later parameters still apply.
            if (parameterTypes.TryGetValue(parameter.Name, out targetParameterType))
            {
                switch (targetParameterType)
                {
                    case AnimatorControllerParameterType.Bool:
                        // Value is parsed on every firing. Bad text throws and stops the loop.
                        // float.Parse uses the current culture.
                        animator.SetBool(parameter.Name, bool.Parse(parameter.Value));
                        break;

                    case AnimatorControllerParameterType.Float:
                        animator.SetFloat(parameter.Name, float.Parse(parameter.Value));
                        break;

                    case AnimatorControllerParameterType.Int:
                        animator.SetInteger(parameter.Name, int.Parse(parameter.Value));
                        break;

                    case AnimatorControllerParameterType.Trigger:
                        // Trigger parameters ignore Value.
                        animator.SetTrigger(parameter.Name);
                        break;
                }
            }
            else
            {
                Debug.LogWarning("Attempt to trigger parameter with name '" + parameter.Name + "' that isn't a parameter in the animation");
            }
        }
    }

    /// <summary>
    /// Represents a property on the animation to change and the attributes to change it to.
    /// </summary>
    [System.Serializable]
    public struct TriggerParameter
    {
        /// <summary>
        /// The name of the parameter.
        /// </summary>
        public string Name;

        /// <summary>
        /// The value to set the parameter to.
        /// </summary>
        public string Value;
    }
}
