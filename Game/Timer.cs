using DaltaFen.Helper;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main Timer class
/// </summary>
public class Timer : MonoBehaviour
{
    //prefab to display at start of timer
    [SerializeField]
    private GameObject countdownPrefab;

    /// <summary>
    /// The time text prefab
    /// </summary>
    [SerializeField]
    private Text timerText;

    /// <summary>
    /// The gold time.
    /// </summary>
    [SerializeField]
    private Text goldTime;

    /// <summary>
    /// The silver time.
    /// </summary>
    [SerializeField]
    private Text silverTime;

    /// <summary>
    /// The bronze time.
    /// </summary>
    [SerializeField]
    private Text bronzeTime;

    /// <summary>
    /// Whether the timer has finished counting
    /// </summary>
    private bool finished;

    /// <summary>
    /// The start time since level was loaded
    /// </summary>
    private float startTime;

    /// <summary>
    /// Animator component
    /// </summary>
    private Animator animator;

    /// <summary>
    /// Whether timer is started
    /// </summary>
    private bool started;

    /// <summary>
    /// Whether gold time has been exceeded or not
    /// </summary>
    private bool goldTriggered;

    /// <summary>
    /// Whether silver time has been exceeded or not
    /// </summary>
    private bool silverTriggered;

    /// <summary>
    /// Whether bronze time has been exceeded or not
    /// </summary>
    private bool bronzeTriggered;

    /// <summary>
    /// Holds info on what the times are
    /// </summary>
    private TimeTrialTimes.TimeTrialTime times;

    /// <summary>
    /// Gets the achieved medal.
    /// </summary>
    /// <value>The achieved medal.</value>
    public TimeTrialTimes.TimeTrialMedal AchievedMedal
    {
        get
        {
            // Each medal is lost once the clock has passed its threshold, so the result reflects
            // the clock as of the last Update. Gold is checked first, then silver, then bronze.
            if (!goldTriggered)
            {
                return TimeTrialTimes.TimeTrialMedal.Gold;
            }
            else if (!silverTriggered)
            {
                return TimeTrialTimes.TimeTrialMedal.Silver;
            }
            else if (!bronzeTriggered)
            {
                return TimeTrialTimes.TimeTrialMedal.Bronze;
            }

            return TimeTrialTimes.TimeTrialMedal.None;
        }
    }

    public float CurrentTime { get; private set; }

    /// <summary>
    /// Starts the timer
    /// </summary>
    public void StartTimer()
    {
        startTime = Time.time;
        started = true;
    }

    /// <summary>
    /// Ends the timer
    /// </summary>
    public float FinishTimer()
    {
        // Setting finished stops Update from advancing CurrentTime, so the returned value and
        // AchievedMedal stay fixed after this call.
        finished = true;
        timerText.color = Color.magenta;

        AnalyticsManager.SendGameAnalyticsDesignEvent("timetrial:finish:" + SceneUtilities.CurrentSceneName, CurrentTime);

        return CurrentTime;
    }

    /// <summary>
    /// Gets the time so far in a formatted string such as 4:30 or 23:03
    /// </summary>
    /// <returns>The current time formatted as a string</returns>
    public string GetCurrentTimeString()
    {
        // The cast applies to CurrentTime before the division, so this is whole minutes. For
        // example, 125.34 s gives min 2 and sec "5.3", padded to "05.3", so the result is
        // "2:05.3".
        int min = (int)CurrentTime / 60;

        string sec = (CurrentTime % 60f).ToString("f1");

        string currentTime = min + ":" + sec.PadLeft(4, '0');

        return currentTime;
    }

    /// <summary>
    /// Called to start process by main mono update
    /// </summary>
    private void Start()
    {
        // Outside a time trial the canvas is hidden and no countdown is spawned, so nothing calls
        // StartTimer and the clock never runs.
        if (!PersistantSceneData.Instance.IsTimeTrial)
        {
            GetComponentInParent<Canvas>().enabled = false;
            return;
        }

        AnalyticsManager.SendGameAnalyticsDesignEvent("timetrial:start:" + SceneUtilities.CurrentSceneName);

        animator = GetComponentInParent<Animator>();

        TimeTrialTimes timeTimes = TimeTrialTimes.Instance;

        // A scene registered as a mini level uses the mini-level times. Otherwise the normal level
        // index is used, and it must be within the times list.
        if (SaveSystem.Instance.ValidMiniLevelIndex(SceneUtilities.CurrentSceneName))
        {
            times = timeTimes.GetMiniLevelTime(SaveSystem.Instance.GetMiniLevelIndex(SceneUtilities.CurrentSceneName));
        }
        else
        {
            times = timeTimes.GetLevelTime(SaveSystem.Instance.GetLevelIndex(SceneUtilities.CurrentSceneName));
        }

        goldTime.text = GetFormattedTime(times.Gold);
        silverTime.text = GetFormattedTime(times.Silver);
        bronzeTime.text = GetFormattedTime(times.Bronze);


        // The countdown spawns at the camera centre on the z 0 plane. It locks the players and
        // calls StartTimer when its animation ends.
        Vector3 spawnPosition = Camera.main.transform.position;
        spawnPosition.z = 0;
        PrefabHelper.Instantiate(countdownPrefab, spawnPosition);
        timerText.text = "0:00"; //stops it from rendering the default text of time trial

        // Collectable seeds are removed from the scene for time-trial runs.
        foreach (var seed in FindObjectsOfType<CollectableSeed>())
        {
            Destroy(seed.gameObject);
        }
    }

    /// <summary>
    /// Main game loop, updates the timer
    /// </summary>
    private void Update()
    {
        if (started && !finished)
        {
            // Paused frames add no time, but the text is still refreshed and the thresholds are
            // still checked.
            if (!PauseControl.Instance.IsPaused)
            {
                CurrentTime += Time.deltaTime;
            }

            timerText.text = GetCurrentTimeString();

            // The comparison is strictly greater, so finishing exactly on a threshold keeps that
            // medal. Each branch returns, so at most one threshold trips per frame, and a second
            // one passed in the same frame trips on the next frame. The parent Animator must
            // define these trigger names.
            if (!goldTriggered && CurrentTime > times.Gold)
            {
                goldTriggered = true;
                animator.SetTrigger("GoldTimeUp");
                return;
            }
            else if (!silverTriggered && CurrentTime > times.Silver)
            {
                silverTriggered = true;
                animator.SetTrigger("SilverTimeUp");
                return;
            }
            else if (!bronzeTriggered && CurrentTime > times.Bronze)
            {
                bronzeTriggered = true;
                animator.SetTrigger("BronzeTimeUp");
                return;
            }
        }
    }

    /// <summary>
    /// Gets a formatted time given 
    /// </summary>
    /// <returns>The current time formatted as a string</returns>
    /// <param name="seconds">Seconds.</param>
    private string GetFormattedTime(float seconds)
    {
        // Whole seconds are rounded. For example, 95.6 s gives "1:36".
        return Mathf.FloorToInt(seconds / 60f) + ":" + Mathf.RoundToInt(seconds % 60f).ToString().PadLeft(2, '0');
    }
}
