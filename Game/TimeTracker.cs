using UnityEngine;

/// <summary>
/// Tracks the time elapsed in the current level
/// </summary>
public class TimeTracker
{
    /// <summary>
    /// Last frozen time on second instance
    /// </summary>
    private float frozenTime = -1;

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
    public static TimeTracker Instance
    {
        get
        {
            // The tracker is fetched from the LifetimeManager at scene scope rather than held in a
            // static field.
            var service = LifetimeManager.Instance.GetService<TimeTracker>(LifetimeManager.Scope.Scene);
            return service;
        }
    }

    /// <summary>
    /// Gets the time elapsed.
    /// </summary>
    /// <returns>The time elapsed.</returns>
    public float TimeElapsed
    {

        get
        {
            // frozenTime starts at -1, so any value that is not positive means the clock is
            // running. A stop recorded at exactly 0 therefore does not freeze it.
            if (frozenTime > 0)
            {
                return frozenTime;
            }

            return Time.timeSinceLevelLoad;
        }
    }

    /// <summary>
    /// Stops the timer from increasing.
    /// </summary>
    public void StopTimer()
    {
        frozenTime = Time.timeSinceLevelLoad;
    }
}
