/*
 * Performs a jump by calling the inherited ApplyJumpForce with a factor of 1.
 */
using UnityEngine;

public class SoloJumpCommand : JumpCommand {
    public override void Execute(PlayerData playerData) {
        ApplyJumpForce(playerData, 1f);
    }
}
