/*
 * Sets up a game level and then watches its frame rate. Awake records the instance, initialises
 * level sections, HUD objects and shared scene data in that order, and spawns the pause menu. It
 * then applies the default audio snapshot and colour-blind profile, sends start analytics and sets
 * up file logging. Each frame it moves vsync between one and two blanks based on the measured
 * rate. Static properties report whether a level is loaded and which world the current scene name
 * belongs to, and OnDestroy closes the logging.
 */
using UnityEngine;
using DaltaFen.Helper;
using UnityEngine.Audio;
using GameAnalyticsSDK;

public class GameManager : MonoBehaviour
{
    private static bool instanceAssigned = false;
    private static GameManager instance;
    public static GameManager Instance
    {
        get
        {
            // The flag limits the scene search to one attempt; if it finds nothing, later reads
            // return null without searching again until Awake assigns the instance directly.
            if (!instanceAssigned && instance == null)
            {
                instanceAssigned = true;
                instance = GameObject.FindObjectOfType<GameManager>();
            }
            return instance;
        }
    }

    [SerializeField]
    private GameObject PauseMenu;

    [SerializeField]
    private GameObject SwitchDebugMenu;

    [SerializeField]
    private GameObject SwitchFPSMenu;

    [SerializeField]
    private GameObject SwitchVibrationDebugInfo;  

    [SerializeField]
    private GameObject SaveIconPopup;

    [SerializeField]
    private bool enableLogging;

    [SerializeField]
    [Tooltip("Whether logging should only be activated when build version of game is running")]
    private bool logOnlyOnBuild = true;

    [SerializeField]
    private bool playersCanMerge = true;

    [SerializeField]
    private AudioMixerSnapshot defaultMixer;

    private int raiseVBlankCount = 0;
    private int lowerVBlankCount = 0;

    public static bool IsGameLevel
    {
        get
        {
            // A scene counts as a game level only when a GameManager can be found, so other scenes
            // report false.
            return Instance != null;
        }
    }

	public static bool IsWorld1Level
	{
		get
		{
			// World membership is read from the first character of the scene name.
			return IsGameLevel && SceneUtilities.CurrentSceneName.StartsWith("1");
		}
	}

    public static bool IsWorld2Level
    {
        get
        {
            return IsGameLevel && SceneUtilities.CurrentSceneName.StartsWith("2");
        }
    }

    public static bool IsWorld2CaveLevel
    {
        get
        {
            try
            {
                if (IsWorld2Level)
                {
                    // The number after the first dot picks the cave: a scene named "2.5" gives 5,
                    // which lies in 4 to 7, so the result is true. A name with no dot or a
                    // non-numeric part throws, and the catch turns that into false.
                    int caveCode = int.Parse(SceneUtilities.CurrentSceneName.Split('.')[1]);
                    return (caveCode >= 4 && caveCode <= 7);
                }
            }
            catch { }
            return false;
        }
    }

    public CullGameobjectManager CullGameobject { get; private set; }
    public WindZone WindZone { get; private set; }

	public bool EnableLogging
	{
		get { return enableLogging; }
	}

	public bool LogOnlyOnBuild
	{
		get { return logOnlyOnBuild; }
	}

    public bool PlayersCanMerge
    {
        get { return playersCanMerge; }
    }

    public void ShowSaveIconPopup()
    {
        Instantiate(SaveIconPopup);
    }

    private void Awake()
    {
        // Assigned before the init steps so that any read of Instance during them returns this
        // object.
        instance = this;
        Application.targetFrameRate = 60;

        InitLevelSections();
        InitHUDObjects();
        PersistantSceneData.InitInstance();

        PrefabHelper.Instantiate(PauseMenu);
        CullGameobject = GetComponent<CullGameobjectManager>();
        WindZone = FindObjectOfType<WindZone>();

        if (defaultMixer != null)
        {
            defaultMixer.TransitionTo(0f);
        }

        ColourBlindManager.Instance.UpdateProfile();

        if (Application.platform == RuntimePlatform.Switch)
        {
            if (Debug.isDebugBuild)
            {
                PrefabHelper.Instantiate(SwitchFPSMenu);
            }
        }

        LogAnalyticsEvents();
        InitLogging();
    }

    private void InitHUDObjects()
    {
        PuttyObjectIndicator[] indicators = FindObjectsOfType<PuttyObjectIndicator>();
        foreach(PuttyObjectIndicator indicator in indicators)
        {
            indicator.Initialise();
            indicator.gameObject.SetActive(false);
        }

        HUDStarController starController = FindObjectOfType<HUDStarController>();
        if (starController != null)
        {
            starController.Initialise();
        }

        PlayerLevelProgressDisplay progressDisplay = FindObjectOfType<PlayerLevelProgressDisplay>();
        if (progressDisplay != null)
        {
            progressDisplay.Initialise();
        }
    }

    private void InitLevelSections()
    {
        LevelSection[] levelSections = FindObjectsOfType<LevelSection>();
        foreach (LevelSection section in levelSections)
        {
            if (section != null)
            {
                section.Initialise();
            }
        }
    }

    private void InitLogging()
    {
        if (enableLogging && !FileLogger.LoggingActive)
        {
            // With logOnlyOnBuild set, logging starts only outside the editor; with it cleared,
            // logging starts anywhere.
            if (!logOnlyOnBuild || !Application.isEditor)
            {
                FileLogger.ActivateLogging();
                FileLogger.Log("level started", SceneUtilities.CurrentSceneName);
            }
        }
        // LevelDataTracker is added whether or not logging was turned on.
        gameObject.AddComponent<LevelDataTracker>();
    }

    void Update()
    {
        UpdateVSyncSetting();
    }

    void UpdateVSyncSetting()
    {
        // A zero delta time would make the rate below infinite, so frames with no elapsed time are
        // skipped.
        if (Time.deltaTime > 0)
        {
            // Above 110 fps at single vsync (for example on a 120 Hz display), once more than 60
            // consecutive frames are that fast the vsync count doubles, halving the rate; any
            // slower frame resets the count.
            if (QualitySettings.vSyncCount == 1 && (1 / Time.deltaTime) > 110)
            {
                if (++raiseVBlankCount > 60)
                {
                    QualitySettings.vSyncCount = 2;
                    raiseVBlankCount = 0;
                    lowerVBlankCount = 0;
                    AnalyticsManager.SendGameAnalyticsDesignEvent("vsync:doublevblank", 1 / Time.deltaTime);
                }
            }
            else
            {
                raiseVBlankCount = 0;
            }

            // At double vsync, more than 60 consecutive frames under 35 fps drop back to single
            // vsync; both counters reset after either switch so the other check starts fresh.
            if (QualitySettings.vSyncCount == 2 && (1 / Time.deltaTime) < 35)
            {
                if (++lowerVBlankCount > 60)
                {
                    QualitySettings.vSyncCount = 1;
                    raiseVBlankCount = 0;
                    lowerVBlankCount = 0;
                    AnalyticsManager.SendGameAnalyticsDesignEvent("vsync:halfvblank", 1 / Time.deltaTime);
                }
            }
            else
            {
                lowerVBlankCount = 0;
            }
        }
    }

    void LogAnalyticsEvents()
    {
        AnalyticsManager.SendGameAnalyticsProgressionEvent(GAProgressionStatus.Start, SaveSystem.Instance.CurrentWorldName, 
            SceneUtilities.CurrentSceneName);

        // The first mini level start is reported once, and the saved flag makes later runs skip
        // this event.
        if (PersistantSceneData.Instance.IsMiniLevel && !SaveSystem.Instance.AnalyticsData.StartedMiniLevel)
        {
            AnalyticsManager.SendGameAnalyticsDesignEvent("firstminilevel:" + SceneUtilities.CurrentSceneName, 
            	SaveSystem.Instance.CompleteLevelIndex);
            SaveSystem.Instance.AnalyticsData.StartedMiniLevel = true;
            SaveSystem.Instance.Save();
        }
    }

    void OnDestroy()
    {
        FileLogger.CloseLogging();
    }
}
