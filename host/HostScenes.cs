using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The build's scene list and the prefabs it loads by Resources path: registers a builder for
    /// every scene the game's flow loads. Program calls it once; tests call it after EngineLoop.Reset.
    /// </summary>
    public static class HostScenes
    {
        public static void RegisterAll()
        {
            EngineLoop.RegisterScene("Main Menu", MenuScenes.MainMenu);
            EngineLoop.RegisterScene("Loading Scene", MenuScenes.LoadingScene);
            EngineLoop.RegisterScene("Overworld", OverworldScenes.Overworld);
            EngineLoop.RegisterScene("Mini Level Overworld", OverworldScenes.MiniLevelOverworld);
            EngineLoop.RegisterScene("Credits", MenuScenes.Credits);
            EngineLoop.RegisterScene("PuttopolisCutscenes", MenuScenes.PuttopolisCutscenes);
            foreach (string name in LevelNames())
            {
                string level = name;
                EngineLoop.RegisterScene(level, () => LevelScene.Build(level));
            }
            EngineLoop.RegisterScene(LevelScene.Puttopolis, () => LevelScene.Build(LevelScene.Puttopolis));
            Prefabs.RegisterAll();

            // The project's quality settings: the antialiasing the options menu offers (8x/4x/2x).
            QualitySettings.antiAliasing = 2;
        }

        /// <summary>
        /// Every level scene of the three worlds ("1.1" ... "3.10" and their "n.m Mini Level"),
        /// as the worlds' asset bundles list them, that the level builder can build.
        /// </summary>
        public static IEnumerable<string> LevelNames()
        {
            AssetBundleManager.AssetBundleHandler[] worlds =
            {
                AssetBundleManager.World1Scenes, AssetBundleManager.World2Scenes, AssetBundleManager.World3Scenes
            };
            foreach (AssetBundleManager.AssetBundleHandler world in worlds)
            {
                foreach (string name in world.Scenes)
                {
                    if (LevelScene.IsLevelName(name))
                    {
                        yield return name;
                    }
                }
            }
        }
    }
}
