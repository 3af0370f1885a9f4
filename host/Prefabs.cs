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
            EngineLoop.RegisterPrefab(SwitchDisconnectedControllerCanvasPrefab, SwitchDisconnectedControllerCanvas);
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

        public const string SwitchDisconnectedControllerCanvasPrefab = "Switch Disconnected Controller Canvas";

        /// <summary>
        /// The popup that asks for pads again when a Switch pad is lost: a canvas whose first child
        /// carries SwitchControllerSelector (with its pad sprites and the canvas's "Background"
        /// image) over "Controller Selector" and its three boxes. It has no "Player Selector", so
        /// the selector goes straight to choosing pads and removes the canvas once done.
        /// </summary>
        public static GameObject SwitchDisconnectedControllerCanvas()
        {
            GameObject canvas = Object("Switch Disconnected Controller Canvas");
            canvas.AddComponent<Canvas>();
            SwitchControllerSelector selector = Object<SwitchControllerSelector>("Switch Controller Selector", canvas.transform);
            GameObject background = Object("Background", canvas.transform);
            background.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.6f);
            GameObject boxes = Object("Controller Selector", selector.transform);
            SwitchControllerBox("Player One Controller", boxes.transform, -300f);
            SwitchControllerBox("Player Two Controller", boxes.transform, 300f);
            SwitchControllerBox("Single Player Controller", boxes.transform, 0f);
            string[] sprites = { "leftJoyCon", "rightJoyCon", "duelJoyCon", "duelJoyConMissingRight", "duelJoyConMissingLeft", "proController", "handheld" };
            foreach (string sprite in sprites)
            {
                Serialized.Set(selector, sprite, Resources.Load<Sprite>("Switch/" + sprite));
            }
            Serialized.Set(selector, "background", background);
            return canvas;
        }

        /// <summary>One pad's box: the panel and the pad's image, "Ready", "Info" with its error cross, the error text.</summary>
        private static void SwitchControllerBox(string name, Transform parent, float x)
        {
            GameObject box = Object(name, parent, x);
            Image panel = Object<Image>("Controller Panel", box.transform);
            Object<Image>("Image", panel.transform);
            Object("Ready", box.transform, 0f, -150f);
            GameObject info = Object("Info", box.transform);
            Object<Image>("Error", info.transform);
            Label("Error", box.transform, string.Empty, 0f, -200f);
        }
    }
}
