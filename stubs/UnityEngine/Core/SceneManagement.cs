// Stand-in for UnityEngine.SceneManagement: scenes are host-registered builders, loaded at the end of the frame.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene
    {
        internal int handle;
        internal string sceneName;
        internal int index;

        public string name
        {
            get { return sceneName ?? string.Empty; }
        }

        /// <summary>The order in which the scene was registered with EngineLoop, or -1.</summary>
        public int buildIndex
        {
            get { return handle == 0 ? -1 : index; }
        }

        public bool isLoaded
        {
            // Only the active scene counts as loaded in this stub; in Unity a scene that was
            // loaded additively also reports isLoaded as true.
            get { return handle != 0 && SceneManager.activeScene.handle == handle; }
        }

        public bool IsValid()
        {
            return handle != 0;
        }

        /// <summary>For the active scene: the live root objects not kept by DontDestroyOnLoad.</summary>
        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            // Any scene other than the active one gives an empty array here, unlike Unity, which
            // gives the root objects of any loaded scene.
            if (handle == SceneManager.activeScene.handle)
            {
                foreach (GameObject go in EngineLoop.LiveGameObjects())
                {
                    if (go.transform.parent == null && !go.keepOnLoad)
                    {
                        roots.Add(go);
                    }
                }
            }
            return roots.ToArray();
        }
    }

    public class SceneManager
    {
        internal static Scene activeScene;
        private static int nextHandle;

        /// <summary>Raised after a loaded scene's objects got Awake and OnEnable.</summary>
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void Reset()
        {
            sceneLoaded = null;
            activeScene = default(Scene);
        }

        internal static Scene NewScene(string name, int buildIndex)
        {
            Scene scene;
            scene.handle = ++nextHandle;
            scene.sceneName = name;
            scene.index = buildIndex;
            return scene;
        }

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            UnityAction<Scene, LoadSceneMode> handlers = sceneLoaded;
            if (handlers == null)
            {
                return;
            }
            foreach (UnityAction<Scene, LoadSceneMode> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(scene, mode);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        public static Scene GetActiveScene()
        {
            return activeScene;
        }

        /// <summary>The scene loads at the end of the current frame.</summary>
        public static void LoadScene(string sceneName)
        {
            EngineLoop.QueueSceneLoad(sceneName, LoadSceneMode.Single, null);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            EngineLoop.QueueSceneLoad(sceneName, mode, null);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            EngineLoop.QueueSceneLoad(EngineLoop.SceneName(sceneBuildIndex), LoadSceneMode.Single, null);
        }
    }
}
