/// <summary>
/// Fallback idle emotion whose IsActive always returns true, so it applies whenever nothing ahead
/// of it is active.
/// </summary>
public class BaseIdleEmotion : IdleEmotion 
{
    public override bool IsActive(PlayerState state)
    {
        return true;
    }
}
