/// <summary>
/// Jumps both merged players. It needs the base jump conditions plus being merged, applies this
/// player's jump, then the partner's jump unless the partner just jumped or is in a slingshot cup,
/// at half power when the partner is off the ground.
/// </summary>
public class MergedJumpCommand : JumpCommand
{
    public override bool CanExecute(PlayerData player)
    {
        return base.CanExecute(player) && player.State.MergedToOtherPlayer;
    }

    public override void Execute(PlayerData playerData)
    {
        ApplyJumpForce(playerData);

        var otherPlayerData = PlayerInfo.Instance.GetOtherPlayerData(playerData);

        if (!otherPlayerData.MovementData.JumpController.JustJumped && !otherPlayerData.State.InSlingshotCup)
        {
            ApplyJumpForce(PlayerInfo.Instance.GetOtherPlayerData(playerData), !otherPlayerData.State.OnGround ? 0.5f : 1f);
        }
    }
}
