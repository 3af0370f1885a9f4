/*
 * Drives the in-level pause menu: its content, its show and hide sequence, and its buttons. Start
 * subscribes to PauseControl's toggle event, then configures the menu once for the current scene.
 * This covers the restart button and timer for time trials, seed sprites per world, the world name
 * label, both players' face sprites, and a disabled blur added to the main camera. Each pause
 * toggle runs PauseToggledEvent, which resets the panels and player indicator when pausing, closes
 * open dropdowns and starts TogglePauseEventCoroutine. That coroutine flips the canvas, blur and
 * selection, shows collected seeds and broadcasts PauseMenuShown or PauseMenuHidden.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityStandardAssets.ImageEffects;

public class PauseMenuController : MonoBehaviour
{
    private const float EyeMoveDistance = 4f;

    //Events
    public readonly EventBroadcaster PauseMenuShown = new EventBroadcaster();
    public readonly EventBroadcaster PauseMenuHidden = new EventBroadcaster();

    [SerializeField, Tooltip("The Resume button that will be activated when the pause menu is activated")]
    private Button ResumeButton;
    [SerializeField, Tooltip("The restart button for the controller")]
    private GameObject RestartButton;
    [SerializeField, Tooltip("The time trial seed collectable indicator")]
    private GameObject TimeTrialSeed;
    [SerializeField, Tooltip("The container for the collectables ui display")]
    private GameObject CollectablesContainer;
    [SerializeField, Tooltip("The gameobjects that should initially be enabled when the pause menu is opened")]
    private GameObject[] OpenEnableObjects;
    [SerializeField, Tooltip("The parent gameobject that contains the main menu buttons")]
    private GameObject MainButtonsParent;
    [SerializeField, Tooltip("The objects that should be enabled under the main buttons parent")]
    private GameObject[] OpenMainButtonsObjects;
    [SerializeField, Tooltip("The sprite for the world 2 collectable seed")]
    private Sprite world2Seed;
    [SerializeField, Tooltip("The sprite for the world 3 collectable seed")]
    private Sprite world3Seed;
    [SerializeField, Tooltip("The sprite for the world 2 collectable seed container")]
    private Sprite world2SeedContainer;
    [SerializeField, Tooltip("The sprite for the world 3 collectable seed container")]
    private Sprite world3SeedContainer;
    [SerializeField, Tooltip("The collectables container image")]
    private Image collectablesContainerImage;
    [SerializeField, Tooltip("The name of the world")]
    private Text worldName;
    [SerializeField, Tooltip("The player one gameobject in the pause menu")]
    private GameObject playerOneDisplay;
    [SerializeField, Tooltip("The player two gameobject in the pause menu")]
    private GameObject playerTwoDisplay;
    [SerializeField, Tooltip("The container object for the putties")]
    private GameObject puttiesContainer;
    [SerializeField, Tooltip("The text object for the current time")]
    private Text time;
    [SerializeField, Tooltip("The parent object ofthe active player indicators in the pause menu")]
    private Transform activePlayerIndicators;

    /// <summary>
    /// Null until Start runs; PauseControlMappings reads it on every pause press.
    /// </summary>
    public SwitchControllerSelector SwitchControllerSelector { get { return switchControllerSelector; } }

    /// <summary>
    /// Canvas on the first child; whether it is active is whether the menu is visible.
    /// </summary>
    private Canvas canvas;

    private Transform playerOneEye;
    private Transform playerTwoEye;

    private Vector2 playerOneEyeStartPos;
    private Vector2 playerTwoEyeStartPos;

    private UIInputManager uiImputManager;
    private Vector2 playerOneEyeVel;
    private Vector2 playerTwoEyeVel;

    private BlurOptimized backgroundBlur;

    private SwitchControllerSelector switchControllerSelector;

    /// <summary>
    /// Time.time of the last toggle accepted by TogglePause.
    /// </summary>
    private float pauseToggledTime;

    #region Main Menu Buttons

    /// <summary>
    /// Ignores calls within 0.2 seconds of the last accepted one, so a second click 0.15 seconds
    /// later does nothing.
    /// </summary>
    public void TogglePause()
    {
        if (Time.time - pauseToggledTime > 0.2f)
        {
            pauseToggledTime = Time.time;
            PauseControl.Instance.TogglePause();
        }
    }

    /// <summary>
    /// Unpauses through the debounced toggle, then reloads the current scene with the same extra
    /// arguments LoadOverworld passes.
    /// </summary>
    public void RestartLevel()
    {
        TogglePause();
        SceneUtilities.LoadNewScene(0f, 0.5f, SceneUtilities.CurrentSceneName, true, false);
    }

    public void LoadOverworld()
    {
        // Mini levels return to the mini level overworld scene; all other scenes return to the
        // main overworld.
        if (SaveSystem.Instance.IsMiniLevel(SceneUtilities.CurrentSceneName))
        {
            SceneUtilities.LoadNewScene(0f, 0.5f, "Mini Level Overworld", true, false);
        }
        else
        {
            SceneUtilities.LoadNewScene(0f, 0.5f, "Overworld", true, false);
        }
    }

    #endregion

    private void Start()
    {
        PauseControl.Instance.PauseToggledEvent.AddListener(PauseToggledEvent);

        uiImputManager = GetComponent<UIInputManager>();

        // The restart button appears only in time trials.
        RestartButton.SetActive(PersistantSceneData.Instance.IsTimeTrial);
        // Found through a fixed hierarchy path; PauseToggledEvent walks the same three-level path
        // to reset the panels.
        switchControllerSelector = transform.GetChild(0).GetChild(0).GetChild(0).Find("Switch Controller Selector").GetComponent<SwitchControllerSelector>();
        canvas = transform.GetChild(0).GetComponent<Canvas>();

        // Seed collectables are shown only in regular indexed levels outside time trials and mini
        // levels, and never in 1.10, 2.8 or 3.10. Indices 10 to 17 use world 2 sprites and 18 and above
        // use world 3. Lower indices keep the sprites from the scene.
        if (!(PersistantSceneData.Instance.IsTimeTrial || PersistantSceneData.Instance.IsMiniLevel) && SaveSystem.Instance.ValidLevelIndex(SceneUtilities.CurrentSceneName) && SceneUtilities.CurrentSceneName != "1.10" && SceneUtilities.CurrentSceneName != "2.8" && SceneUtilities.CurrentSceneName != "3.10")
        {
            int currentIndex = SaveSystem.Instance.GetLevelIndex(SceneUtilities.CurrentSceneName);
            if (currentIndex >= 10 && currentIndex < 18)
            {
                // The first three children of CollectablesContainer are the seed slots, indexed
                // later by SeedOrder.
                for (int i = 0; i < 3; i++)
                {
                    CollectablesContainer.transform.GetChild(i).GetComponent<Image>().sprite = world2Seed;
                }
                collectablesContainerImage.sprite = world2SeedContainer;
            }
            else if (currentIndex >= 18)
            {
                for (int i = 0; i < 3; i++)
                {
                    CollectablesContainer.transform.GetChild(i).GetComponent<Image>().sprite = world3Seed;
                }
                collectablesContainerImage.sprite = world3SeedContainer;
            }
        }
        else
        {
            // Stays hidden for the scene; the coroutine still toggles its children, but they
            // cannot show while their parent is inactive.
            CollectablesContainer.SetActive(false);
        }

        // The label is the scene name followed by the translated world name, chosen by index:
        // below 10, below 18, or 18 and above.
        if (SaveSystem.Instance.ValidLevelIndex(SceneUtilities.CurrentSceneName))
        {
            worldName.text = SceneUtilities.CurrentSceneName;
            if (SaveSystem.Instance.GetLevelIndex(SceneUtilities.CurrentSceneName) < 10)
            {
                worldName.text += " " + StringLanguageLibrary.Instance.GetString("Mount Puttuvius", CustomQuality.Instance.Language);
            }
            else if (SaveSystem.Instance.GetLevelIndex(SceneUtilities.CurrentSceneName) < 18)
            {
                worldName.text += " " + StringLanguageLibrary.Instance.GetString("Puttarctica", CustomQuality.Instance.Language);
            }
            else
            {
                worldName.text += " " + StringLanguageLibrary.Instance.GetString("Puttazon Island", CustomQuality.Instance.Language);
            }
        }
        else if (SaveSystem.Instance.ValidMiniLevelIndex(SceneUtilities.CurrentSceneName))
        {
            // Mini level labels keep only the first three characters of the scene name.
            worldName.text = SceneUtilities.CurrentSceneName.Substring(0, 3);
        }
        else
        {
            // Any other scene shows its own name with only the first letter forced to uppercase.
            worldName.text = SceneUtilities.CurrentSceneName.ToUpper()[0] + SceneUtilities.CurrentSceneName.Substring(1);
        }

        #region Set up player info

        playerOneDisplay.GetComponent<Image>().sprite = PlayerInfo.Instance.PlayerOneData.GraphicsData.CharacterData.BaseSprite;
        playerTwoDisplay.GetComponent<Image>().sprite = PlayerInfo.Instance.PlayerTwoData.GraphicsData.CharacterData.BaseSprite;

        // Player one's face uses the Ecstatic mouth and player two's the Content mouth, while both
        // irises below use Ecstatic.
        playerOneDisplay.transform.Find("Mouth").GetComponent<Image>().sprite = PlayerInfo.Instance.PlayerOneData.GraphicsData.CharacterData.GetMouthData("Ecstatic").Sprite;
        playerTwoDisplay.transform.Find("Mouth").GetComponent<Image>().sprite = PlayerInfo.Instance.PlayerTwoData.GraphicsData.CharacterData.GetMouthData("Content").Sprite;

        // The first child of each Eye object holds the iris image.
        playerOneEye = playerOneDisplay.transform.Find("Eye").GetChild(0);
        playerOneEye.GetComponent<Image>().sprite = PlayerInfo.Instance.PlayerOneData.GraphicsData.CharacterData.GetEyeData("Ecstatic").IrisSprite;
        playerTwoEye = playerTwoDisplay.transform.Find("Eye").GetChild(0);
        playerTwoEye.GetComponent<Image>().sprite = PlayerInfo.Instance.PlayerTwoData.GraphicsData.CharacterData.GetEyeData("Ecstatic").IrisSprite;

        #endregion
        // Time trials show the running time in place of the putties panel.
        if (PersistantSceneData.Instance.IsTimeTrial)
        {
            time.gameObject.SetActive(true);
            puttiesContainer.SetActive(false);
        }
        else
        {
            time.gameObject.SetActive(false);
            puttiesContainer.SetActive(true);
        }

        // The blur is added to the main camera at runtime and stays disabled until the menu opens.
        // The Hidden/FastBlur shader is looked up by name, so it must be included in the build.
        backgroundBlur = Camera.main.gameObject.AddComponent<BlurOptimized>();
        backgroundBlur.downsample = 2;
        backgroundBlur.blurSize = 1.65f;
        backgroundBlur.blurIterations = 2;
        backgroundBlur.enabled = false;
        backgroundBlur.blurShader = Shader.Find("Hidden/FastBlur");
    }

    private void PauseToggledEvent()
    {
        // The indicator is refreshed on every toggle, whether pausing or unpausing.
        UpdateVisiblePlayerIndicator();

        // The panels are reset only when pausing. Children of the menu panel and of the main
        // buttons are shown if listed in OpenEnableObjects or OpenMainButtonsObjects and hidden
        // otherwise, so a submenu left open last time starts closed.
        if (PauseControl.Instance.IsPaused)
        {
            backgroundBlur.enabled = true;
            Transform parent = transform.GetChild(0).GetChild(0).GetChild(0);
            foreach (Transform child in parent)
            {
                if (OpenEnableObjects.Contains(child.gameObject))
                {
                    child.gameObject.SetActive(true);
                }
                else
                {
                    child.gameObject.SetActive(false);
                }
            }

            
            foreach (Transform child in MainButtonsParent.transform)
            {
                if (OpenMainButtonsObjects.Contains(child.gameObject))
                {
                    child.gameObject.SetActive(true);
                }
                else
                {
                    child.gameObject.SetActive(false);
                }
            }
            if (PersistantSceneData.Instance.IsTimeTrial)
            {
                // Shows the timer's value at the moment of pausing; the text does not change until
                // the next pause.
                time.text = FindObjectOfType<Timer>().GetCurrentTimeString();
            }
            // The time trial seed indicator appears only in mini levels outside time trials, once
            // that seed has been collected.
            TimeTrialSeed.SetActive(PersistantSceneData.Instance.IsMiniLevel && !PersistantSceneData.Instance.IsTimeTrial && CollectableTimeTrialSeedManager.Instance.SeedCollected);
            uiImputManager.SetSelectedGameobject(ResumeButton.gameObject);
        }
        
        // Open dropdown lists are closed on each toggle while the canvas is active.
        if (canvas.gameObject.activeInHierarchy)
        {
            Dropdown[] dropdowns = canvas.GetComponentsInChildren<Dropdown>();
            foreach (Dropdown d in dropdowns)
            {
                if (d.gameObject.activeInHierarchy)
                    d.Hide();
            }
        }
        
        // The canvas change itself happens in the coroutine so that hiding can be delayed by
        // frames.
        StartCoroutine(TogglePauseEventCoroutine());
    }

    private IEnumerator TogglePauseEventCoroutine ()
    {
        // If the canvas is already showing, so this toggle hides it, the coroutine waits 10 frames
        // first; opening happens on the same frame.
        if (canvas.gameObject.activeInHierarchy)
        {
            for (int i = 0; i < 10; i++)
            {
                yield return null;
            }
        }
        // Visibility is the inverse of the canvas's previous state, not a reading of IsPaused.
        canvas.gameObject.SetActive(!canvas.gameObject.activeSelf);
        // Reactivates the panel whose children PauseToggledEvent resets, in case a submenu hid it.
        canvas.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
        backgroundBlur.enabled = canvas.gameObject.activeSelf;

        // Clearing the selection first makes the EventSystem treat Resume as newly selected, so
        // its highlight shows even if it was already selected.
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(ResumeButton.gameObject);

        // All seed slots are hidden, then the slot at each collected seed's SeedOrder is shown.
        // For example, seeds with orders 0 and 2 show the first and third slots, so SeedOrder must
        // stay within 0 to 2.
        if (canvas.gameObject.activeInHierarchy)
        {
            for (int i = 0; i < 3; i++)
            {
                CollectablesContainer.transform.GetChild(i).gameObject.SetActive(false);
            }
            for (int i = 0; i < CollectableSeedManager.Instance.CollectedSeedsList.Count; i++)
            {
                CollectablesContainer.transform.GetChild(CollectableSeedManager.Instance.CollectedSeedsList[i].SeedOrder).gameObject.SetActive(true);
            }
        }

        // The shown and hidden events fire only after canvas state, blur and selection are final.
        if (canvas.gameObject.activeSelf)
        {
            PauseMenuShown.Broadcast();
        }

        if (!canvas.gameObject.activeSelf)
        {
            PauseMenuHidden.Broadcast();
        }
    }

    /// <summary>
    /// Activates one world's indicator and, inside it, the P1 or P2 marker for the player the UI is
    /// listening to.
    /// </summary>
    private void UpdateVisiblePlayerIndicator ()
    {
        activePlayerIndicators.Find("W1").gameObject.SetActive(false);
        activePlayerIndicators.Find("W2").gameObject.SetActive(false);
        activePlayerIndicators.Find("W3").gameObject.SetActive(false);

        int world;
        Transform indicator;
        // A scene name starting with a digit picks W plus that digit, so a name such as 2.5 picks
        // W2.
        if (int.TryParse(SceneUtilities.CurrentSceneName.Substring(0, 1), out world))
        {
            indicator = activePlayerIndicators.Find("W" + world);
        }
        else
        {
            // For other scenes, a Puttopolis level picks W2 or W3 from its CameFrom flags and W1
            // otherwise; every remaining scene uses W1.
            var puttopolisLevel = FindObjectOfType<PuttopolisLevelInit>();
            if (puttopolisLevel != null)
            {
                if (PuttopolisLevelInit.CameFromIceWorld)
                {
                    indicator = activePlayerIndicators.Find("W2");
                }
                else if (PuttopolisLevelInit.CameFromJungleWorld)
                {
                    indicator = activePlayerIndicators.Find("W3");
                }
                else
                {
                    indicator = activePlayerIndicators.Find("W1");
                }
            }
            else
            {
                indicator = activePlayerIndicators.Find("W1");
            }
        }

        indicator.gameObject.SetActive(true);
        indicator.Find("P1").gameObject.SetActive(false);
        indicator.Find("P2").gameObject.SetActive(false);

        // Exactly one player marker ends up active, since both were cleared above.
        if (uiImputManager.ListeningToPlayerOne())
            indicator.Find("P1").gameObject.SetActive(true);
        else
            indicator.Find("P2").gameObject.SetActive(true);
    }
}
