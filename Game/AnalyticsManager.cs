using GameAnalyticsSDK;

/// <summary>
/// Sends the game's analytics events to GameAnalytics, which is started on the first event.
/// Design event ids are colon separated, e.g. "levelcompletetime:1.1"; progression events carry
/// the world, the level and, where given, the section and the score.
/// </summary>
public static class AnalyticsManager
{
    private static bool initialised;

    public static void SendGameAnalyticsDesignEvent(string eventId)
    {
        Initialise();
        GameAnalytics.NewDesignEvent(eventId);
    }

    public static void SendGameAnalyticsDesignEvent(string eventId, float value)
    {
        Initialise();
        GameAnalytics.NewDesignEvent(eventId, value);
    }

    public static void SendGameAnalyticsProgressionEvent(GAProgressionStatus status, string world, string level)
    {
        Initialise();
        GameAnalytics.NewProgressionEvent(status, world, level);
    }

    public static void SendGameAnalyticsProgressionEvent(GAProgressionStatus status, string world, string level, int score)
    {
        Initialise();
        GameAnalytics.NewProgressionEvent(status, world, level, score);
    }

    public static void SendGameAnalyticsProgressionEvent(GAProgressionStatus status, string world, string level, string section, int score)
    {
        Initialise();
        GameAnalytics.NewProgressionEvent(status, world, level, section, score);
    }

    private static void Initialise()
    {
        if (!initialised)
        {
            GameAnalytics.Initialize();
            initialised = true;
        }
    }
}
