/*
 * Fills the seed placeholders on the end-of-level screen with collected-seed icons one after
 * another, each with a sound of rising pitch. Start hides everything for unknown levels or time
 * trials. Otherwise it caches and hides the placeholder images and either runs ActivateAnimation
 * at once or waits for an outside call. After a one-second delay, a coroutine puts one prefab per
 * collected seed into the placeholder chosen by its SeedOrder. AllCollected is broadcast when the
 * count is exactly three.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndLevelCollectablesUI : MonoBehaviour
{
    /// <summary>
    /// gets called if the player has collected all three collectables in a level
    /// </summary>
    public readonly EventBroadcaster AllCollected = new EventBroadcaster();
	[SerializeField]
	[Tooltip("The prefab for the filled seed")]
	private GameObject filledSeedPrefab;

	[SerializeField]
	[Tooltip("The sound to play when spawning a seed")]
	private AudioClip spawnSound;
	[SerializeField]
	[Tooltip("The amount of pitch increase when the spawn sound plays sequentially")]
	private float pitchIncrease;
	[SerializeField]
	[Tooltip("The delay between collected seeds being spawned")]
	private float seedSpawnDelay = 0.2f;

    [SerializeField]
    [Tooltip("Whether to start the animation immediatly or wait to be triggered")]
    private bool startImmediatly = true;

    private List<Image> images = new List<Image>();
	private List<Image> seedPlaceholders = new List<Image>();
	/// <summary>
	/// Raised by pitchIncrease after every spawn and not reset here, so each seed sounds higher
	/// than the last.
	/// </summary>
	private float startingPitch = 1f;

    public void SetOpacity(float opacity)
    {
        foreach(Image i in images)
        {
            Color c = i.color;
            c.a = opacity;
            i.color = c;
        }
    }

    public void ActivateAnimation()
    {
        // Without a LifetimeManager, neither the spawning nor the broadcast is scheduled.
        if(LifetimeManager.Instance != null)
        {
            if(!startImmediatly)
            {
                SetOpacity(1f);
            }

            LifetimeManager.Instance.DelayedCallback(1f, () =>
            {
                StartCoroutine(StartSeedSpawning());
            });


            // This uses the same one-second delay as spawning, so it fires as the first seed
            // appears, not after all of them.
            if (CollectableSeedManager.Instance.CollectedSeeds == 3)
            {
                LifetimeManager.Instance.DelayedCallback(1f, () => 
                {
                    AllCollected.Broadcast();
                });

                Debug.Log("all three activated");
            }
        }
	}

	private void Start()
	{
		if (!SaveSystem.Instance.ValidLevelIndex(SceneUtilities.CurrentSceneName) || PersistantSceneData.Instance.IsTimeTrial)
		{
			foreach (Image i in GetComponentsInChildren<Image>())
				i.enabled = false;
		}
		else
		{
			LoadSeedPlaceholders();

            if (startImmediatly)
            {
                ActivateAnimation();
            }
        }
	}

	private void LoadSeedPlaceholders()
	{
		// Every direct child must carry an Image, and their order sets which placeholder each
		// SeedOrder value fills.
		foreach (Transform child in transform)
		{
			Image i = child.GetComponent<Image>();
			i.enabled = false;
			seedPlaceholders.Add(i);
		}
	}

	IEnumerator StartSeedSpawning()
	{
		// The count is reread at each step, and CollectedSeedsList must hold at least that many
		// entries.
		for (int i = 0; i < CollectableSeedManager.Instance.CollectedSeeds; i++)
		{
			SpawnSeed(CollectableSeedManager.Instance.CollectedSeedsList[i].SeedOrder);
			yield return new WaitForSeconds(seedSpawnDelay);
		}
	}

	private void SpawnSeed(int index)
	{
		GameObject go = Instantiate(filledSeedPrefab);
		RectTransform rt = go.GetComponent<RectTransform>();
		// SeedOrder indexes the child order; for example, SeedOrder 2 fills the third child.
		RectTransform parent = seedPlaceholders[index].GetComponent<RectTransform>();
		rt.SetParent(parent, false);
		// Anchors 0 to 1 with zero offsets stretch the seed to fill its placeholder exactly.
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = Vector2.one;
		rt.offsetMax = Vector2.zero;
		rt.offsetMin = Vector2.zero;
		rt.localPosition = Vector3.zero;
		// Each seed gets a new AudioSource, so overlapping sounds keep their own pitch; with a
		// start of 1 and an increase of 0.1, they play at 1, 1.1 and 1.2.
		AudioSource a = gameObject.AddComponent<AudioSource>();
		a.clip = spawnSound;
		a.spatialBlend = 0;
        a.pitch = startingPitch;
        a.volume = CustomQuality.Instance.EffectsVolume;
        a.Play();
		startingPitch += pitchIncrease;
	}
}
