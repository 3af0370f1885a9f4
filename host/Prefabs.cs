using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// The prefabs that the game loads by Resources path, registered with the engine stand-in.
    /// </summary>
    public static class Prefabs
    {
        public static void RegisterAll()
        {
            EngineLoop.RegisterPrefab("InControlManager", InControlManager);
            EngineLoop.RegisterPrefab("Prefabs/Popup Message Canvas", PopupMessageCanvas);
            EngineLoop.RegisterPrefab(OverworldScenes.LevelSelectorPrefab, OverworldScenes.LevelSelector);
            EngineLoop.RegisterPrefab(OverworldScenes.TimeTrialUnlockedPrefab, OverworldScenes.TimeTrialUnlockedPopup);
            EngineLoop.RegisterPrefab(OverworldScenes.MiniLevelUnlockedPrefab, OverworldScenes.MiniLevelUnlockedPopup);
            EngineLoop.RegisterPrefab(OverworldScenes.CollectablesUnlockedPrefab, OverworldScenes.ShootingSeeds);
            EngineLoop.RegisterPrefab(OverworldScenes.SeedExplosionPrefab, OverworldScenes.SeedExplosion);
        }

        /// <summary>InControl's manager object, which InputHandler instantiates and keeps across scene loads.</summary>
        public static GameObject InControlManager()
        {
            GameObject manager = Object("InControlManager");
            manager.AddComponent<InControl.InControlManager>();
            return manager;
        }

        /// <summary>A canvas with PopupMessage, a background Image and the message Text.</summary>
        public static GameObject PopupMessageCanvas()
        {
            GameObject canvas = Object("Popup Message Canvas");
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<PopupMessage>();
            GameObject background = Object("Background", canvas.transform, 0f, 200f);
            background.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.6f);
            Label("Text", background.transform, string.Empty);
            return canvas;
        }
    }
}
