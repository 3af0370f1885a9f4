using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class LevelScene
    {
        // Resources paths under which the level's prefabs are registered (EngineLoop.RegisterPrefab).
        public const string PauseMenuPrefab = "Level/Pause Menu";
        public const string SaveIconPrefab = "Level/Save Icon Popup";
        public const string JellySpritePrefab = "Level/Player Jelly Sprite";
        public const string LevelCompletePrefab = "Level/Level Complete UI";
        public const string CountdownPrefab = "Level/Time Trial Countdown";
        public const string ParticlesPrefab = "Level/Particles";
        public const string ChainParticlesPrefab = "Level/Chain Particles";

        /// <summary>Registers the prefabs a level references (built once per EngineLoop.Reset).</summary>
        public static void RegisterPrefabs()
        {
            EngineLoop.RegisterPrefab(PauseMenuPrefab, BuildPauseMenu);
            EngineLoop.RegisterPrefab(SaveIconPrefab, BuildSaveIcon);
            EngineLoop.RegisterPrefab(JellySpritePrefab, BuildJellySprite);
            EngineLoop.RegisterPrefab(LevelCompletePrefab, BuildLevelCompleteUi);
            EngineLoop.RegisterPrefab(CountdownPrefab, BuildCountdown);
            EngineLoop.RegisterPrefab(ParticlesPrefab, BuildParticles);
            EngineLoop.RegisterPrefab(ChainParticlesPrefab, BuildChainParticles);
        }

        /// <summary>
        /// The pause menu as GameManager instantiates it. The root carries PauseMenuController,
        /// UIInputManager, the EventSystem they select with and PauseControlMappings (Escape and the
        /// pads' Start/Back). Child 0 is the canvas (hidden until paused); its child 0 the panel;
        /// its child 0 the content, whose children are the main buttons (Resume, Overworld), the
        /// Switch controller selector (hidden), the seed
        /// collectables, the time-trial seed, the world name, the panel holding the time and the
        /// two putties, and the active player indicators; the panel's child 1 is the time trials'
        /// Restart. Navigation runs Resume, Restart, Overworld (a hidden Restart is skipped).
        /// </summary>
        private static GameObject BuildPauseMenu()
        {
            GameObject root = new GameObject("Pause Menu");
            PauseMenuController controller = root.AddComponent<PauseMenuController>();
            UIInputManager input = root.AddComponent<UIInputManager>();
            root.AddComponent<EventSystem>();
            root.AddComponent<PauseControlMappings>();

            GameObject canvasObject = NewUiChild(root, "Canvas");
            canvasObject.AddComponent<Canvas>();
            GameObject panel = NewUiChild(canvasObject, "Panel");
            GameObject content = NewUiChild(panel, "Content");

            GameObject mainButtons = NewUiChild(content, "Main Buttons");
            Button resume = NewButton(mainButtons, "Resume", new Vector2(0f, 100f));
            Button overworld = NewButton(mainButtons, "Overworld", new Vector2(0f, -100f));
            // Restart sits beside the content: Start shows it in time trials only, and opening the
            // menu (which sets the content's and main buttons' children) leaves it as it is.
            Button restart = NewButton(panel, "Restart", new Vector2(0f, 0f));
            resume.onClick.AddListener(controller.TogglePause);
            restart.onClick.AddListener(controller.RestartLevel);
            overworld.onClick.AddListener(controller.LoadOverworld);
            LinkVertically(resume, restart, overworld);

            GameObject switchSelector = NewUiChild(content, "Switch Controller Selector");
            switchSelector.AddComponent<SwitchControllerSelector>();
            switchSelector.SetActive(false);

            // The seeds sit inside a panel that opening the menu shows, so the container keeps the
            // state that Start gave it.
            GameObject seeds = NewUiChild(content, "Seeds");
            GameObject collectables = NewUiChild(seeds, "Collectables");
            Image collectablesImage = collectables.AddComponent<Image>();
            for (int i = 0; i < 3; i++)
            {
                NewUiChild(collectables, "Seed " + (i + 1)).AddComponent<Image>();
            }

            GameObject timeTrialSeed = NewUiChild(content, "Time Trial Seed");
            timeTrialSeed.AddComponent<Image>();
            Text worldName = NewUiChild(content, "World Name").AddComponent<Text>();

            // The time and the putties sit inside a panel that opening the menu shows, so each
            // keeps the state that Start gave it (the time in time trials, else the putties).
            GameObject players = NewUiChild(content, "Players");
            Text time = NewUiChild(players, "Time").AddComponent<Text>();
            GameObject putties = NewUiChild(players, "Putties");
            GameObject playerOne = NewPutty(putties, "Player One");
            GameObject playerTwo = NewPutty(putties, "Player Two");

            GameObject indicators = NewUiChild(content, "Player Indicators");
            for (int world = 1; world <= 3; world++)
            {
                GameObject indicator = NewUiChild(indicators, "W" + world);
                NewUiChild(indicator, "P1").AddComponent<Image>();
                NewUiChild(indicator, "P2").AddComponent<Image>();
            }

            Serialized.Set(controller, "ResumeButton", resume);
            Serialized.Set(controller, "RestartButton", restart.gameObject);
            Serialized.Set(controller, "TimeTrialSeed", timeTrialSeed);
            Serialized.Set(controller, "CollectablesContainer", collectables);
            Serialized.Set(controller, "OpenEnableObjects", new GameObject[] { mainButtons, seeds, timeTrialSeed, worldName.gameObject, players, indicators });
            Serialized.Set(controller, "MainButtonsParent", mainButtons);
            Serialized.Set(controller, "OpenMainButtonsObjects", new GameObject[] { resume.gameObject, overworld.gameObject });
            Serialized.Set(controller, "collectablesContainerImage", collectablesImage);
            Serialized.Set(controller, "worldName", worldName);
            Serialized.Set(controller, "playerOneDisplay", playerOne);
            Serialized.Set(controller, "playerTwoDisplay", playerTwo);
            Serialized.Set(controller, "puttiesContainer", putties);
            Serialized.Set(controller, "time", time);
            Serialized.Set(controller, "activePlayerIndicators", indicators.transform);
            Serialized.Set(input, "firstSelection", resume);
            Serialized.Set(input, "navigateSound", MenuScenes.Sound("UI Navigate"));
            Serialized.Set(input, "selectSound", MenuScenes.Sound("UI Select"));
            Serialized.Set(input, "backSound", MenuScenes.Sound("UI Back"));

            canvasObject.SetActive(false);
            return root;
        }

        private static GameObject NewUiChild(GameObject parent, string name)
        {
            GameObject go = NewChild(parent, name);
            go.AddComponent<RectTransform>();
            return go;
        }

        private static Button NewButton(GameObject parent, string name, Vector2 position)
        {
            GameObject go = NewUiChild(parent, name);
            go.transform.localPosition = position;
            go.AddComponent<Image>();
            NewUiChild(go, "Text").AddComponent<Text>().text = name;
            return go.AddComponent<Button>();
        }

        /// <summary>Explicit navigation down the list (and back up).</summary>
        private static void LinkVertically(params Selectable[] selectables)
        {
            for (int i = 0; i < selectables.Length; i++)
            {
                Navigation navigation = new Navigation();
                navigation.mode = Navigation.Mode.Explicit;
                navigation.selectOnUp = i > 0 ? selectables[i - 1] : null;
                navigation.selectOnDown = i < selectables.Length - 1 ? selectables[i + 1] : null;
                selectables[i].navigation = navigation;
            }
        }

        /// <summary>A putty display: body Image, "Mouth" Image, "Eye" holding the iris Image.</summary>
        private static GameObject NewPutty(GameObject parent, string name)
        {
            GameObject putty = NewUiChild(parent, name);
            putty.AddComponent<Image>();
            NewUiChild(putty, "Mouth").AddComponent<Image>();
            GameObject eye = NewUiChild(putty, "Eye");
            eye.AddComponent<Image>();
            NewUiChild(eye, "Iris").AddComponent<Image>();
            return putty;
        }

        /// <summary>GameManager.ShowSaveIconPopup's prefab: SaveIconPopup fading its child Image.</summary>
        private static GameObject BuildSaveIcon()
        {
            GameObject root = new GameObject("Save Icon Popup");
            root.AddComponent<RectTransform>();
            root.AddComponent<Canvas>();
            root.AddComponent<SaveIconPopup>();
            NewUiChild(root, "Icon").AddComponent<Image>();
            return root;
        }

        /// <summary>
        /// The player's jelly body (PlayerJellySprite instantiates it): UnityJellySprite and its
        /// MeshRenderer, on layer "JellySpriteReferencePoint", which collides with nothing.
        /// </summary>
        private static GameObject BuildJellySprite()
        {
            GameObject root = new GameObject("Player Jelly Sprite");
            root.layer = LayerMask.NameToLayer("JellySpriteReferencePoint");
            UnityJellySprite jelly = root.AddComponent<UnityJellySprite>();
            jelly.m_Stiffness = 2.5f;
            jelly.m_DampingRatio = 0.5f;
            root.AddComponent<MeshRenderer>();
            return root;
        }

        /// <summary>EndLevelSlingshotCup's level complete UI: a canvas with its "Medal" child.</summary>
        private static GameObject BuildLevelCompleteUi()
        {
            GameObject root = new GameObject("Level Complete UI");
            root.AddComponent<RectTransform>();
            root.AddComponent<Canvas>();
            NewUiChild(root, "Title").AddComponent<Text>().text = "Level Complete";
            GameObject medal = NewUiChild(root, "Medal");
            medal.AddComponent<Image>();
            medal.AddComponent<Animator>();
            MedalSprite medalSprite = medal.AddComponent<MedalSprite>();
            Serialized.Set(medalSprite, "bronzeMedal", Resources.Load<Sprite>("Medals/Bronze"));
            Serialized.Set(medalSprite, "silverMedal", Resources.Load<Sprite>("Medals/Silver"));
            Serialized.Set(medalSprite, "goldMedal", Resources.Load<Sprite>("Medals/Gold"));
            Serialized.Set(medalSprite, "timeTrialSeed", Resources.Load<Sprite>("Medals/Time Trial Seed"));
            return root;
        }

        /// <summary>
        /// The time-trial countdown the Timer spawns: TimeTrialsCountdown and an Animator whose
        /// 3 s countdown clip calls StartTimer at its end.
        /// </summary>
        private static GameObject BuildCountdown()
        {
            GameObject root = new GameObject("Time Trial Countdown");
            root.AddComponent<TimeTrialsCountdown>();
            Animator animator = root.AddComponent<Animator>();
            AnimationClip clip = new AnimationClip();
            clip.name = "Countdown";
            clip.length = 3f;
            AnimationEvent end = new AnimationEvent();
            end.functionName = "StartTimer";
            end.time = 3f;
            clip.AddEvent(end);
            animator.AddState("Countdown", clip);
            return root;
        }

        /// <summary>
        /// A particle burst (merge, chain charged, slingshot): a non-looping system that
        /// ParticleAutoDestroy removes once its particles are gone.
        /// </summary>
        private static GameObject BuildParticles()
        {
            GameObject root = new GameObject("Particles");
            ParticleSystem particles = root.AddComponent<ParticleSystem>();
            particles.loop = false;
            particles.duration = 0.5f;
            particles.startLifetime = 1f;
            root.AddComponent<ParticleAutoDestroy>();
            return root;
        }

        /// <summary>
        /// The charging chain's particles: a looping system whose emission ColliderChainRenderer
        /// sets along the chain and which it removes with the chain.
        /// </summary>
        private static GameObject BuildChainParticles()
        {
            GameObject root = new GameObject("Chain Particles");
            root.AddComponent<ParticleSystem>();
            return root;
        }
    }
}
