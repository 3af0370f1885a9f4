// Stand-in for the GameAnalytics Unity SDK: no service here, each event is printed to the console.
using System;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete,
        Fail
    }

    public static class GameAnalytics
    {
        public static void Initialize()
        {
            Console.WriteLine("GameAnalytics: initialized");
        }

        public static void NewDesignEvent(string eventName)
        {
            Console.WriteLine("GameAnalytics: design " + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Console.WriteLine("GameAnalytics: design " + eventName + " = " + eventValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Progression(progressionStatus, progression01, null, null, null);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
        {
            Progression(progressionStatus, progression01, progression02, null, null);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03)
        {
            Progression(progressionStatus, progression01, progression02, progression03, null);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
        {
            Progression(progressionStatus, progression01, null, null, score);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, int score)
        {
            Progression(progressionStatus, progression01, progression02, null, score);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
        {
            Progression(progressionStatus, progression01, progression02, progression03, score);
        }

        /// <summary>
        /// Prints, for example, "GameAnalytics: progression Complete:World1:Level2 score 300": the
        /// parts that are not null are joined by colons, and the score is added only when one was
        /// given.
        /// </summary>
        private static void Progression(GAProgressionStatus status, string progression01, string progression02, string progression03, int? score)
        {
            string text = "GameAnalytics: progression " + status + ":" + progression01;
            if (progression02 != null)
            {
                text += ":" + progression02;
            }
            if (progression03 != null)
            {
                text += ":" + progression03;
            }
            if (score.HasValue)
            {
                text += " score " + score.Value;
            }
            Console.WriteLine(text);
        }
    }
}
