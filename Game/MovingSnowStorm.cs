/*
 * Moves a storm to the right at a steady speed while the game is unpaused. It never lets the storm
 * get more than a fixed buffer ahead of the rearmost player. On a respawn reset it is placed a set
 * distance left of the current checkpoint.
 */
using UnityEngine;
using DaltaFen.Extensions;
using System;

public class MovingSnowStorm : RespawnResettable
{
    private const float PLAYER_BUFFER = 10f;
	
    [SerializeField]
	[Tooltip("The speed at which the storm moves to the right")]
	private float moveSpeed = 1f;
	
	[SerializeField]
	[Tooltip("The amount the storm is pushed back from the last checkpoint when the players die and it is reset")]
	private float resetDistance = 5f;

	public override void ResetObject()
	{
		var currentCheckpointPos = RespawnSystem.Instance.CurrentRespawnPoint.transform.position;

		// With resetDistance 5 and a checkpoint at x 40, the storm restarts at x 35.
		transform.SetX(currentCheckpointPos.x - resetDistance);
	}

	void Update ()
	{
        if (!PauseControl.Instance.IsPaused)
        {
            transform.Translate(Vector2.right * moveSpeed * Time.deltaTime);

            // Takes the leftmost of the two players, so the clamp follows whoever is further
            // behind.
            var minX = Math.Min(PlayerInfo.Instance.PlayerOneData.Transform.position.x, PlayerInfo.Instance.PlayerTwoData.Transform.position.x);

            // Stay on screen without closing with one player if the other is too far back
            if (transform.position.x > minX + PLAYER_BUFFER)
            {
                transform.SetX(minX + PLAYER_BUFFER);
            }
        }
	}
}
