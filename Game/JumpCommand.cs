using UnityEngine;

/// <summary>
/// Encapsulates any jump away from a ledge or other object that does not push the object the player is jumping from
/// </summary>
public abstract class JumpCommand : MovementCommand
{
    public override bool CanExecute(PlayerData player)
    {
        // A jump needs the ground, a fall-jump window or a locked position, and is never allowed
        // on a trampoline or while stuck.
        return (player.State.OnGround || player.MovementData.JumpController.FallJumpAllowed
            || player.PhysicsData.PositionLocked) 
                && !player.State.Trampoline && !player.State.Stuck;
    }

    protected void ApplyJumpForce(PlayerData playerData, float powerModifier = 1f)
    {
        playerData.MovementData.JumpController.Jump(powerModifier);
        var otherPlayerData = PlayerInfo.Instance.GetOtherPlayerData(playerData);

        // When standing on a partner who is in the air and not stuck, the partner's jump is called
        // with the negated power modifier.
        if (playerData.MovementData.GroundDetector.OnOtherPlayer && otherPlayerData.State.InAir && !otherPlayerData.State.Stuck)
        {
            otherPlayerData.MovementData.JumpController.Jump(-powerModifier);
        }

        SwitchVibrationController.Instance.AddEvent(playerData, SwitchVibrationEvent.Create(
            000.00f, 0.30f,
            000.10f,
            SwitchVibrationEvent.DropoffType.None, false));
    }
}
