/*
 * Picks one of three home cutscenes from the level index the player last left, sets the matching
 * animator trigger, and preloads the next scene's bundles. It then adds an end listener that loads
 * that scene, or the credits for the third group, once the animation finishes. Without a stored
 * index it logs an error and returns to the overworld.
 */
using UnityEngine;

/// <summary>
/// Checks with origination level to determine which puttopolis cutscene to play
/// </summary>
[RequireComponent(typeof(Animator))]
public class PuttopolisCutscene : MonoBehaviour
{
    /// <summary>
    /// The animator
    /// </summary>
    private Animator animator;

    /// <summary>
    /// Run when the component is created
    /// </summary>
    private void Start()
    {
        animator = GetComponent<Animator>();

        var lastLevelIndex = PersistantSceneData.Instance.LastLevelIndex;

        // Returning here skips all triggers and listeners, since everything below needs the index.
        if (!lastLevelIndex.HasValue)
        {
            Debug.LogError("Puttopolis cutscene loaded but hasn't come from world level");
            SceneUtilities.LoadNewScene(0, 0, "Overworld");
            return;
        }

        int puttopolis = 3;

        int index = PersistantSceneData.Instance.LastLevelIndex.Value;

        // Example: index 9 gives 1, index 17 gives 2, and 18 or above keeps the default 3.
        if (index < 10)
        {
            puttopolis = 1;
        }
        else if (index < 18)
        {
            puttopolis = 2;
        }

        if (puttopolis == 1)
        {
            animator.SetTrigger("BlueGreenHome");
        }
        else if (puttopolis == 2)
        {
            animator.SetTrigger("YellowOrangeHome");
        }
        else
        {
            animator.SetTrigger("PinkPurpleHome");
        }

        // This stays null for the third group; the preload check and the end callback both read
        // that as the cue for the credits.
        string loadSceneName = null;
        if (puttopolis == 1)
        {
            loadSceneName = "2.1";
        }
        else if (puttopolis == 2)
        {
            loadSceneName = "3.1";
        }

        //preload the bundles of the next level
        if (!string.IsNullOrEmpty(loadSceneName))
        {
            AssetBundleLoader.Instance.LoadSceneBundles(loadSceneName);
        }

        // The listener polls this object's Animator and fires once the triggered clip's normalized
        // time reaches 1.
        var animationEndListener = this.gameObject.AddComponent<AnimationEndEventListener>();
        animationEndListener.AnimationEnded.AddListener(() =>
        {
            if (!string.IsNullOrEmpty(loadSceneName))
            {
                LoadingScreenTransition.LoadSceneTransition(loadSceneName);
            }
            else
            {
                SceneUtilities.LoadNewScene(0, 0.5f, "Credits");
            }
        });
    }
}
