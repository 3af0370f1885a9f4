/// <summary>
/// A scene-scoped service holding one flag, which is set when a seed is picked up and cleared when
/// it respawns after the carrier dies.
/// </summary>
public class CollectableTimeTrialSeedManager
{
    public static CollectableTimeTrialSeedManager Instance { get { return LifetimeManager.Instance.GetService<CollectableTimeTrialSeedManager>(LifetimeManager.Scope.Scene); } }

    public bool SeedCollected { get; private set; }

    public void SetSeedCollected(bool collected)
    {
        SeedCollected = collected;
    }
}
