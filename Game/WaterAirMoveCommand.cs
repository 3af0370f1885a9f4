/*
 * Air movement at the water air acceleration rate; everything else comes from AirMoveCommand.
 */
using UnityEngine;

public class WaterAirMoveCommand : AirMoveCommand {
    protected override float AccelerationSpeed
    {
        get {
            return player.MovementData.MovementParameters.water.WaterAirAccelerationRate;
        }
    }
}
