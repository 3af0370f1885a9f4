/*
 * Ground walking in water at the water ground acceleration rate, allowed only inside a water zone
 * on top of GroundMoveCommand's rules.
 */
using UnityEngine;

public class WaterGroundMoveCommand : GroundMoveCommand {
    protected override float AccelerationSpeed
    {
        get
        {
            return player.MovementData.MovementParameters.water.WaterGroundAccelerationRate;
        }
    }

    protected override bool MovementAllowed(PlayerData player) {
        return player.State.InWater && base.MovementAllowed(player);
    }
}
