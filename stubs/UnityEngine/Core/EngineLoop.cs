// Stand-in for the engine's player loop (the stand-in's one addition): frames, object lifetimes, scenes, prefabs, input.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The host and the tests drive the engine through this class: Reset, register scenes and prefabs, set keys, Step.
    /// A frame: time advances 1/60 s (scaled); Start for new components; fixed steps (FixedUpdate, physics,
    /// WaitForFixedUpdate coroutines); Start again; Update; coroutines; LateUpdate; OnGUI (drawing nothing); then
    /// deferred Destroy and scene loads.
    /// </summary>
    public static class EngineLoop
    {
        private static List<GameObject> gameObjects = new List<GameObject>();
        private static List<Component> components = new List<Component>();
        private static List<Component> pendingStart = new List<Component>();
        private static List<Component> pendingAwake = new List<Component>();
        private static int deferAwakeDepth;
        private static int templateDepth;

        private static List<(Object target, double time)> destroyQueue = new List<(Object, double)>();
        private static List<(AsyncOperation operation, int frame, Action before)> operations = new List<(AsyncOperation, int, Action)>();
        private static readonly List<(string name, LoadSceneMode mode, AsyncOperation operation)> sceneQueue = new List<(string, LoadSceneMode, AsyncOperation)>();

        private static readonly List<string> sceneNames = new List<string>();
        private static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        private static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        /// <summary>Folder that Resources.Load reads data files from.</summary>
        public static string ResourcesRoot { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Application.persistentDataPath.</summary>
        public static string PersistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "PersistentData");

        /// <summary>Application.platform.</summary>
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.WindowsPlayer;

        /// <summary>Set at the end of the frame in which Application.Quit was called.</summary>
        public static bool QuitRequested { get; internal set; }

        internal static bool QuitPending;

        /// <summary>Raised at the end of Reset, for other parts of the stand-in that keep static state.</summary>
        internal static event Action AfterReset;

        // ---- the host's API ----

        /// <summary>
        /// Destroys every object (OnDisable/OnDestroy run), clears time, input, coroutines, scenes, prefabs, loaded
        /// resources and PlayerPrefs cache, reseeds Random and sets Platform back to WindowsPlayer. The two paths are kept.
        /// </summary>
        public static void Reset()
        {
            for (int pass = 0; pass < 5; pass++)
            {
                List<GameObject> roots = gameObjects.FindAll(go => !go.isDestroyed && go.transformRef.parentRef == null);
                if (roots.Count == 0)
                {
                    break;
                }
                foreach (GameObject root in roots)
                {
                    DestroyGameObject(root);
                }
            }
            gameObjects = new List<GameObject>();
            components = new List<Component>();
            pendingStart = new List<Component>();
            pendingAwake = new List<Component>();
            deferAwakeDepth = 0;
            templateDepth = 0;
            destroyQueue = new List<(Object, double)>();
            operations = new List<(AsyncOperation, int, Action)>();
            sceneQueue.Clear();
            sceneNames.Clear();
            sceneBuilders.Clear();
            prefabBuilders.Clear();
            prefabs.Clear();
            Coroutines.Clear();
            Time.Reset();
            Input.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            SceneManager.Reset();
            Application.targetFrameRateValue = -1;
            Random.InitState(12345);
            Platform = RuntimePlatform.WindowsPlayer;
            QuitRequested = false;
            QuitPending = false;
            AfterReset?.Invoke();
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        /// <summary>Holds (true) or releases (false) a key from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            Input.SetKey(key, down);
        }

        /// <summary>The key is down in the next frame and up in the one after.</summary>
        public static void Press(KeyCode key)
        {
            Input.Press(key);
        }

        /// <summary>build creates the scene's objects; their Awake/OnEnable run when it returns. Build index = order.</summary>
        public static void RegisterScene(string name, Action build)
        {
            if (!sceneBuilders.ContainsKey(name))
            {
                sceneNames.Add(name);
            }
            sceneBuilders[name] = build;
        }

        /// <summary>build creates a template GameObject (never live) that Resources.Load(resourcesPath) returns.</summary>
        public static void RegisterPrefab(string resourcesPath, Func<GameObject> build)
        {
            prefabBuilders[resourcesPath] = build;
            prefabs.Remove(resourcesPath);
        }

        // ---- the frame ----

        private static void Frame()
        {
            Time.BeginFrame();
            Input.BeginFrame();
            CompleteOperations();
            RunStarts();

            double fixedStep = Time.fixedDeltaTimeValue;
            while (Time.fixedTimeD + fixedStep <= Time.timeD + 1e-9)
            {
                Time.fixedTimeD += fixedStep;
                Time.inFixedStep = true;
                try
                {
                    CallOnAll("FixedUpdate");
                    Physics2D.Step(Time.fixedDeltaTimeValue);
                    Coroutines.FixedStepCount++;
                    Coroutines.Run(true);
                }
                finally
                {
                    Time.inFixedStep = false;
                }
            }

            RunStarts();
            CallOnAll("Update");
            Coroutines.Run(false);
            CallOnAll("LateUpdate");
            // OnGUI runs once per frame here and draws nothing, whereas Unity calls it several
            // times a frame, once for each GUI event such as layout and repaint.
            CallOnAll("OnGUI");
            ProcessDestroyQueue();
            ProcessSceneLoads();
            gameObjects.RemoveAll(go => go.isDestroyed);
            components.RemoveAll(c => c.isDestroyed);
            Input.EndFrame();
            if (QuitPending && !QuitRequested)
            {
                QuitRequested = true;
                SendToAll("OnApplicationQuit", null);
            }
        }

        // A per-frame message to every started, enabled component on an active object.
        private static void CallOnAll(string message)
        {
            foreach (Component component in components.ToArray())
            {
                if (component.isDestroyed || !component.started)
                {
                    continue;
                }
                System.Reflection.MethodInfo method = Messages.Find(component.GetType(), message);
                if (method != null && IsEnabled(component) && component.gameObjectRef.activeInHierarchy)
                {
                    Messages.Invoke(component, method, null);
                }
            }
        }

        // Start for every awoken component that is enabled on an active object, including ones created meanwhile.
        private static void RunStarts()
        {
            for (int pass = 0; pass < 100 && pendingStart.Count > 0; pass++)
            {
                List<Component> batch = pendingStart;
                pendingStart = new List<Component>();
                List<Component> waiting = new List<Component>();
                foreach (Component component in batch)
                {
                    if (component.isDestroyed)
                    {
                        continue;
                    }
                    if (!IsEnabled(component) || !component.gameObjectRef.activeInHierarchy)
                    {
                        waiting.Add(component);
                        continue;
                    }
                    component.started = true;
                    Messages.Call(component, "Start");
                }
                bool created = pendingStart.Count > 0;
                waiting.AddRange(pendingStart);
                pendingStart = waiting;
                if (!created)
                {
                    break;
                }
            }
        }

        private static bool IsEnabled(Component component)
        {
            return !(component is Behaviour behaviour) || behaviour.enabled;
        }

        // ---- objects coming alive ----

        internal static void InitGameObject(GameObject go, Transform transform)
        {
            go.isTemplate = templateDepth > 0;
            transform.gameObjectRef = go;
            go.components.Add(transform);
            go.transformRef = transform;
            if (!go.isTemplate)
            {
                gameObjects.Add(go);
                ComponentAdded(transform);
            }
        }

        internal static void ComponentAdded(Component component)
        {
            GameObject go = component.gameObjectRef;
            if (go.isTemplate)
            {
                return;
            }
            component.registered = true;
            components.Add(component);
            if (deferAwakeDepth > 0)
            {
                component.pendingAwake = true;
                pendingAwake.Add(component);
                return;
            }
            if (go.activeInHierarchy)
            {
                Activate(component);
            }
        }

        internal static void ClonedTreeCreated(List<GameObject> created)
        {
            bool template = templateDepth > 0;
            foreach (GameObject go in created)
            {
                go.isTemplate = template;
                if (template)
                {
                    continue;
                }
                gameObjects.Add(go);
                foreach (Component component in go.components)
                {
                    component.registered = true;
                    components.Add(component);
                    if (deferAwakeDepth > 0)
                    {
                        component.pendingAwake = true;
                        pendingAwake.Add(component);
                    }
                }
            }
            if (template || deferAwakeDepth > 0)
            {
                return;
            }
            foreach (GameObject go in created)
            {
                foreach (Component component in go.components.ToArray())
                {
                    if (!go.activeInHierarchy)
                    {
                        break;
                    }
                    Activate(component);
                }
            }
        }

        // Replaces a GameObject's Transform by a RectTransform with the same values and place in the hierarchy.
        internal static RectTransform MakeRectTransform(GameObject go)
        {
            Transform old = go.transformRef;
            if (old is RectTransform existing)
            {
                return existing;
            }
            RectTransform rect = new RectTransform();
            rect.gameObjectRef = go;
            rect.localPositionValue = old.localPositionValue;
            rect.localRotationValue = old.localRotationValue;
            rect.localScaleValue = old.localScaleValue;
            rect.parentRef = old.parentRef;
            if (old.parentRef != null)
            {
                List<Transform> siblings = old.parentRef.children;
                siblings[siblings.IndexOf(old)] = rect;
            }
            rect.children = old.children;
            foreach (Transform child in rect.children)
            {
                child.parentRef = rect;
            }
            old.children = new List<Transform>();
            old.parentRef = null;
            old.isDestroyed = true;
            go.components[0] = rect;
            go.transformRef = rect;
            ComponentAdded(rect);
            return rect;
        }

        private static void Activate(Component component)
        {
            if (component.isDestroyed || component.pendingAwake || !component.registered)
            {
                return;
            }
            if (!component.awoken)
            {
                component.awoken = true;
                pendingStart.Add(component);
                Messages.Call(component, "Awake");
                if (component.isDestroyed)
                {
                    return;
                }
            }
            if (!component.enableNotified && IsEnabled(component) && component.gameObjectRef.activeInHierarchy)
            {
                component.enableNotified = true;
                Messages.Call(component, "OnEnable");
            }
        }

        private static void Deactivate(Component component)
        {
            if (component.enableNotified)
            {
                component.enableNotified = false;
                Messages.Call(component, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!behaviour.registered || behaviour.pendingAwake || behaviour.isDestroyed)
            {
                return;
            }
            if (!behaviour.enabled)
            {
                Deactivate(behaviour);
            }
            else if (behaviour.gameObjectRef.activeInHierarchy)
            {
                Activate(behaviour);
            }
        }

        /// <summary>go's activeInHierarchy became nowActive: Awake/OnEnable or OnDisable down its subtree.</summary>
        internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
        {
            if (go.isTemplate || go.isDestroyed)
            {
                return;
            }
            foreach (Component component in go.components.ToArray())
            {
                if (nowActive)
                {
                    if (!go.activeInHierarchy)
                    {
                        return;
                    }
                    Activate(component);
                }
                else
                {
                    Deactivate(component);
                    if (component is MonoBehaviour behaviour)
                    {
                        Coroutines.StopAll(behaviour);
                    }
                }
            }
            foreach (Transform child in go.transformRef.children.ToArray())
            {
                if (child.gameObject.activeSelfFlag)
                {
                    HierarchyActiveChanged(child.gameObject, nowActive);
                }
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object target, float delay)
        {
            destroyQueue.Add((target, Time.timeD + delay));
        }

        private static void ProcessDestroyQueue()
        {
            for (int pass = 0; pass < 10 && destroyQueue.Count > 0; pass++)
            {
                List<(Object target, double time)> due = destroyQueue.FindAll(d => d.time <= Time.timeD + 1e-9);
                if (due.Count == 0)
                {
                    return;
                }
                destroyQueue = destroyQueue.FindAll(d => d.time > Time.timeD + 1e-9);
                foreach ((Object target, double time) in due)
                {
                    DestroyNow(target);
                }
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target.isDestroyed)
            {
                return;
            }
            if (target is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (target is Transform transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + transform.name + "'. Destroy the game object instead.");
            }
            else if (target is Component component)
            {
                DestroyComponent(component);
            }
            else
            {
                target.isDestroyed = true;
            }
        }

        private static void DestroyComponent(Component component)
        {
            if (component.registered)
            {
                Deactivate(component);
                if (component.awoken)
                {
                    Messages.Call(component, "OnDestroy");
                }
                if (component is MonoBehaviour behaviour)
                {
                    Coroutines.StopAll(behaviour);
                }
            }
            component.isDestroyed = true;
            List<Component> list = component.gameObjectRef.components;
            int index = list.FindIndex(c => ReferenceEquals(c, component));
            if (index >= 0)
            {
                list.RemoveAt(index);
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree);
            if (!go.isTemplate)
            {
                foreach (GameObject g in tree)
                {
                    foreach (Component component in g.components.ToArray())
                    {
                        Deactivate(component);
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component component in g.components.ToArray())
                    {
                        if (component.awoken && !component.isDestroyed)
                        {
                            Messages.Call(component, "OnDestroy");
                        }
                        if (component is MonoBehaviour behaviour)
                        {
                            Coroutines.StopAll(behaviour);
                        }
                    }
                }
            }
            foreach (GameObject g in tree)
            {
                g.isDestroyed = true;
                foreach (Component component in g.components)
                {
                    component.isDestroyed = true;
                }
            }
            Transform parent = go.transformRef.parentRef;
            if (parent != null)
            {
                parent.RemoveChild(go.transformRef);
                go.transformRef.parentRef = null;
            }
        }

        private static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transformRef.children)
            {
                CollectTree(child.gameObject, tree);
            }
        }

        // ---- queries ----

        /// <summary>Live components of that type (or GameObjects) on active objects, in creation order.</summary>
        internal static IEnumerable<Object> FindLive(Type type)
        {
            if (type == typeof(GameObject))
            {
                for (int i = 0; i < gameObjects.Count; i++)
                {
                    GameObject go = gameObjects[i];
                    if (!go.isDestroyed && go.activeInHierarchy)
                    {
                        yield return go;
                    }
                }
                yield break;
            }
            for (int i = 0; i < components.Count; i++)
            {
                Component component = components[i];
                if (!component.isDestroyed && type.IsInstanceOfType(component) && component.gameObjectRef.activeInHierarchy)
                {
                    yield return component;
                }
            }
        }

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            for (int i = 0; i < gameObjects.Count; i++)
            {
                if (!gameObjects[i].isDestroyed)
                {
                    yield return gameObjects[i];
                }
            }
        }

        /// <summary>A message (with an optional argument) to every live component on an active object.</summary>
        internal static void SendToAll(string message, object argument)
        {
            foreach (Component component in components.ToArray())
            {
                if (!component.isDestroyed && component.awoken && component.gameObjectRef.activeInHierarchy)
                {
                    Messages.Send(component, message, argument);
                }
            }
        }

        // ---- async operations ----

        internal static void CompleteNextFrame(AsyncOperation operation, Action before)
        {
            operations.Add((operation, Time.frameCount + 1, before));
        }

        private static void CompleteOperations()
        {
            List<(AsyncOperation operation, int frame, Action before)> due = operations.FindAll(o => o.frame <= Time.frameCount);
            if (due.Count == 0)
            {
                return;
            }
            operations = operations.FindAll(o => o.frame > Time.frameCount);
            foreach ((AsyncOperation operation, int frame, Action before) in due)
            {
                try
                {
                    before?.Invoke();
                    operation.Complete();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // ---- prefabs ----

        /// <summary>The registered prefab's template (built once), else null: no such prefab.</summary>
        internal static GameObject GetPrefab(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject prefab) && prefab != null)
            {
                return prefab;
            }
            if (!prefabBuilders.ContainsKey(path))
            {
                return null;
            }
            templateDepth++;
            try
            {
                if (prefabBuilders.TryGetValue(path, out Func<GameObject> build))
                {
                    prefab = build();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                templateDepth--;
            }
            prefabs[path] = prefab;
            return prefab;
        }

        // ---- scenes ----

        internal static string SceneName(int buildIndex)
        {
            return buildIndex >= 0 && buildIndex < sceneNames.Count ? sceneNames[buildIndex] : "#" + buildIndex;
        }

        internal static void QueueSceneLoad(string name, LoadSceneMode mode, AsyncOperation operation)
        {
            sceneQueue.Add((name, mode, operation));
        }

        private static void ProcessSceneLoads()
        {
            // Loads asked for while these load wait for the next frame's end.
            int count = sceneQueue.Count;
            for (int i = 0; i < count; i++)
            {
                (string name, LoadSceneMode mode, AsyncOperation operation) = sceneQueue[0];
                sceneQueue.RemoveAt(0);
                LoadScene(name ?? string.Empty, mode, operation);
            }
        }

        private static void LoadScene(string name, LoadSceneMode mode, AsyncOperation operation)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in gameObjects.ToArray())
                {
                    if (!go.isDestroyed && go.transformRef.parentRef == null && !go.keepOnLoad)
                    {
                        DestroyGameObject(go);
                    }
                }
            }
            int buildIndex = sceneNames.IndexOf(name);
            Scene scene = SceneManager.NewScene(name, buildIndex);
            if (mode == LoadSceneMode.Single)
            {
                SceneManager.activeScene = scene;
                Time.levelLoadTimeD = Time.timeD;
            }

            deferAwakeDepth++;
            try
            {
                if (sceneBuilders.TryGetValue(name, out Action build))
                {
                    build();
                }
                else
                {
                    // An unregistered name still yields an empty scene here, after a Single load
                    // has already destroyed the old root objects; Unity logs an error and loads
                    // nothing for a scene missing from the build settings.
                    Debug.LogWarning("Scene '" + name + "' couldn't be loaded because it has not been registered; it is empty.");
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                deferAwakeDepth--;
            }
            if (deferAwakeDepth == 0)
            {
                AwakePending();
            }

            SceneManager.RaiseSceneLoaded(scene, mode);
            SendToAll("OnLevelWasLoaded", buildIndex);
            operation?.Complete();
        }

        // Awake/OnEnable for the objects a scene builder created, in creation order.
        private static void AwakePending()
        {
            List<Component> list = pendingAwake;
            pendingAwake = new List<Component>();
            foreach (Component component in list)
            {
                component.pendingAwake = false;
            }
            foreach (Component component in list)
            {
                if (!component.isDestroyed && component.gameObjectRef.activeInHierarchy)
                {
                    Activate(component);
                }
            }
        }
    }
}
