using UnityEngine;

/// <summary>
/// Container class for constants used across the game
/// </summary>
public class GameConstants
{
    /// <summary>
    /// If true, unity's addressable asset manager will unload any world asset bundles after level replay. Disable if experiencing memory/GC issues with world asset bundles
    /// </summary>
    public const bool UnloadUnusedWorldAssetBundles = false;
}
