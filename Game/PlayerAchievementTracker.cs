/// <summary>
/// Counts the players' progress towards the achievements earned by repetition and unlocks each
/// one when its count is reached. Counts are kept in the save's achievement stats, and an
/// unlocked achievement is recorded there and marked on Steam once.
/// </summary>
public class PlayerAchievementTracker
{
    /// <summary>
    /// How many objects of one kind must be created for its achievement.
    /// </summary>
    private const int CreatedObjectsTarget = 10;

    public static PlayerAchievementTracker Instance
    {
        get
        {
            return LifetimeManager.Instance.GetService<PlayerAchievementTracker>(LifetimeManager.Scope.Persistent);
        }
    }

    /// <summary>
    /// Counts one more created object of the given kind; None counts nothing.
    /// </summary>
    public void TrackAddedObjectCount(CreatedObjectAchievementTrack track)
    {
        if (track == CreatedObjectAchievementTrack.None)
        {
            return;
        }

        SaveSystem saveSystem = SaveSystem.Instance;
        saveSystem.Load();
        SaveSystem.SaveAchievements stats = saveSystem.GetAchievementStats();

        int count;
        Achievement achievement;
        switch (track)
        {
            case CreatedObjectAchievementTrack.Bridge:
                count = ++stats.CreatedBridges;
                achievement = Achievement.DrawBridge;
                break;
            case CreatedObjectAchievementTrack.Platform:
                count = ++stats.CreatedPlatforms;
                achievement = Achievement.PaveTheWay;
                break;
            default:
                count = ++stats.CreatedBoxes;
                achievement = Achievement.BoxingMatch;
                break;
        }

        if (count >= CreatedObjectsTarget && !saveSystem.GetAchievementCompleted(achievement))
        {
            saveSystem.SetAchievementCompleted(achievement);
            SteamUtils.Instance.MarkAchievement(achievement);
        }
    }

    /// <summary>
    /// The kind of created object an object counts as, each with its own achievement.
    /// </summary>
    public enum CreatedObjectAchievementTrack
    {
        None,
        Bridge,
        Platform,
        Box
    }
}
