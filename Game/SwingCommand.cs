/*
 * Pushes a swinging player around the current swing anchor. The force is perpendicular to the line
 * to the anchor and is scaled by swing speed and stick x, with the same constricted-direction
 * zeroing that BaseMoveCommand uses.
 */
using UnityEngine;

public class SwingCommand : MovementCommand {
    public override bool CanExecute(PlayerData player)
    {
        return player.State.Swinging && player.MovementData.MergeController.CurrentSwingingAnchor != null;
    }

    public override void Execute(PlayerData playerData)
    {
        var targetPosition = (Vector2)playerData.MovementData.MergeController.CurrentSwingingAnchor.transform.position;
        var directionVector = targetPosition - (Vector2)playerData.Transform.position;
        var normalVector = new Vector2(-directionVector.y, directionVector.x).normalized;
        float thumbX = playerData.MovementData.ThumbDirection.x;
        if (playerData.MovementData.ConstrictedMovement != null)
        {
            if (playerData.MovementData.ConstrictedMovement == PlayerMovementData.MovementDirection.Left && thumbX < 0)
            {
                thumbX = 0f;
            }

            else if (playerData.MovementData.ConstrictedMovement == PlayerMovementData.MovementDirection.Right && thumbX > 0)
            {
                thumbX = 0f;
            }
        }
        // The perpendicular is negated: e.g. with the anchor straight above, the direction is (0,
        // 1) and the perpendicular (-1, 0), so a stick x of 1 pushes toward +x.
        Vector2 force = -normalVector * playerData.MovementData.MovementParameters.swing.SwingSpeed * thumbX;
        playerData.PhysicsData.AddForce(force);
    }
}
