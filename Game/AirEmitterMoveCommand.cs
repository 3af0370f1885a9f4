using UnityEngine;

/// <summary>
/// This move command is for moving in mid air while in the range of an air emitter.
/// </summary>
public class AirEmitterMoveCommand : AirMoveCommand
{
    /// <summary>
    /// Only the acceleration changes; the speed cap is still the air walk maximum from
    /// AirMoveCommand.
    /// </summary>
    protected override float AccelerationSpeed
    {
        get { return player.MovementData.MovementParameters.floatControl.FloatAccelerationRate; }
    }
}
