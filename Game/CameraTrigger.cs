using System;
using UnityEngine;

/// <summary>
/// Class holds script object that can be attached to eg. clouds
/// in order to trigger camera events
/// </summary>
[Obsolete("Will be using new cinmatic system", true)]
public partial class CameraTrigger : MonoBehaviour
{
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
    /// Triggers the animation when the blob enters a collider trigger.
    /// </summary>
    [SerializeField]
    [Tooltip("Triggers the animation when the blob enters a collider trigger")]
    private bool TriggerOnTrigger;

    /// <summary>
    /// Triggers the animation when both blobs enter the collider trigger.
    /// </summary>
    [SerializeField]
    [Tooltip("Triggers the animation when both blobs enter the collider trigger")]
    private bool TriggerOnBothPlayersTrigger;

    /// <summary>
    /// Triggers the animation when the blob exists a collider trigger.
    /// </summary>
    [SerializeField]
    [Tooltip("Triggers the animation when the blob exists a collider trigger")]
    private bool TiggerOnTriggerExit;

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
    /// Whether the boom has fired.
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
        // Only a BoxCollider2D is looked up, and the both-players check needs one on this object.
        collider = GetComponent<BoxCollider2D>();

        if (TriggerOnObjectToggled)
        {
            // TriggerOnObjectToggled requires a ToggledObject on this object.
            GetComponent<ToggledObject>().Activated.AddListener(PlayCinematic);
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
            PlayCinematic();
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

            PlayCinematic();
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
            PlayCinematic();
        }
        else if (TriggerOnBothPlayersTrigger)
        {
            // PlayCinematic is called when the entering player arrives while the other player's
            // transform position is already inside the box. Either player can arrive second.
            PlayerData otherPlayer = PlayerInfo.Instance.GetOtherPlayerData(collision.PlayerData);

            if (collider.OverlapPoint(otherPlayer.Transform.position))
            {
                PlayCinematic();
            }
        }
    }

    /// <summary>
    /// Raises the blob trigger exit event.
    /// </summary>
    /// <param name="collision">Collision.</param>
    private void OnBlobTriggerExit(BlobTriggerCollision collision)
    {
        // This flag alone controls the exit case. FireOnce and fired are not checked in these
        // handlers.
        if (TiggerOnTriggerExit)
        {
            PlayCinematic();
        }
    }
}
