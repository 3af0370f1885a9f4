using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The scene builder of a level ("n.m" or "n.m Mini Level"): the input handler, the game manager
    /// with its pause menu and save icon, the main camera with DuelPlayerCameraManager and
    /// PlayerInfoComponent, the music manager, ground, PlayerOne and PlayerTwo, a starting
    /// checkpoint, three secret seeds, the Timer and the end cup; the hub "Puttopolis" adds its own
    /// objects (HubScene.cs). Each object carries the real components a level scene holds, with
    /// their serialized fields set as the scene file would.
    /// </summary>
    public static partial class LevelScene
    {
        /// <summary>Top of the ground: players stand at y = GroundTop + 0.5.</summary>
        public const float GroundTop = 0f;

        /// <summary>Where the players start (the checkpoint sits between them).</summary>
        public static readonly Vector2 PlayerOneStart = new Vector2(0f, 0.5f);
        public static readonly Vector2 PlayerTwoStart = new Vector2(-2.5f, 0.5f);

        /// <summary>The x of the three secret seeds, on the way to the end cup.</summary>
        public static readonly float[] SeedPositions = { 6f, 9f, 12f };

        /// <summary>Where the end cup (its slingshot podium) stands.</summary>
        public static readonly Vector2 EndCupPosition = new Vector2(24f, 0f);

        private static readonly Regex LevelName = new Regex(@"^\d+\.\d+( Mini Level)?$");

        /// <summary>True for "n.m" and "n.m Mini Level".</summary>
        public static bool IsLevelName(string name)
        {
            return name != null && LevelName.IsMatch(name);
        }

        /// <summary>
        /// Test entry point: registers the builder for sceneName, loads it as the active scene
        /// (SceneManager.LoadScene) and steps two frames: the load happens at the end of the first,
        /// the second runs the level's Start messages.
        /// </summary>
        public static void Load(string sceneName)
        {
            EngineLoop.RegisterScene(sceneName, () => Build(sceneName));
            SceneManager.LoadScene(sceneName);
            EngineLoop.Step(2);
        }

        /// <summary>
        /// Builds the level's objects, as the scene builder registered for sceneName. The engine
        /// runs a scene's Awake messages only after its builder has created every object, and the
        /// level relies on that (the camera's DuelPlayerCameraManager finds the players by name in
        /// its Awake, GameManager's Awake needs the main camera). So, called outside that scene's
        /// load, it loads the scene instead (see Load).
        /// </summary>
        public static void Build(string sceneName)
        {
            if (SceneManager.GetActiveScene().name != sceneName)
            {
                Load(sceneName);
                return;
            }

            // A level started on its own (tests, --scene) finds the save data loaded, as the menus
            // leave it before any level (a mini level's GameManager needs it).
            if (!SaveSystem.Instance.Loaded)
            {
                SaveSystem.Instance.Load();
            }
            ApplyLayerCollisions();
            RegisterPrefabs();

            // Creation order is Awake and Start order. The input handler comes first (its Awake
            // rebuilds the keyboard's input methods the others look up), the main camera before the
            // players (its PlayerInfoComponent.Start initialises the players, whose own Start
            // messages rely on that).
            CreateInput();
            CreateGameManager();
            CreateMainCamera();
            CreateMusicManager();
            CreateGround("Ground", new Vector2(20f, GroundTop - 0.5f), new Vector2(90f, 1f));
            GameObject playerOne = CreatePlayer(0, PlayerOneStart);
            GameObject playerTwo = CreatePlayer(1, PlayerTwoStart);
            CreateCheckpoint(new Vector2((PlayerOneStart.x + PlayerTwoStart.x) / 2f, GroundTop + 0.5f), true);
            CreateSeeds();
            CreateTimer();
            GameObject endCup = CreateEndCup(EndCupPosition);
            CreateEmotions();
            if (sceneName == Puttopolis)
            {
                CreateHub(playerOne, playerTwo, endCup);
            }
        }

        /// <summary>
        /// The project's layer collision matrix as far as a level needs it: the jelly sprites'
        /// reference points are visuals and touch nothing; a chain does not push the players it
        /// joins, nor itself.
        /// </summary>
        public static void ApplyLayerCollisions()
        {
            int jelly = LayerMask.NameToLayer("JellySpriteReferencePoint");
            for (int layer = 0; layer < 32; layer++)
            {
                Physics2D.IgnoreLayerCollision(jelly, layer, true);
            }

            int playerOne = LayerMask.NameToLayer("PlayerOne");
            int playerTwo = LayerMask.NameToLayer("PlayerTwo");
            int duel = LayerMask.NameToLayer("DuelColliderChain");
            int chainOne = LayerMask.NameToLayer("PlayerOneColliderChain");
            int chainTwo = LayerMask.NameToLayer("PlayerTwoColliderChain");
            int standard = LayerMask.NameToLayer("StandardColliderChain");
            Physics2D.IgnoreLayerCollision(duel, playerOne, true);
            Physics2D.IgnoreLayerCollision(duel, playerTwo, true);
            Physics2D.IgnoreLayerCollision(chainOne, playerOne, true);
            Physics2D.IgnoreLayerCollision(chainTwo, playerTwo, true);
            foreach (int chain in new[] { duel, chainOne, chainTwo, standard })
            {
                Physics2D.IgnoreLayerCollision(chain, chain, true);
            }
        }

        /// <summary>A child object under parent at the given local position.</summary>
        internal static GameObject NewChild(GameObject parent, string name, Vector2 localPosition = default(Vector2))
        {
            GameObject go = new GameObject(name);
            go.layer = parent.layer;
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = localPosition;
            return go;
        }

        // ---------------------------------------------------------------- scene objects

        private static GameObject CreateGameManager()
        {
            GameObject go = new GameObject("GameManager");
            GameManager manager = go.AddComponent<GameManager>();
            Serialized.Set(manager, "PauseMenu", Resources.Load<GameObject>(PauseMenuPrefab));
            Serialized.Set(manager, "SaveIconPopup", Resources.Load<GameObject>(SaveIconPrefab));
            Serialized.Set(manager, "playersCanMerge", true);
            return go;
        }

        private static GameObject CreateInput()
        {
            GameObject go = new GameObject("Input");
            go.AddComponent<InputHandlerComponent>();
            return go;
        }

        private static GameObject CreateMainCamera()
        {
            GameObject go = new GameObject("Main Camera");
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0f, 2f, -10f);
            Camera camera = go.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 8f;

            PlayerInfoComponent playerInfo = go.AddComponent<PlayerInfoComponent>();
            playerInfo.JellyReferencePointLayerPlayerOne = "JellySpriteReferencePoint";
            playerInfo.JellyReferencePointLayerPlayerTwo = "JellySpriteReferencePoint";

            DuelPlayerCameraManager cameraManager = go.AddComponent<DuelPlayerCameraManager>();
            Serialized.Set(cameraManager, "maxZoom", 12f);
            Serialized.Set(cameraManager, "minZoom", 6f);
            Serialized.Set(cameraManager, "minZoomSpeed", 1f);
            Serialized.Set(cameraManager, "maxZoomSpeed", 0.5f);
            Serialized.Set(cameraManager, "zoomSpeedDistance", AnimationCurve.Linear(0f, 0f, 10f, 1f));
            Serialized.Set(cameraManager, "minMoveSpeed", 0.3f);
            Serialized.Set(cameraManager, "maxMoveSpeed", 0.1f);
            Serialized.Set(cameraManager, "moveSpeedDistance", AnimationCurve.Linear(0f, 0f, 10f, 1f));
            Serialized.Set(cameraManager, "reducedMoveSpeedDistance", AnimationCurve.Linear(0f, 0f, 10f, 1f));
            Serialized.Set(cameraManager, "velocityPrediction", new Vector2(0.1f, 0.05f));
            Serialized.Set(cameraManager, "zoomBuffer", 4f);
            return go;
        }

        private static GameObject CreateMusicManager()
        {
            GameObject go = new GameObject("Music Manager");
            MusicManagerComponent music = go.AddComponent<MusicManagerComponent>();
            Serialized.Set(music, "levelCompleteMusic", Resources.Load<AudioClip>("Music/Level Complete"));
            return go;
        }

        /// <summary>Solid ground: a BoxCollider2D on layer "Environment".</summary>
        public static GameObject CreateGround(string name, Vector2 center, Vector2 size)
        {
            GameObject go = new GameObject(name);
            go.layer = LayerMask.NameToLayer("Environment");
            go.transform.position = center;
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = size;
            return go;
        }

        /// <summary>
        /// A checkpoint: the "Checkpoint" parent holds the particle system, its child "Respawn Point"
        /// the RespawnComponent with a trigger collider of its detection radius.
        /// </summary>
        public static GameObject CreateCheckpoint(Vector2 position, bool initialSpawnPoint)
        {
            GameObject root = new GameObject("Checkpoint");
            root.transform.position = position;
            GameObject particles = NewChild(root, "Checkpoint Particles");
            particles.AddComponent<ParticleSystem>();

            GameObject point = NewChild(root, "Respawn Point");
            CircleCollider2D trigger = point.AddComponent<CircleCollider2D>();
            trigger.isTrigger = true;
            RespawnComponent respawn = point.AddComponent<RespawnComponent>();
            trigger.radius = respawn.detectionRadius;
            Serialized.Set(respawn, "resetObjects", new List<RespawnResettable>());
            Serialized.Set(respawn, "resetTimeObjects", new List<TimeIntervalObjectToggler>());
            Serialized.Set(respawn, "initialSpawnPoint", initialSpawnPoint);
            return root;
        }

        private static GameObject CreateSeeds()
        {
            GameObject root = new GameObject("Secret Seeds");
            for (int i = 0; i < SeedPositions.Length; i++)
            {
                CreateSeed(root, "Secret Seed " + (i + 1), new Vector2(SeedPositions[i], GroundTop + 0.7f));
            }
            return root;
        }

        /// <summary>A secret seed: trigger collider, AreaTriggerComponent, trail and burst particles.</summary>
        public static GameObject CreateSeed(GameObject parent, string name, Vector2 position)
        {
            GameObject go = parent != null ? NewChild(parent, name) : new GameObject(name);
            go.transform.position = position;
            CircleCollider2D trigger = go.AddComponent<CircleCollider2D>();
            trigger.radius = 0.4f;
            trigger.isTrigger = true;
            go.AddComponent<AreaTriggerComponent>();
            CollectableSeed seed = go.AddComponent<CollectableSeed>();

            GameObject trail = NewChild(go, "Trail");
            trail.AddComponent<ParticleSystem>();
            GameObject burst = NewChild(go, "Burst");
            ParticleSystem burstParticles = burst.AddComponent<ParticleSystem>();

            Serialized.Set(seed, "trailParticleEffect", trail);
            Serialized.Set(seed, "burstParticleEffect", burstParticles);
            return go;
        }

        /// <summary>The time-trial timer: a canvas (with its animator) holding the Timer and its texts.</summary>
        private static GameObject CreateTimer()
        {
            GameObject root = new GameObject("Timer Canvas");
            root.AddComponent<RectTransform>();
            root.AddComponent<Canvas>();
            root.AddComponent<Animator>();

            GameObject timerObject = NewChild(root, "Timer");
            Text timerText = timerObject.AddComponent<Text>();
            timerText.text = "0:00";
            Timer timer = timerObject.AddComponent<Timer>();
            Serialized.Set(timer, "timerText", timerText);
            Serialized.Set(timer, "goldTime", NewChild(root, "Gold Time").AddComponent<Text>());
            Serialized.Set(timer, "silverTime", NewChild(root, "Silver Time").AddComponent<Text>());
            Serialized.Set(timer, "bronzeTime", NewChild(root, "Bronze Time").AddComponent<Text>());
            Serialized.Set(timer, "countdownPrefab", Resources.Load<GameObject>(CountdownPrefab));
            return root;
        }

        /// <summary>
        /// The end cup: EndLevelSlingshotCup on the root, the slingshot podium (SlingshotPodium,
        /// JumpTrigger, CollisionDisabler and its trigger collider) as its child. A player reaching
        /// the podium is locked in it; merged, the other pulls back and lets go to fire both, and the
        /// jump completes the level.
        /// </summary>
        public static GameObject CreateEndCup(Vector2 position)
        {
            GameObject root = new GameObject("End Level Slingshot Cup");
            root.transform.position = position;
            EndLevelSlingshotCup cup = root.AddComponent<EndLevelSlingshotCup>();
            Serialized.Set(cup, "levelCompleteUiPrefab", Resources.Load<GameObject>(LevelCompletePrefab));
            Serialized.Set(cup, "slingshotSound", Resources.Load<AudioClip>("Audio/Slingshot"));
            Serialized.Set(cup, "loopingTremeloClip", Resources.Load<AudioClip>("Audio/Slingshot Tremelo"));
            Serialized.Set(cup, "chargeUpClip", Resources.Load<AudioClip>("Audio/Slingshot Charge Up"));
            Serialized.Set(cup, "fullyChargedClip", Resources.Load<AudioClip>("Audio/Slingshot Charged"));
            Serialized.Set(cup, "uiFadeTime", 1f);
            Serialized.Set(cup, "pressAnyKeyDelay", 1.5f);
            EmotionEvent emotion = new EmotionEvent();
            emotion.EmotionData = new EmotionData();
            emotion.EmotionData.ExpressionData = Expression("Ecstatic");
            emotion.EmotionData.Priority = EmotionPriority.ExtreamlyHigh;
            emotion.Time = 3f;
            Serialized.Set(cup, "emotion", emotion);

            GameObject podiumObject = NewChild(root, "Slingshot Podium", new Vector2(0f, 0f));
            BoxCollider2D box = podiumObject.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(2f, 2f);
            box.offset = new Vector2(0f, 1f);
            JumpTrigger jump = podiumObject.AddComponent<JumpTrigger>();
            Serialized.Set(jump, "bothPlayers", true);
            Serialized.Set(jump, "jumpVelocity", new Vector2(25f, 25f));
            Serialized.Set(jump, "forceIsolationTime", 1f);
            podiumObject.AddComponent<CollisionDisabler>();
            SlingshotPodium podium = podiumObject.AddComponent<SlingshotPodium>();
            SlingshotController.SlingshotPodiumSettings settings = new SlingshotController.SlingshotPodiumSettings();
            settings.AllowAim = false;
            settings.Direction = SlingshotController.SlingshotPodiumSettings.ShootDirection.Right;
            settings.MinimumSlingshotStrength = 0.2f;
            settings.MinActivateDistance = 3.5f;
            settings.MaxStrengthDistance = 6f;
            settings.ChargeTime = 1f;
            settings.ChainSlingshotStrength = 1f;
            settings.ContractingSlingshotActivateDistance = 1.5f;
            settings.SlingshotContractStrength = 8f;
            Serialized.Set(podium, "slingshotSettings", settings);
            Serialized.Set(podium, "lockDistance", 1f);
            Serialized.Set(podium, "lockPosition", new Vector2(0f, 0.5f));
            return root;
        }
    
        /// <summary>
        /// The scene's IdleEmotionData with the expressions its idle emotions name, so the players'
        /// faces get their idle emotions.
        /// </summary>
        private static GameObject CreateEmotions()
        {
            GameObject go = new GameObject("Emotions");
            IdleEmotionData idle = go.AddComponent<IdleEmotionData>();
            List<ExpressionData> expressions = new List<ExpressionData>();
            foreach (string name in new[] { "Idle", "Happy", "Sad", "Squint", "Trampoline", "Ecstatic", "Content" })
            {
                expressions.Add(Expression(name));
            }
            Serialized.Set(idle, "usedExpressionData", expressions);
            return go;
        }

        /// <summary>An expression asset whose eye and mouth sets share its name.</summary>
        private static ExpressionData Expression(string name)
        {
            ExpressionData expression = ScriptableObject.CreateInstance<ExpressionData>();
            expression.name = name;
            Serialized.Set(expression, "eyeName", name);
            Serialized.Set(expression, "mouthName", name);
            Serialized.Set(expression, "eyeTrackingIntensity", 0.5f);
            Serialized.Set(expression, "mouthTrackingIntensity", 0.5f);
            return expression;
        }
    }
}
