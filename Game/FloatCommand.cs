/*
 * Steers a floating player inside an air emitter. Each axis gets force only while inside an
 * emitter and only while that axis's velocity is below MaxFloatSpeed in the pushed direction, and
 * the stick value is shaped by a power curve.
 */
using UnityEngine;

/// <summary>
/// Encapsulates a common movement command
/// </summary>
public class FloatCommand : MovementCommand
{
    public override bool CanExecute(PlayerData player)
    {
        return player.State.InAir || player.State.Trampoline;
    }

    public override void Execute(PlayerData playerData)
    {
        float xFactor = 0;
        float yFactor = 0;
        float maxFloatSpeed = playerData.MovementData.MovementParameters.floatControl.MaxFloatSpeed;
        float dampening = playerData.MovementData.MovementParameters.standardMovement.ThumbstickDampending;

        // Per-axis cap: with MaxFloatSpeed 5, pushing right at velocity x 5.2 leaves xFactor at 0,
        // so an axis at the cap or outside an emitter adds no force.
        if (playerData.MovementData.ThumbDirection.x < 0 && playerData.PhysicsData.Velocity.x > -maxFloatSpeed
            || playerData.MovementData.ThumbDirection.x > 0 && playerData.PhysicsData.Velocity.x < maxFloatSpeed)
        {
            if (playerData.State.InAirEmitter)
            {
                xFactor = playerData.MovementData.MovementParameters.floatControl.FloatAccelerationRate;
            }
        }

        if (playerData.MovementData.ThumbDirection.y < 0 && playerData.PhysicsData.Velocity.y > -maxFloatSpeed
            || playerData.MovementData.ThumbDirection.y > 0 && playerData.PhysicsData.Velocity.y < maxFloatSpeed)
        {
            if (playerData.State.InAirEmitter)
            {
                yFactor = playerData.MovementData.MovementParameters.floatControl.FloatAccelerationRate;
            }
        }

        float xForce, yForce;

        // Raising to the dampening power can lose the sign, so it is restored; with dampening 2,
        // thumb x -0.5 gives 0.25, which is flipped to -0.25.
        xForce = Mathf.Pow(playerData.MovementData.ThumbDirection.x, dampening);
        if (playerData.MovementData.ThumbDirection.x < 0 && xForce > 0)
            xForce *= -1;

        yForce = Mathf.Pow(playerData.MovementData.ThumbDirection.y, dampening);
        if (playerData.MovementData.ThumbDirection.y < 0 && yForce > 0)
            yForce *= -1;

        var newForce = new Vector2(xForce * xFactor, yForce * yFactor);
        playerData.PhysicsData.AddForce(newForce);
    }
}
