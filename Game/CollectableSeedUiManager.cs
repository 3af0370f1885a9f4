/*
 * Shows a row of seed slots that fades in when a seed is collected or lost and fades out again.
 * The base image and every filled-seed image share one opacity through SetOpacity. Child images
 * act as slot placeholders indexed by SeedOrder. Each collection instantiates a filled seed under
 * its slot and pushes it on a stack; each SeedLost pops the newest, matching the manager, which
 * takes back only its latest seed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CollectableSeedUiManager : MonoBehaviour {
    [SerializeField]
    [Tooltip("The prefab for the filled seed")]
    private GameObject filledSeedPrefab;
    [SerializeField]
    [Tooltip("The time it takes for the ui to fade in and out")]
    private float FadeInTime = 0.2f;
    [SerializeField]
    [Tooltip("The time the ui remains on screen after a seed is collected")]
    private float HoverTime = 2;

    private List<Image> seedImages = new List<Image>();
    private List<Image> seedPlaceholders = new List<Image>();
    private Stack<GameObject> filledSeeds = new Stack<GameObject>();
    private Coroutine showUiCoroutine;
    public readonly EventBroadcaster AllCollected = new EventBroadcaster();

	private void Start () {
        var canvas = transform.parent.GetComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = Camera.main;
        canvas.sortingLayerName = "UI";

        // seedImages[0] is always the base image, which LostSeedRoutine reads for the current
        // opacity.
        seedImages.Add(GetComponent<Image>());
        SetOpacity(0);
        LoadSeedPlaceholders();
        CollectableSeedManager.Instance.SeedCollected.AddListener((object data) => {
            var seed = (CollectableSeed)data;
            showUiCoroutine = StartCoroutine(NewSeedCollectedRoutine(seed.SeedOrder));
            // Three collected seeds is treated as the full set.
            if (CollectableSeedManager.Instance.CollectedSeeds == 3) {
                AllCollected?.Broadcast(null);
            }
        });
        CollectableSeedManager.Instance.SeedLost.AddListener(() => {
            // showUiCoroutine is set back to null when a routine finishes, so only a running one
            // is stopped; the UI is then hidden and the lost-seed fade starts from zero.
            if (showUiCoroutine != null) {
                StopCoroutine(showUiCoroutine);
                showUiCoroutine = null;
                SetOpacity(0);
            }
            if (filledSeeds.Count > 0) {
                var seedObject = filledSeeds.Pop();
                var seed = seedObject.GetComponent<Image>();
                showUiCoroutine = StartCoroutine(LostSeedRoutine(seed));
            }
        });
	}

    private void LoadSeedPlaceholders() {
        foreach (Transform t in transform) {
            var image = t.GetComponent<Image>();
            // Disabling only the Image component hides the empty slot graphic, while filled seeds
            // parented under it still draw.
            image.enabled = false;
            seedPlaceholders.Add(image);
        }
    }

    private IEnumerator NewSeedCollectedRoutine(int index) {
        //fade in ui
        float startTime = Time.time;
        float endTime = startTime + FadeInTime;
        while (Time.time < endTime) {
            // Rises from 0 to 1 over FadeInTime; with 0.2 seconds, opacity is 0.5 after 0.1
            // seconds.
            SetOpacity(Mathf.InverseLerp(startTime, endTime, Time.time));
            yield return null;
        }
        SetOpacity(1);
        //create new filled in seed ui element
        var filledSeed = Instantiate(filledSeedPrefab);
        // Added to seedImages so later fades apply to it along with the base image.
        seedImages.Add(filledSeed.GetComponent<Image>());
        var rectTransform = filledSeed.GetComponent<RectTransform>();
        var parentTransform = seedPlaceholders[index].GetComponent<RectTransform>();
        rectTransform.SetParent(parentTransform);
        rectTransform.anchorMin = parentTransform.anchorMin;
        rectTransform.anchorMax = parentTransform.anchorMax;
        rectTransform.localPosition = Vector3.zero;
        filledSeeds.Push(filledSeed);
        //wait for hover time
        yield return new WaitForSeconds(HoverTime);
        //fade out ui
        startTime = Time.time;
        endTime = startTime + FadeInTime;
        while (Time.time < endTime) {
            // Swapped bounds make the value fall from 1 to 0 over the same interval.
            SetOpacity(Mathf.InverseLerp(endTime, startTime, Time.time));
            yield return null;
        }
        SetOpacity(0);
        showUiCoroutine = null;
    }

    private IEnumerator LostSeedRoutine(Image seedImage) {
        //fade in ui
        float startTime = Time.time;
        float endTime = startTime + FadeInTime;
        float startOpacity = seedImages[0].color.a; //use the base image's current opacity as the starting opacity in case the ui is mid fade
        while (Time.time < endTime) {
            float amount = Mathf.InverseLerp(startTime, endTime, Time.time);
            SetOpacity(Mathf.Lerp(startOpacity, 1, amount));
            yield return null;
        }
        SetOpacity(1);
        //fade out seed
        startTime = Time.time;
        endTime = startTime + HoverTime / 2f;
        while (Time.time < endTime) {
            var color = seedImage.color;
            // The lost seed alone fades to transparent over half of HoverTime, one second with the
            // default of 2, while the rest of the UI stays fully visible.
            color.a = Mathf.InverseLerp(endTime, startTime, Time.time);
            seedImage.color = color;
            yield return null;
        }
        // Removing it first keeps the following UI fade-out, and any later SetOpacity call, from
        // touching its alpha, so it stays invisible until destroyed.
        seedImages.Remove(seedImage);
        //fade out ui
        startTime = Time.time;
        endTime = startTime + FadeInTime;
        while (Time.time < endTime) {
            SetOpacity(Mathf.InverseLerp(endTime, startTime, Time.time));
            yield return null;
        }
        SetOpacity(0);
        Destroy(seedImage.gameObject);
        showUiCoroutine = null;
    }

    private void SetOpacity(float opacity) {
        foreach (var image in seedImages) {
            var color = image.color;
            color.a = opacity;
            image.color = color;
        }
    }
}
