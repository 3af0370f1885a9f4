using UnityEngine;

/// <summary>
/// Class holds script object that can be attached to eg. clouds
/// in order to trigger events on mecanim
/// </summary>
[LinkedDocumentation("https://docs.example/document/animation-trigger")]
public class AnimationTrigger : MonoBehaviour
{
    /// <summary>
    /// The animator to trigger once the specified event occures.
    /// </summary>
    [SerializeField]
    [Tooltip("The animator to trigger once the specified event occures")]
    private Animator Animator;

    /// <summary>
    /// The name of the animator for the triggerd animation specified, optional.
    /// </summary>
    [SerializeField]
    [Tooltip("This name of the clip to trigger for the animation (Optional)")]
    private string clip;

    /// <summary>
    /// Triggers the animation when the blob collides with the object.
    /// </summary>
    [SerializeField]
    [Tooltip("Triggers the animation when the blob collides with the object")]
    private bool TriggerOnCollision;

    /// <summary>
    /// Whether to trigger the animation when blob exits the object
    /// </summary>
    [SerializeField]
    [Tooltip("Triggers the animation when the blob exits the object")]
    private bool TriggerOnCollisionExit;

    /// <summary>
    /// Triggers the animation when the blob enters a collision trigger.
    /// </summary>
    [SerializeField]
    [Tooltip("Triggers the animtion when the blob enters a collision trigger")]
    private bool TriggerOnTrigger;

    /// <summary>
    /// Triggers the animation when both players enter the collision trigger.
    /// </summary>
    [SerializeField]
    [Tooltip("Triggers when both players enter the collision trigger")]
    private bool TriggerOnBothPlayersTrigger;

    /// <summary>
    /// Triggers the animation when the blob exists a collision trigger.
    /// </summary>
    [SerializeField]
    [Tooltip("Triggers the animation when the blob exists a collision trigger")]
    private bool TriggerOnTriggerExit;

    /// <summary>
    /// Triggers the animation when the object is toggled (ie. gate opened).
    /// </summary>
    [SerializeField]
    [Tooltip("Triggers the animation when the object is toggled (ie. gate opened)")]
    private bool TriggerOnObjectToggled;

    /// <summary>
    /// Whether this trigger should only be fired once
    /// </summary>
    [SerializeField]
    [Tooltip("Whether this trigger should only be fired once")]
    private bool FireOnce;

    /// <summary>
    /// Whether animation should be disabled on start
    /// </summary>
    [SerializeField]
    [Tooltip("Whether the animation should be disabled on start")]
    private bool DisableOnStart = true;

    /// <summary>
    /// Whether the boom has fired
    /// </summary>
    private bool fired;

    /// <summary>
    /// The box collider.
    /// </summary>
    private Collider2D collider;

    /// <summary>
    /// Run when component is created
    /// </summary>
    private void Start()
    {
        // With DisableOnStart, the Animator stays off until PlayAnimation enables it, so nothing
        // plays before the event.
        if (DisableOnStart)
        {
            Animator.enabled = false;
        }

        // The collider is used only by the both-players check, and it must be a Collider2D on this
        // same object.
        collider = GetComponent<Collider2D>();

        if (TriggerOnObjectToggled)
        {
            // TriggerOnObjectToggled requires a ToggledObject on this object.
            GetComponent<ToggledObject>().Activated.AddListener(PlayAnimation);
        }
    }

    /// <summary>
    /// Raises the blob collision enter event.
    /// </summary>
    /// <param name="collision">Collision.</param>
    private void OnBlobCollisionEnter(BlobCollision collision)
    {
        if (TriggerOnCollision)
        {
            PlayAnimation();
        }
    }

    /// <summary>
    /// Raises the blob collision exit event.
    /// </summary>
    /// <param name="collision">Collision.</param>
    private void OnBlobCollisionExit(BlobCollision collision)
    {
        if (TriggerOnCollisionExit)
        {

            PlayAnimation();
        }
    }

    /// <summary>
    /// Raises the blob trigger enter event.
    /// </summary>
    /// <param name="collision">Collision.</param>
    private void OnBlobTriggerEnter(BlobTriggerCollision collision)
    {
        // TriggerOnTrigger takes precedence. The both-players check runs only when it is off.
        if (TriggerOnTrigger)
        {
            PlayAnimation();
        }
        else if (TriggerOnBothPlayersTrigger)
        {
            // This fires when the entering player arrives while the other player's transform
            // position is already inside the collider. Either player can arrive second.
            PlayerData otherPlayer = PlayerInfo.Instance.GetOtherPlayerData(collision.PlayerData);

            // Only the other player's transform origin is tested, not its full shape.
            if (collider.OverlapPoint(otherPlayer.Transform.position))
            {
                PlayAnimation();
            }
        }
    }

    /// <summary>
    /// Raises the blob trigger exit event.
    /// </summary>
    /// <param name="collision">Collision.</param>
    private void OnBlobTriggerExit(BlobTriggerCollision collision)
    {
        if (TriggerOnTriggerExit)
        {
            PlayAnimation();
        }
    }

    /// <summary>
    /// Plays the animation.
    /// </summary>
    private void PlayAnimation()
    {
        // With FireOnce, only the first event plays. Without it, every event plays the animation
        // again.
        if (FireOnce)
        {
            if (fired)
            {
                return;
            }

            fired = true;
        }

        // The Animator is re-enabled here because Start may have disabled it.
        Animator.enabled = true;

        if (string.IsNullOrEmpty(clip))
        {
            Animator.Play(0);
        }
        else
        {
            Animator.Play(clip);
        }
    }
}
