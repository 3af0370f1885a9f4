using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Main container for level to time times
/// </summary>
public class TimeTrialTimes : ScriptableObject
{
    /// <summary>
    /// The instance.
    /// </summary>
    private static TimeTrialTimes _instance;

    /// <summary>
    /// Gets the times for the normal levels
    /// </summary>
    [SerializeField]
    private List<TimeTrialTime> LevelTimes = new List<TimeTrialTime>();

    /// <summary>
    /// Gets the level times for mini levels
    /// </summary>
    [SerializeField]
    private List<TimeTrialTime> MiniLevelTimes = new List<TimeTrialTime>();

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
    public static TimeTrialTimes Instance
    {
        get
        {
            // The asset is loaded from Resources on first access and cached in a static field.
            // While the asset is missing, this returns null and each access tries the load again.
            if (_instance == null)
            {
                _instance = Resources.Load<TimeTrialTimes>("timetrial");
            }

            return _instance;
        }
    }

    /// <summary>
    /// Gets the medal.
    /// </summary>
    /// <returns>The medal.</returns>
    /// <param name="levelindex">The level index</param>
    /// <param name="time">The time</param>
    public TimeTrialMedal GetMedal(int levelindex, float time)
    {
        return GetMedal(LevelTimes, levelindex, time);
    }

    /// <summary>
    /// Gets the mini level medal.
    /// </summary>
    /// <returns>The mini level medal.</returns>
    /// <param name="levelIndex">Level index.</param>
    /// <param name="time">Time.</param>
    public TimeTrialMedal GetMiniLevelMedal(int levelIndex, float time)
    {
        return GetMedal(MiniLevelTimes, levelIndex, time);
    }

    /// <summary>
    /// There is no bounds check, so an index outside the list throws ArgumentOutOfRangeException.
    /// </summary>
    public TimeTrialTime GetLevelTime(int levelIndex)
    {
        return LevelTimes[levelIndex];
    }

    public TimeTrialTime GetMiniLevelTime(int levelIndex)
    {
        return MiniLevelTimes[levelIndex];
    }

    /// <summary>
    /// Determines what medal the player has achieved for the time trial using the parameter list given
    /// </summary>
    /// <returns>The medal.</returns>
    /// <param name="timesList">times list to get medal from</param>
    /// <param name="index">Index.</param>
    /// <param name="time">Time.</param>
    private TimeTrialMedal GetMedal(List<TimeTrialTime> timesList, int index, float time)
    {
        TimeTrialTime ttt = timesList[index];

        // A medal needs a time strictly below its threshold, and the checks run gold first. The
        // thresholds are therefore expected to ascend as Gold < Silver < Bronze. With 30/45/60, a
        // time of 45 gives Bronze.
        if (time < ttt.Gold)
        {
            return TimeTrialMedal.Gold;
        }
        else if (time < ttt.Silver)
        {
            return TimeTrialMedal.Silver;
        }
        else if (time < ttt.Bronze)
        {
            return TimeTrialMedal.Bronze;
        }
        else
        {
            return TimeTrialMedal.None;
        }
    }

    /// <summary>
    /// Possible types of medal that can be achieved
    /// </summary>
    public enum TimeTrialMedal
    {
        /// <summary>
        /// The values rise with medal quality, so medals compare numerically. None is 0, which is
        /// also the enum's default value.
        /// </summary>
        Gold = 3,
        Silver = 2,
        Bronze = 1,
        None = 0
    }

    /// <summary>
    /// Structure that can hold initial times
    /// </summary>
    [System.Serializable]
    public struct TimeTrialTime
    {
        /// <summary>
        /// The gold time.
        /// </summary>
        public float Gold;

        /// <summary>
        /// The silver time.
        /// </summary>
        public float Silver;

        /// <summary>
        /// The bronze time.
        /// </summary>
        public float Bronze;
    }
}
