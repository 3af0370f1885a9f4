/*
 * Pushes both merged players along the swing arc. The tangent is taken at whichever player's merge
 * controller reports swinging, and the same force, scaled by this player's horizontal stick value,
 * goes to both players.
 */
using UnityEngine;

/// <summary>
/// Encapsulates swinging back and forth on a target or arm, the former of which should happen first.
/// </summary>
public class DuelSwingCommand : SwingCommand
{
    public override bool CanExecute(PlayerData player)
    {
        return player.State.DuelSwinging;
    }

    public override void Execute(PlayerData playerData)
    {
        var otherPlayer = PlayerInfo.Instance.GetOtherPlayerData(playerData);
        var swingingPlayer = playerData.MovementData.MergeController.Swinging ? playerData : otherPlayer;

        var direction =
            (Vector2)swingingPlayer.MovementData.MergeController.CurrentSwingingAnchor.transform.position - (Vector2)swingingPlayer.Transform.position;

        Vector2 tanVector;

        // (-y, x) rotates the direction 90° counter-clockwise; with the anchor straight above,
        // direction (0, d) gives tangent (-1, 0), and with thumb x 1 the force -tan points right.
        var perpVector = new Vector2(-direction.y, direction.x);
        tanVector = perpVector.normalized;

        float sign = playerData.MovementData.ThumbDirection.x;

        var force =
            -tanVector *
            playerData.MovementData.MovementParameters.swing.SwingSpeed *
            sign;

        playerData.PhysicsData.AddForce(force);
        otherPlayer.PhysicsData.AddForce(force);
    }
}
