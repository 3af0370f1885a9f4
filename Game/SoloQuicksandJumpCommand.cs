/*
 * Runs the quicksand jump directly, under the base class's conditions.
 */
using UnityEngine;

public class SoloQuicksandJumpCommand : QuicksandJumpCommand {
    public override void Execute(PlayerData player) {
        ApplyJumpForce(player);
    }
}
