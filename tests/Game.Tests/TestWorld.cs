using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts each test on a fresh engine with its own empty data folder.
/// </summary>
public static class TestWorld
{
    public static string Fresh()
    {
        EngineLoop.Reset();
        string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        EngineLoop.PersistentDataPath = folder;
        return folder;
    }
}
