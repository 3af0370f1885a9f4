/*
 * Keeps level-progress values in static fields so they outlive any one instance; instance getters
 * read them through a lazily created object. Start clears per-level results when a game level
 * starts, and clears the time-trial flag in other scenes. OnDestroy, unless the app is quitting,
 * records the current level and mini-level indices and clears the instance, so the next access
 * creates a new object.
 */
using System.Collections.Generic;
using UnityEngine;

public class PersistantSceneData : MonoBehaviour {

    private static PersistantSceneData _instance;

    private static bool isTimeTrial = false;
    private static int? lastLevelIndex;
    private static int? lastMiniLevelIndex;
    private static bool lastLevelFullyComplete = false;
    public static bool previouslyCollectedAllSecrets;
    private static TimeTrialTimes.TimeTrialMedal? lastAchievedMedal = null;
    private static bool miniLevelLocked = false;
    private static KeyValuePair<int, int> lastLoadingScreenIndex;

    public static PersistantSceneData Instance {
        get {
            // A destroyed instance compares equal to null, so a fresh GameObject is made here.
            if(_instance == null) {
                _instance = new GameObject("_PersistantSceneData").AddComponent<PersistantSceneData>();
            }
            return _instance;
        }
    }

    public bool IsTimeTrial {
        get {
            return isTimeTrial;
        }
    }

    public int? LastLevelIndex {
        get {
            return lastLevelIndex;
        }
    }

    public int? LastMiniLevelIndex {
        get {
            return lastMiniLevelIndex;
        }
    }

    public bool LastLevelFullyComplete {
        get {
            return lastLevelFullyComplete;
        }
    }

    public bool PreviouslyCollectedAllSecrets {
        get {
            return previouslyCollectedAllSecrets;
        }
    }

    public TimeTrialTimes.TimeTrialMedal? LastAchievedMedal {
        get {
            return lastAchievedMedal;
        }
    }

    public bool MiniLevelLocked {
        get {
            return miniLevelLocked;
        }
    }

    public static KeyValuePair<int, int> LastLoadingScreenIndex {
        get {
            return lastLoadingScreenIndex;
        }
    }

    public bool IsMiniLevel {
        get {
            return SaveSystem.Instance.ValidMiniLevelIndex(SceneUtilities.CurrentSceneName);
        }
    }

    /// <summary>
    /// Reads Instance only to force the object into existence.
    /// </summary>
    public static void InitInstance() {
        PersistantSceneData instance = PersistantSceneData.Instance;
    }

    public void EnableTimeTrial(bool enable) {
        isTimeTrial = enable;
    }

    public static void SetLastLoadingScreen(KeyValuePair<int, int> loadingScreenIndex) {
        lastLoadingScreenIndex = loadingScreenIndex;
    }

    /// <summary>
    /// A null medal means full completion without a medal. Start clears both values again when a
    /// game level begins.
    /// </summary>
    public void SetLevelComplete(TimeTrialTimes.TimeTrialMedal? medal) {
        lastLevelFullyComplete = true;
        lastAchievedMedal = medal;
    }

    public void SetPreviouslyCollectedAllSecrets(bool collectedAll) {
        previouslyCollectedAllSecrets = collectedAll;
    }

    private void Start() {
        // Outside game levels only the time-trial flag is cleared, so the last level's completion
        // and medal stay readable.
        if(GameManager.IsGameLevel == false) {
            isTimeTrial = false;
        } else {
            lastLevelFullyComplete = false;
            miniLevelLocked = false;
            lastAchievedMedal = null;
        }
    }

    /// <summary>
    /// Unity calls OnApplicationQuit before objects are destroyed, so this flag lets OnDestroy skip
    /// recording during shutdown.
    /// </summary>
    private bool appQuiting;
    private void OnApplicationQuit() {
        appQuiting = true;
    }

    private void OnDestroy() {
        if(!appQuiting) {
            _instance = null;

            // If reading the index throws any exception, null is stored instead of the error
            // propagating out of OnDestroy.
            try {
                lastLevelIndex = SaveSystem.CurrentLevelIndex;
            } catch {
                lastLevelIndex = null;
            }

            try {
                lastMiniLevelIndex = SaveSystem.CurrentMiniLevelIndex;
            } catch {
                lastMiniLevelIndex = null;
            }
        }
    }

}
