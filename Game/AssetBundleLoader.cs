using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Persistent object that loads the asset bundles a scene needs (the scene's bundle and its
/// parents, see AssetBundleManager) and runs AssetBundleManager's coroutines, which cannot run on
/// their own. A scene that is in no bundle needs nothing.
/// </summary>
public class AssetBundleLoader : MonoBehaviour
{
    private static AssetBundleLoader instance;

    /// <summary>
    /// Created on first use and kept across scene loads.
    /// </summary>
    public static AssetBundleLoader Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject loaderObject = new GameObject();
                loaderObject.name = "AssetBundleLoader";
                DontDestroyOnLoad(loaderObject);
                instance = loaderObject.AddComponent<AssetBundleLoader>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Whether any bundle the scene needs is not loaded yet.
    /// </summary>
    public bool LoadBundleRequired(string sceneName)
    {
        AssetBundleManager.AssetBundleHandler sceneBundle = FindSceneBundle(sceneName);
        if (sceneBundle == null)
        {
            return false;
        }

        return AssetBundleManager.GetDependantBundles(sceneBundle).Any(bundle => !bundle.Loaded);
    }

    /// <summary>
    /// Starts loading every bundle the scene needs that is not loaded yet, and calls onLoaded once
    /// they have all finished (at once when there is nothing to load). unloadUnusedBundles first
    /// unloads every bundle the scene does not need; otherwise only the other worlds' bundles are
    /// unloaded.
    /// </summary>
    public void LoadSceneBundles(string sceneName, Action onLoaded = null, bool unloadUnusedBundles = true)
    {
        AssetBundleManager.AssetBundleHandler sceneBundle = FindSceneBundle(sceneName);
        if (sceneBundle == null)
        {
            if (onLoaded != null)
            {
                onLoaded();
            }
            return;
        }

        List<AssetBundleManager.AssetBundleHandler> required = AssetBundleManager.GetDependantBundles(sceneBundle).ToList();

        if (unloadUnusedBundles)
        {
            foreach (AssetBundleManager.AssetBundleHandler bundle in AssetBundleManager.GetNonDependantBundles(sceneBundle))
            {
                bundle.UnloadBundle();
            }
        }
        else
        {
            // Only the world asset bundle among the required ones has an effect here.
            foreach (AssetBundleManager.AssetBundleHandler bundle in required)
            {
                AssetBundleManager.UnloadOtherWorldBundles(bundle);
            }
        }

        List<AssetBundleManager.AssetBundleHandler> pending = required.Where(bundle => !bundle.Loaded).ToList();
        if (pending.Count == 0)
        {
            if (onLoaded != null)
            {
                onLoaded();
            }
            return;
        }

        // The count is set before any load starts, so a bundle that finishes at once cannot
        // complete the set early.
        int remaining = pending.Count;
        Action bundleFinished = () =>
        {
            remaining--;
            if (remaining == 0 && onLoaded != null)
            {
                onLoaded();
            }
        };

        foreach (AssetBundleManager.AssetBundleHandler bundle in pending)
        {
            // A bundle already loading ignores a second load request, so it only gets the callback.
            if (bundle.Loading)
            {
                bundle.AddLoadCallback(bundleFinished);
            }
            else
            {
                bundle.LoadBundleAsnyc(bundleFinished);
            }
        }
    }

    /// <summary>
    /// Runs one of AssetBundleManager's routines on this persistent object.
    /// </summary>
    public Coroutine StartLoadCoroutine(IEnumerator routine)
    {
        return StartCoroutine(routine);
    }

    private static AssetBundleManager.AssetBundleHandler FindSceneBundle(string sceneName)
    {
        try
        {
            return AssetBundleManager.GetSceneBundle(sceneName);
        }
        catch (InvalidOperationException)
        {
            return null;
        }
    }
}
