/*
 * Keeps one static handler per asset bundle in the streaming assets folder and links the handlers
 * into parent chains, so any bundle resolves to the full list of bundles it depends on. The static
 * constructor builds the handlers, sets each parent and fills the lookup array before any member
 * is used. GetSceneBundle maps a scene name to its handler, GetDependantBundles walks from a
 * handler up to the root, and GetNonDependantBundles returns the rest. Each handler loads
 * asynchronously through AssetBundleLoader coroutines, tracks progress and runs its queued
 * callbacks when the load ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

public class AssetBundleManager
{

	public static AssetBundleHandler MainMenuAssets;
	public static AssetBundleHandler MainMenuScenes;

	public static AssetBundleHandler OverworldAssets;
	public static AssetBundleHandler OverworldScenes;
	public static AssetBundleHandler CommonWorldAssets;

	public static AssetBundleHandler PuttopolisScene;
	public static AssetBundleHandler PuttopolisAssets;

	public static AssetBundleHandler World1Assets;
	public static AssetBundleHandler World1Scenes;

	public static AssetBundleHandler World2Assets;
	public static AssetBundleHandler World2Scenes;

	public static AssetBundleHandler World3Assets;
	public static AssetBundleHandler World3Scenes;

	private static AssetBundleHandler[] handlers;

	static AssetBundleManager()
	{
		//Initialise the asset bundles
		MainMenuAssets = new AssetBundleHandler("MainMenuAssets");
		MainMenuScenes = new AssetBundleHandler("MainMenuScenes", "Main Menu", "Credits", "LoadingTransitionScene");

		OverworldAssets = new AssetBundleHandler("OverworldAssets");
		OverworldScenes = new AssetBundleHandler("OverworldScenes", "Overworld", "Mini Level Overworld", "OverworldCutscene");

		CommonWorldAssets = new AssetBundleHandler("CommonWorldAssets");

		PuttopolisScene = new AssetBundleHandler("PuttopolisScene", "Puttopolis", "Loading Scene", "PuttopolisCutscenes");
		PuttopolisAssets = new AssetBundleHandler("PuttopolisAssets");

		World1Assets = new AssetBundleHandler("World1Assets");
		World1Scenes = new AssetBundleHandler("World1Scenes", World.World1);

		World2Assets = new AssetBundleHandler("World2Assets");
		World2Scenes = new AssetBundleHandler("World2Scenes", World.World2);

		World3Assets = new AssetBundleHandler("World3Assets");
		World3Scenes = new AssetBundleHandler("World3Scenes", World.World3);

		// Set parent dependacies
		MainMenuScenes.SetParent(MainMenuAssets);
		OverworldAssets.SetParent(MainMenuAssets);

		OverworldScenes.SetParent(OverworldAssets);
		CommonWorldAssets.SetParent(OverworldAssets);

		PuttopolisAssets.SetParent(CommonWorldAssets);
		PuttopolisScene.SetParent(PuttopolisAssets);

		// Each world chain climbs to the root: World1Scenes, then World1Assets, CommonWorldAssets,
		// OverworldAssets and MainMenuAssets, whose Parent stays null.
		World1Assets.SetParent(CommonWorldAssets);
		World1Scenes.SetParent(World1Assets);

		World2Assets.SetParent(CommonWorldAssets);
		World2Scenes.SetParent(World2Assets);

		World3Assets.SetParent(CommonWorldAssets);
		World3Scenes.SetParent(World3Assets);


		// Add the handlers to the list
		handlers = new AssetBundleHandler[]
		{
			MainMenuAssets, MainMenuScenes,
			OverworldAssets, OverworldScenes, CommonWorldAssets,
			PuttopolisScene,
			World1Assets, World1Scenes,
			World2Assets, World2Scenes,
			World3Assets, World3Scenes
		};
	}

	/// <summary>
	/// Unloads any world bundles if they are loaded and not currently loading
	/// </summary>
	/// <param name="currentWorldBundle"></param>
	public static void UnloadOtherWorldBundles(AssetBundleHandler currentWorldBundle)
	{
		// Only the three world Assets handlers are recognised; any other handler, a world Scenes
		// handler included, returns without unloading anything.
		AssetBundleHandler[] toUnload;
		if (currentWorldBundle == World1Assets)
		{
			toUnload = new AssetBundleHandler[] { World2Assets, World3Assets };
		}
		else if (currentWorldBundle == World2Assets)
		{
			toUnload = new AssetBundleHandler[] { World1Assets, World3Assets };
		}
		else if (currentWorldBundle == World3Assets)
		{
			toUnload = new AssetBundleHandler[] { World1Assets, World2Assets };
		}
		else
		{
			//This is not a world bundle
			return;
		}

		foreach (AssetBundleHandler bundle in toUnload)
		{
			// A bundle still mid-load is left alone and stays loaded once its load finishes.
			if (!bundle.Loading && bundle.Loaded)
			{
				bundle.UnloadBundle();
			}
		}
	}

	/// <summary>
	/// Gets bundles that are not needels for this child's dependacies
	/// </summary>
	/// <param name="child"></param>
	/// <returns></returns>
	public static IEnumerable<AssetBundleHandler> GetNonDependantBundles(AssetBundleHandler child)
	{
		// Materialised once so the parent chain is not walked again for every handler. For
		// World1Scenes the required set is World1Scenes, World1Assets, CommonWorldAssets,
		// OverworldAssets and MainMenuAssets, leaving MainMenuScenes, OverworldScenes,
		// PuttopolisScene and the four World2 and World3 handlers.
		var required = GetDependantBundles(child).ToArray();
		return handlers.Where(h => !required.Any(b => h == b));
	}

	/// <summary>
	/// Gets the bundles that are required for the given child. For example: when given a lower level child it will give a range of parents and then itself
	/// </summary>
	/// <param name="child"></param>
	/// <returns></returns>
	public static IEnumerable<AssetBundleHandler> GetDependantBundles(AssetBundleHandler child)
	{
		// Yields the child first and then each ancestor, nearest first; nothing is walked until
		// the result is enumerated, and the Parent chain must end in null or the loop never
		// finishes.
		yield return child;

		while (child.Parent != null)
		{
			yield return child.Parent;
			child = child.Parent;
		}
	}

	/// <summary>
	/// Gets the asset bundle that contains the given scene name
	/// </summary>
	/// <param name="sceneName"></param>
	/// <returns></returns>
	public static AssetBundleManager.AssetBundleHandler GetSceneBundle(string sceneName)
	{
		// Exact, case-sensitive name match over the handlers array; handlers built without scene
		// names have an empty list and never match, and the first match in array order wins.
		var bundle = handlers.FirstOrDefault(h => h.Scenes.Any(s => s == sceneName));
		if (bundle == null)
		{
			throw new InvalidOperationException("Could not find scene bundle with scene name: " + sceneName);
		}

		return bundle;
	}

	public class AssetBundleHandler
	{
		private List<Action> onLoadedCallbacks = new List<Action>();

		private string bundleName;
		private List<string> scenes;

		private AssetBundleCreateRequest createRequest;

		public AssetBundleHandler(string bundleName, params string[] scenes)
		{
			// The name is lower-cased and suffixed, so "World1Scenes" becomes the file
			// world1scenes.assetBundle.
			this.bundleName = bundleName.ToLower() + ".assetBundle";
			this.scenes = new List<string>(scenes);
		}

		public AssetBundleHandler(string bundleName, World world)
		{
			this.bundleName = bundleName.ToLower() + ".assetBundle";
			this.scenes = new List<string>();

			// Builds numbered level names plus one fewer mini levels: World1 gives "1.1" to "1.10"
			// and "1.1 Mini Level" to "1.9 Mini Level", 19 names; World2 has 8 levels and 7 mini
			// levels, 15 names.
			int levelCount = 10;
			if (world == World.World2)
			{
				levelCount = 8;
			}

			string prefix;
			switch (world)
			{
				case World.World1:
					prefix = "1.";
					break;
				case World.World2:
					prefix = "2.";
					break;
				case World.World3:
				// Any world value other than World1 or World2 uses the "3." prefix.
				default:
					prefix = "3.";
					break;
			}

			for (int levelIndex = 1; levelIndex <= levelCount; levelIndex++)
			{
				this.scenes.Add(prefix + levelIndex.ToString());
			}

			for (int levelIndex = 1; levelIndex <= levelCount - 1; levelIndex++)
			{
				this.scenes.Add(prefix + levelIndex.ToString() + " Mini Level");
			}
		}

		public AssetBundle Bundle { get; private set; }

		public string BundlePath
		{
			get
			{
				string basePath = Application.streamingAssetsPath;
				return Path.Combine(basePath, bundleName);
			}
		}

		public bool Loaded { get; private set; }

		public bool Loading { get; private set; }

		public float LoadedAmount { get; private set; }

		public AssetBundleHandler Parent { get; private set; }

		/// <summary>
		/// True for every handler built with at least one scene name, the three world Scenes
		/// handlers included.
		/// </summary>
		public bool SceneBundle => scenes.Count > 0;

		public IEnumerable<string> Scenes => scenes;

		public void SetParent(AssetBundleHandler parent)
		{
			this.Parent = parent;
		}

		public void LoadBundleAsnyc(Action OnComplete)
		{
			// When already loading or loaded this returns without storing or calling OnComplete;
			// AddLoadCallback can queue a callback for a load still in progress.
			if (Loading || Loaded)
			{
				return;
			}

			AddLoadCallback(OnComplete);

			AssetBundleLoader.Instance.StartLoadCoroutine(LoadBundleAsyncRoutine());
		}

		public void AddLoadCallback(Action OnComplete)
		{
			if (OnComplete != null)
			{
				onLoadedCallbacks.Add(OnComplete);
			}
		}

		public void UnloadBundle()
		{
			if (Loaded && !Loading)
			{
				// Passing false frees the bundle itself but leaves objects already loaded from it
				// in memory.
				Bundle.Unload(false);
				Bundle = null;
				Loaded = false;
				Debug.Log(this.bundleName + " unloaded");
			}
		}

		private IEnumerator LoadBundleAsyncRoutine()
		{
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();

			Debug.Log("started loading asset bundle: " + this.bundleName + " from '" + this.BundlePath + "'");

			// Loading stays true from here until the request finishes, which makes LoadBundleAsnyc
			// and UnloadBundle ignore this handler meanwhile.
			this.Loading = true;
			this.createRequest = AssetBundle.LoadFromFileAsync(this.BundlePath);

			//Keep track of the progress of loading the bundle
			AssetBundleLoader.Instance.StartLoadCoroutine(CheckProgressRoutine());

			yield return createRequest;

			this.Loading = false;
			this.Bundle = createRequest.assetBundle;

			// A failed load leaves Loaded false and Bundle null, yet the callbacks below still
			// run, so a callback tells success from failure only by reading Loaded or Bundle.
			if (this.Bundle == null)
			{
				Debug.LogError("Failed to load asset bundle: " + bundleName);
			}
			else
			{
				this.Loaded = true;

				stopwatch.Stop();
				Debug.Log(bundleName + " loaded (" + stopwatch.ElapsedMilliseconds + " ms)");
			}

			foreach (Action onLoaded in onLoadedCallbacks)
			{
				onLoaded();
			}
			// Clearing after the loop makes each queued callback run once, for the load it was
			// queued on.
			onLoadedCallbacks.Clear();
		}

		IEnumerator CheckProgressRoutine()
		{
			// Polls the request every 0.1 seconds while the bundle is not loaded, then sets
			// LoadedAmount to exactly 1 once Loaded turns true.
			while (!this.Loaded)
			{
				this.LoadedAmount = createRequest.progress;

				yield return new WaitForSeconds(0.1f);
			}

			this.LoadedAmount = 1;
		}
	}
}
