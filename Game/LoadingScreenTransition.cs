/*
 * Switches to a target scene and shows a loading screen first when that scene's asset bundles
 * still need loading. LoadSceneTransition stores the target in a static field. On the loading
 * screen, Start reads that field, starts the bundle load with a callback that opens the target
 * scene, and picks the world artwork. Update then shows the progress and spins the player sprite.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScreenTransition : MonoBehaviour
{
	private static string nextSceneName;

	private const float PlayerRotationSpeed = -100;

	[SerializeField]
	Text loadingText;
	[SerializeField]
	Transform playerRotation;

	[SerializeField]
	Sprite world1Players;
	[SerializeField]
	Sprite world2Players;
	[SerializeField]
	Sprite world3Players;

	[SerializeField]
	GameObject world1Text;
	[SerializeField]
	GameObject world2Text;
	[SerializeField]
	GameObject world3Text;

	AssetBundleManager.AssetBundleHandler bundle;

	public static void LoadSceneTransition(string sceneName)
	{
		nextSceneName = sceneName;
		if (AssetBundleLoader.Instance.LoadBundleRequired(sceneName))
		{
			SceneUtilities.LoadNewScene(0, 0.1f, "Loading Scene", false, false);
		}
		else
		{
			SceneUtilities.LoadNewScene(0, 0.5f, sceneName, true, false);
		}
	}

	private void Start()
	{
		AssetBundleLoader.Instance.LoadSceneBundles(nextSceneName, () =>
		{
			SceneUtilities.LoadNewScene(0, 0.5f, nextSceneName, true, true);
		}, false);

		// The first character picks the world, e.g. "2.5 Mini Level" gives 2; anything other than
		// 1 or 2 shows World 3, a non-digit (as in "Puttopolis") included.
		int newLevel;
		int.TryParse(nextSceneName.Substring(0, 1), out newLevel);
		if (newLevel == 1)
		{
			InitWorld(AssetBundleManager.World1Assets, world1Players, world1Text);
		}
		else if (newLevel == 2)
		{
			InitWorld(AssetBundleManager.World2Assets, world2Players, world2Text);
		}
		else
		{
			InitWorld(AssetBundleManager.World3Assets, world3Players, world3Text);
		}
	}

	private void InitWorld(AssetBundleManager.AssetBundleHandler loadingBundle, Sprite playerSprite, GameObject worldText)
	{
		this.bundle = loadingBundle;

		// Expects the first child of playerRotation to carry a SpriteRenderer; Update rotates that
		// same child.
		SpriteRenderer playerRenderer = playerRotation.GetChild(0).GetComponent<SpriteRenderer>();
		playerRenderer.sprite = playerSprite;

		// Hiding all three first leaves only the chosen world's text active.
		world1Text.SetActive(false);
		world2Text.SetActive(false);
		world3Text.SetActive(false);
		worldText.SetActive(true);
	}

	private void Update()
	{
		// Progress follows the chosen world's Assets handler and counts 0.9 as complete: a
		// LoadedAmount of 0.45 gives 0.5 and shows 50%, and anything from 0.9 up shows 100%.
		float progress = Mathf.InverseLerp(0, 0.9f, bundle.LoadedAmount);
		loadingText.text = Mathf.Max(0, Mathf.CeilToInt(progress * 100)).ToString() + "%";

		// Turns -100 degrees per second about z, scaled by frame time so the speed does not depend
		// on frame rate.
		playerRotation.GetChild(0).Rotate(new Vector3(0, 0, Time.deltaTime * PlayerRotationSpeed));
	}
}
