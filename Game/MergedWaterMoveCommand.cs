/*
 * Spins the merged water snake. Forces tangent to the line between the players, scaled by this
 * player's horizontal stick and a fixed strength of 60, push the two players in opposite
 * directions.
 */
using UnityEngine;

/// <summary>
/// Encapsulates a common movement command
/// </summary>
public class MergedWaterMoveCommand : MovementCommand
{
    private const float MoveStrength = 60;

    public override bool CanExecute(PlayerData player)
    {
        return PlayerInfo.Instance.MergedWaterController.WaterSnakeActive;
    }

    public override void Execute(PlayerData player)
    {
        var otherPlayerData = PlayerInfo.Instance.GetOtherPlayerData(player);
        var direction = otherPlayerData.Transform.position - player.Transform.position; 

        Vector2 tanVector;
        // With the partner directly to the right, direction (d, 0) gives tangent (0, 1); thumb x 1
        // pushes this player up by 60 and the partner down by 60, turning the pair
        // counter-clockwise.
        var perpVector = new Vector2(-direction.y, direction.x);
        tanVector = perpVector.normalized;

        player.PhysicsData.AddForce((player.MovementData.ThumbDirection.x * tanVector * MoveStrength));
        otherPlayerData.PhysicsData.AddForce((player.MovementData.ThumbDirection.x * tanVector * -MoveStrength));
    }

    private void MovePlayerToPos(float strength, PlayerData player, Vector2 posA, Vector2 posB)
    {
        var targetPos = Vector2.Distance(player.Transform.position, posA) < 
                        Vector2.Distance(player.Transform.position, posB) ? posA : posB;

        strength *= player.MovementData.MovementParameters.water.MergeRotationStrength;

        player.PhysicsData.AddForce((targetPos - (Vector2)player.Transform.position).normalized * strength);
    }
}
