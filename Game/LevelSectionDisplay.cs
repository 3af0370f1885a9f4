/*
 * Shows how many seeds the current level section holds by turning on exactly one indicator object.
 * Start subscribes to the static SectionStarted event and publishes this object as Instance.
 * OnDestroy undoes both.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// controls displaying of seed locations throughout a level
/// </summary>
[LinkedDocumentation("https://docs.example/document/level-section-display")]
public class LevelSectionDisplay : MonoBehaviour
{
    /// <summary>
    /// Public singleton reference to this
    /// </summary>
    public static LevelSectionDisplay Instance { get; private set; }

    [SerializeField]
    private List<GameObject> seedIndicatorPrefabs;

    private void Start()
    {
        LevelSection.SectionStarted.AddListener(LevelSectionStarted);

        // The most recently started display becomes Instance; OnDestroy clears it only if it still
        // points here.
        Instance = this;
    }

    private void LevelSectionStarted(object data)
    {
        LevelSection.LevelSectionEventArguments sectionData = (LevelSection.LevelSectionEventArguments)data;
        CreateScoreDisplay(sectionData.LevelSection.SeedCount);

        LevelSection.CurrentLevelSection.SectionComplete.AddListener(LevelSectionComplete);
    }

    private void LevelSectionComplete()
    {
    }

    private void OnDestroy()
    {
        LevelSection.SectionStarted.RemoveListener(LevelSectionStarted);

        if (LevelSectionDisplay.Instance == this)
        {
            LevelSectionDisplay.Instance = null;
        }
    }

    /// <summary>
    /// The count is matched against list position starting at 1: seedsInSection 2 activates the
    /// second object and hides the rest, while 0 or more than the list length hides them all.
    /// </summary>
    private void CreateScoreDisplay(int seedsInSection)
    {
        int c = 1;
        foreach (GameObject seedIndicator in seedIndicatorPrefabs)
        {
            if (c == seedsInSection)
            {
                seedIndicator.SetActive(true);
            } else
            {
                seedIndicator.SetActive(false);
            }
            c++;
        }
    }
}
