/*
 * Drives the overworld scene. On start it loads the save if needed, initialises the world manager,
 * the mini-level button and the camera, and sets the world and level selection from the level last
 * left, which it reads from PersistantSceneData. It then shows at most one unlock popup per start,
 * and a time-trial unlock wins over a mini-level unlock. HandleInput sends each overworld input
 * either to the world manager or, once a world is selected, to the level manager, so the
 * WorldSelected flag decides which menu a press acts on. Global level indices split into worlds at
 * 10 and 18, and each world's start is subtracted to get its in-world index.
 */
using DaltaFen.Helper;
using UnityEngine;

public class OverworldManager : MonoBehaviour
{
    [SerializeField] private GameObject timeTrialUnlockedPopup;
    [SerializeField] private GameObject miniLevelUnlockedPopup;
    /// <summary>
    /// Spawned at the completed level's position, and its OverworldShootingSeedController is given
    /// that level index and puttopolisLevel.
    /// </summary>
    [SerializeField] private GameObject collectablesUnlockedPrefab;
    [SerializeField] private GameObject puttopolisLevel;
    [SerializeField] private OverworldCameraController cameraController;
    [SerializeField] private OverworldMiniLevelButton miniLevelButton;

    /// <summary>
    /// Both are fetched from this same GameObject in Start and stay null until then, so HandleInput
    /// depends on Start having run.
    /// </summary>
    private OverworldLevelManager levelManager;
    private OverworldWorldManager worldManager;

    #region Public Methods

    /// <summary>
    /// Each input acts on the world selector while no world is selected, and on the level grid of
    /// the chosen world once one is; Alt goes to the mini-level button in either state.
    /// </summary>
    public void HandleInput(OverworldInputType input)
    {
        switch(input)
        {
            case OverworldInputType.Left:
                if (worldManager.WorldSelected)
                    levelManager.SelectLeft();
                else
                    worldManager.SelectLeft();
                break;
            case OverworldInputType.Right:
                if (worldManager.WorldSelected)
                    levelManager.SelectRight();
                else
                    worldManager.SelectRight();
                break;
            // Up and Down both call SelectVertical, so with no world selected they have the same
            // effect.
            case OverworldInputType.Up:
                if (worldManager.WorldSelected)
                    levelManager.SelectUp();
                else
                    worldManager.SelectVertical();
                break;
            case OverworldInputType.Down:
                if (worldManager.WorldSelected)
                    levelManager.SelectDown();
                else
                    worldManager.SelectVertical();
                break;
            // Back unwinds one layer at a time. If the level mode selector is open, it closes
            // that; otherwise it returns to the world selector showing the current world. It
            // leaves for the Main Menu scene only from the world selector.
            case OverworldInputType.Back:
                if (worldManager.WorldSelected)
                {
                    if (levelManager.LevelModeSelecterOpened)
                        levelManager.BackLevel();
                    else
                        worldManager.ShowWorldSelector(worldManager.CurrentSelected);
                }
                else
                {
                    SceneUtilities.LoadNewScene(0f, 0.5f, "Main Menu", true);
                }
                break;
            case OverworldInputType.Select:
                if (worldManager.WorldSelected)
                    levelManager.SelectLevel();
                else
                    worldManager.SelectWorld();
                break;
            case OverworldInputType.Alt:
                // Does nothing when the button's Init hid it because no level had 3 or more
                // secrets.
                miniLevelButton.LoadMiniLevelOverworld();
                break;
        }
    }

    #endregion

    #region Private Methods

    private void Start()
    {
        levelManager = GetComponent<OverworldLevelManager>();
        worldManager = GetComponent<OverworldWorldManager>();

        // Every later step in Start reads SaveSystem state, so the save is loaded here if no
        // earlier load happened.
        if (!SaveSystem.Instance.Loaded)
        {
            SaveSystem.Instance.Load();
        }

        // worldManager.Init runs before InitOverworld, which selects worlds and levels, and the
        // camera is initialised only after that selection is made.
        worldManager.Init();
        miniLevelButton.Init();
        InitOverworld();
        cameraController.Init();

        // The mini-level check runs only when no time-trial popup was created, so one Start never
        // shows both.
        if (!ShowTimeTrialUnlockedPopup())
        {
            ShowMiniLevelUnlocked();
        }
    }

    private void InitOverworld()
    {
        // A fully completed level makes the putties move on to the next level, and that next level
        // is selected; otherwise the putties snap to the level last played. Example: a completed
        // LastLevelIndex of 12 picks World2, moves the putties on from in-world level 2 and
        // selects level 3.
        if (PersistantSceneData.Instance.LastLevelFullyComplete && PersistantSceneData.Instance.LastLevelIndex != null)
        {
            int levelCompleteIndex = PersistantSceneData.Instance.LastLevelIndex.Value;
            // Global indices 0–9 belong to World1, 10–17 to World2, and 18 upward to World3.
            if (levelCompleteIndex < 10)
            {
                worldManager.SelectWorld(World.World1);
                worldManager.TogglePuttiesMoveToNext(levelCompleteIndex, World.World1);
                levelManager.SelectLevel(levelCompleteIndex + 1, World.World1);
                // The medal animation plays on the level just completed, not on the newly selected
                // next level.
                if (PersistantSceneData.Instance.LastAchievedMedal != null)
                    levelManager.TriggerMedalCollectedAnimation(levelCompleteIndex, World.World1);
            }
            else if (levelCompleteIndex < 18)
            {
                worldManager.SelectWorld(World.World2);
                worldManager.TogglePuttiesMoveToNext(levelCompleteIndex - 10, World.World2);
                levelManager.SelectLevel(levelCompleteIndex - 10 + 1, World.World2);
                if (PersistantSceneData.Instance.LastAchievedMedal != null)
                    levelManager.TriggerMedalCollectedAnimation(levelCompleteIndex - 10, World.World2);
            }
            else
            {
                worldManager.SelectWorld(World.World3);
                worldManager.TogglePuttiesMoveToNext(levelCompleteIndex - 18, World.World3);
                levelManager.SelectLevel(levelCompleteIndex - 18 + 1, World.World3);
                if (PersistantSceneData.Instance.LastAchievedMedal != null)
                    levelManager.TriggerMedalCollectedAnimation(levelCompleteIndex - 18, World.World3);
            }
        }
        else
        {
            // Not fully complete: for example, LastLevelIndex 12 snaps the putties to World2 level
            // 2 and selects that same level rather than the next one.
            if (PersistantSceneData.Instance.LastLevelIndex != null)
            {
                if (PersistantSceneData.Instance.LastLevelIndex.Value < 10)
                {
                    worldManager.SelectWorld(World.World1);
                    worldManager.SnapPutties(PersistantSceneData.Instance.LastLevelIndex.Value, World.World1);
                    levelManager.SelectLevel(PersistantSceneData.Instance.LastLevelIndex.Value, World.World1);
                }
                else if (PersistantSceneData.Instance.LastLevelIndex.Value < 18)
                {
                    worldManager.SelectWorld(World.World2);
                    worldManager.SnapPutties(PersistantSceneData.Instance.LastLevelIndex.Value - 10, World.World2);
                    levelManager.SelectLevel(PersistantSceneData.Instance.LastLevelIndex.Value - 10, World.World2);
                }
                else
                {
                    worldManager.SelectWorld(World.World3);
                    worldManager.SnapPutties(PersistantSceneData.Instance.LastLevelIndex.Value - 18, World.World3);
                    levelManager.SelectLevel(PersistantSceneData.Instance.LastLevelIndex.Value - 18, World.World3);
                }
            }
            else
            {
                // With no last level, the world selector opens on World3 when World1 and World2
                // are both complete, or on World2 when only World1 is complete. In every other
                // case, including World2 complete without World1, World1 is selected directly.
                if (SaveSystem.Instance.World1Complete && SaveSystem.Instance.World2Complete)
                    worldManager.ShowWorldSelector(World.World3);
                else if (SaveSystem.Instance.World1Complete)
                    worldManager.ShowWorldSelector(World.World2);
                else
                    worldManager.SelectWorld(World.World1);
            }
        }
    }

    /// <summary>
    /// Checks the worlds in the order 1, 2, 3 and handles only the first pending unlock. Marking it
    /// shown and saving at once keeps it from appearing again, so a later world's popup waits for a
    /// later start of this scene.
    /// </summary>
    private bool ShowTimeTrialUnlockedPopup()
    {
        if (SaveSystem.Instance.World1Complete && !SaveSystem.Instance.ShownWorld1TimeTrialUnlock)
        {
            CreateTimeTrialUnlockedPopup();
            SaveSystem.Instance.SetTimeTrialUnlockedShown(World.World1);
            SaveSystem.Instance.Save();
            return true;
        }
        else if (SaveSystem.Instance.World2Complete && !SaveSystem.Instance.ShownWorld2TimeTrialUnlock)
        {
            CreateTimeTrialUnlockedPopup();
            SaveSystem.Instance.SetTimeTrialUnlockedShown(World.World2);
            SaveSystem.Instance.Save();
            return true;
        }
        else if (SaveSystem.Instance.World3Complete && !SaveSystem.Instance.ShownWorld3TimeTrialUnlock)
        {
            CreateTimeTrialUnlockedPopup();
            SaveSystem.Instance.SetTimeTrialUnlockedShown(World.World3);
            SaveSystem.Instance.Save();
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Fires only for a level just fully completed whose saved secret count is now 3 or more while
    /// PreviouslyCollectedAllSecrets is false.
    /// </summary>
    private void ShowMiniLevelUnlocked()
    {
        if (PersistantSceneData.Instance.LastLevelFullyComplete && PersistantSceneData.Instance.LastLevelIndex != null)
        {
            int levelComplete = PersistantSceneData.Instance.LastLevelIndex.Value;
            if (!PersistantSceneData.Instance.PreviouslyCollectedAllSecrets && SaveSystem.Instance.GetLevelSecretsCollected(levelComplete) >= 3)
            {
                CreateMiniLevelUnlockedPopup();
            }
        }
    }

    private void CreateMiniLevelUnlockedPopup()
    {
        // The only caller, ShowMiniLevelUnlocked, has already checked LastLevelIndex against null.
        int lastLevelIndex = PersistantSceneData.Instance.LastLevelIndex.Value;

        // For indices 9, 17 and 27 the on-screen popup is skipped, but the collectables prefab
        // below is still spawned and the camera view is still held.
        switch (lastLevelIndex)
        {
            case 9:
            case 17:
            case 27:
                break;
            default:
                //Instantiate the popup over the main camera
                PrefabHelper.Instantiate(miniLevelUnlockedPopup, new Vector3(456.7f, 251.4f));
                break;
        }

        GameObject newObj = PrefabHelper.Instantiate(collectablesUnlockedPrefab, levelManager.GetLevel(lastLevelIndex).transform.position);
        newObj.GetComponent<OverworldShootingSeedController>().Init(lastLevelIndex, puttopolisLevel);

        cameraController.HoldWorldView(5);
    }

    private void CreateTimeTrialUnlockedPopup()
    {
        //Instantiate the popup over the main camera
        GameObject newObj = PrefabHelper.Instantiate(timeTrialUnlockedPopup, new Vector3(456.7f, 251.4f));

        cameraController.HoldWorldView(3);
    }

    #endregion
}
