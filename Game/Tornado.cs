/*
 * Moves a storm hazard along its x axis on every unpaused frame and speeds it up when it is far
 * from the rearmost player. On each physics step, it pushes the players inside its Zone upward. On
 * reset, it is placed a fixed distance left of the current respawn point. Zone and PlayerInfo are
 * cached in Start, and both updates rely on them.
 */
using DaltaFen.Extensions;
using UnityEngine;

public class Tornado : RespawnResettable
{
    private const float PLAYER_BUFFER = 5f;

    [SerializeField, Tooltip("The strength of the tornado force that pushes the players off screen")]
    private float forceStrength;

    [SerializeField, Tooltip("The speed at which the storm moves to the right")]
    private float moveSpeed = 1;

    [SerializeField, Tooltip("The amount the storm is pushed back from the last checkpoint when the players die and it is reset")]
    private float resetDistance = 5;

    [SerializeField, Tooltip("The distance at which the tornado will start speeding up if its too far behind the player")]
    private float speedUpDistance = 20;

    private Zone zone;
    private PlayerInfo playerInfo;

    private float DistToPlayer
    {
        get
        {
            var myPos = transform.position;
            // Measures to the player with the smaller x, so the rear player sets the distance.
            return Mathf.Abs(myPos.x - Mathf.Min(playerInfo.PlayerOneData.Transform.position.x, playerInfo.PlayerTwoData.Transform.position.x));
        }
    }

    public override void ResetObject()
    {
        var respawnPos = RespawnSystem.Instance.CurrentRespawnPoint.transform.position;
        // For example, a respawn point at x 40 with resetDistance 5 places the storm at x 35.
        transform.SetX(respawnPos.x - resetDistance);
    }

    private void Start()
    {
        zone = GetComponent<Zone>();
        playerInfo = PlayerInfo.Instance;
    }

    private void FixedUpdate()
    {
        foreach (var occupyingPlayer in zone.OccupyingPlayers)
        {
            // Each player in the zone receives an upward force of forceStrength on every physics
            // step.
            occupyingPlayer.PhysicsData.AddForce(Vector2.up * forceStrength);
        }
    }

    private void Update()
    {
        if (!PauseControl.Instance.IsPaused)
        {
            float finalSpeed = moveSpeed;
            // The extra speed equals the distance beyond speedUpDistance. For example, 30 units
            // away with speedUpDistance 20 and moveSpeed 1 gives 11 units per second.
            var dist = DistToPlayer - speedUpDistance;
            if (dist > 0)
            {
                finalSpeed += dist;
            }

            transform.Translate(Vector2.right * finalSpeed * Time.deltaTime);
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        var pos = transform.position;
        // A red vertical line marks the speed-up threshold, speedUpDistance to the right of the
        // storm.
        Gizmos.DrawLine(new Vector3(pos.x + speedUpDistance, -100), new Vector3(transform.position.x + speedUpDistance, 100));
    }
}
