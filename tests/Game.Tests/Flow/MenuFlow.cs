using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Game.Tests.Flow
{
    /// <summary>
    /// The host's scenes, loaded and driven as a player would: the main menu up to its buttons.
    /// </summary>
    static class MenuFlow
    {
        /// <summary>A fresh world with every scene registered and the main menu loaded.</summary>
        public static void StartAtMainMenu()
        {
            TestWorld.Fresh();
            LoadMainMenu();
        }

        /// <summary>The engine restarted on the same data folder, every scene registered, the main menu loaded.</summary>
        public static void LoadMainMenu()
        {
            EngineLoop.Reset();
            HostScenes.RegisterAll();
            SceneManager.LoadScene("Main Menu");
            EngineLoop.Step(2);
        }

        /// <summary>Any key, then the title animation and the buttons' fade-in.</summary>
        public static void PastTitle()
        {
            EngineLoop.Press(KeyCode.Space);
            EngineLoop.Step(90);
        }

        /// <summary>Past the title, Play: the save slots.</summary>
        public static void OpenSaveSlots()
        {
            PastTitle();
            Press(KeyCode.Return);
        }

        public static string ActiveScene()
        {
            return SceneManager.GetActiveScene().name;
        }

        /// <summary>Files written on a worker thread (SaveSystem.Save): the text once it satisfies done.</summary>
        public static string WaitForFile(string name, System.Func<string, bool> done)
        {
            string path = System.IO.Path.Combine(Application.persistentDataPath, name);
            for (int i = 0; i < 300; i++)
            {
                try
                {
                    string text = System.IO.File.ReadAllText(path);
                    if (done(text))
                    {
                        return text;
                    }
                }
                catch (System.Exception)
                {
                }
                System.Threading.Thread.Sleep(10);
            }
            throw new System.TimeoutException(path);
        }

        public static void Press(KeyCode key, int frames = 2)
        {
            EngineLoop.Press(key);
            EngineLoop.Step(frames);
        }

        public static string Selected()
        {
            GameObject selected = EventSystem.current.currentSelectedGameObject;
            return selected == null ? null : selected.name;
        }

        /// <summary>Any live object by name, active or not.</summary>
        public static GameObject Find(string name)
        {
            return Object.FindObjectsOfType<Transform>().Select(t => t.root).Distinct()
                .Select(root => FindIn(root, name)).FirstOrDefault(t => t != null)?.gameObject;
        }

        private static Transform FindIn(Transform parent, string name)
        {
            if (parent.name == name)
            {
                return parent;
            }
            foreach (Transform child in parent)
            {
                Transform found = FindIn(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
