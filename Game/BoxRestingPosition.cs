/*
 * Snaps a physics box into a fixed resting spot once it comes close, and kills any player standing
 * in that spot at that moment. Start caches the rigid body and a copy of the collider's bounds
 * moved to the resting position. FixedUpdate does a one-time lock: it freezes the body and eases
 * position and rotation over a quarter second. Reset clears the lock flag, so the next FixedUpdate
 * within range locks again.
 */
using System.Collections.Generic;
using DaltaFen.Helper;
using DaltaFen.Extensions;
using UnityEngine;

public class BoxRestingPosition : MonoBehaviour {

    /// <summary>
    /// Only this distance triggers the lock; restingRange is drawn as a gizmo and is not used for
    /// locking.
    /// </summary>
    private const float RestPositionLockDistance = 3;
    private const float TransitionTime = 0.25f;

    [SerializeField]
    [Tooltip("The resting position of this box")]
    private Vector2 restingPosition;
    public Vector2 RestingPosition {
        get {
            return restingPosition;
        }
        set {
            restingPosition = value;
        }
    }
    [SerializeField]
    [Tooltip("The range at which the resting position will be activated")]
    private float restingRange = 2;
    private Rigidbody2D body;
    private bool restingInitialised;
    private Bounds restingBounds;

    public void Reset() {
        restingInitialised = false;
    }

    private void Start() {
        body = GetComponent<Rigidbody2D>();
        if (body == null) {
            Debug.LogError("Box resting position requires a rigid body");
        }
        // The bounds are captured once with the collider's size at start, so the kill area keeps
        // that size afterwards.
        restingBounds = GetComponent<Collider2D>().bounds;
        restingBounds.center = restingPosition;
    }

    private void FixedUpdate() {
        //Checks if it's dead locked to the resting position
        if (body != null && !restingInitialised && Vector2.Distance(transform.position, restingPosition) < RestPositionLockDistance) {
            restingInitialised = true;
            // Making the body kinematic stops forces from moving it while the scripted transition
            // runs.
            body.isKinematic = true;
            body.velocity = Vector2.zero;
            body.angularVelocity = 0;

            // Rounds to the nearest multiple of 180 degrees, e.g. 100 becomes 180 and 80 becomes
            // 0, so the box settles flat either way up.
            float targetRotation = Mathf.Round(transform.eulerAngles.z / 180) * 180;
            Vector2 startPos = transform.position;
            float startRotation = transform.eulerAngles.z;

            CoroutineUtilities.TransitionCallback(
                TransitionTime,
                a => {
                    //Smoothly transition to dead locked resting position
                    transform.position = Vector2.Lerp(startPos, restingPosition, a);
                    transform.SetRotation(Mathf.Lerp(startRotation, targetRotation, a));
                });

            // Players are checked at once against the final resting area, not against where the
            // box currently is.
            KillPlayersInRestingBounds();
        }
    }

    private void KillPlayersInRestingBounds() {
        IList<PlayerData> players = PlayerInfo.Instance.Players;
        for (int i = 0; i < players.Count; i++) {
            if (restingBounds.Contains(players[i].Transform.position)) {
                players[i].GameplayData.KillPlayer();
            }
        }
    }

    private void OnDrawGizmos() {
        Gizmos.color = Color.green;
        Bounds bounds = GetComponent<Collider2D>().bounds;
        Gizmos.DrawWireCube(restingPosition, new Vector3(bounds.size.x, bounds.size.y));
        Gizmos.DrawLine(transform.position, restingPosition);
        Gizmos.color = new Color(0.4f, 1f, 0.4f);
        Gizmos.DrawWireSphere(restingPosition, restingRange);
    }

}
