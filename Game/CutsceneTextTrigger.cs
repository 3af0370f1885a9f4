/*
 * Steps through a list of UI Text elements one key press at a time, showing only the current one,
 * and loads the named scene once the last one has been passed.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[LinkedDocumentation("https://docs.example/cutscene-text-trigger")]
public class CutsceneTextTrigger : MonoBehaviour
{
    [SerializeField]
    [Tooltip("All the text elements you want to transistion between")]
    private List<Text> transistionText;

    [SerializeField]
    [Tooltip("The name of the level to load after the final transition")]
    private string loadSceneName;

    /// <summary>
    /// The index of the text element currently shown
    /// </summary>
    private int currentTextIndex;

    /// <summary>
    /// Blocks further presses for 0.7 seconds after each one, so a single key press cannot skip
    /// several texts.
    /// </summary>
    private bool canPress = true;

    private void Start()
    {
        // Starts at 1 so the first text keeps its authored visibility.
        for (int i = 1; i < transistionText.Count; i++)
        {
            transistionText[i].enabled = false;
        }
    }

    /// <summary>
    /// Update text when a key is pressed
    /// </summary>
    private void Update()
    {
        if (Input.anyKeyDown && canPress)
        {
            canPress = false;
            LifetimeManager.Instance.DelayedCallback(0.7f, () =>
            {
                canPress = true;
            });
            currentTextIndex++;

            // With three texts, the first two presses show texts 1 and 2; the third press makes
            // the index 3 and loads the scene.
            if (currentTextIndex < transistionText.Count)
            {
                transistionText[currentTextIndex - 1].enabled = false;
                transistionText[currentTextIndex].enabled = true;
            }
            else
            {
                SceneUtilities.LoadNewScene(0.0f, 1.0f, loadSceneName, true, false);
            }
        }
        
    }
}
