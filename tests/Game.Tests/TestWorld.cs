using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts each test on a fresh engine with its own empty data folder and the build's prefabs.
/// </summary>
public static class TestWorld
{
    public static string Fresh()
    {
        EngineLoop.Reset();
        Host.Prefabs.RegisterAll();
        string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        EngineLoop.PersistentDataPath = folder;
        return folder;
    }
}
