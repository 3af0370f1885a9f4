using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Class to represent the putty object indicator
/// </summary>
public class PuttyObjectIndicator : MonoBehaviour {
	#region Inspector Variables
	[SerializeField] private List<GameObject> parts;
	[SerializeField] private GameObject background;
	#endregion

	#region Instances
	private int collected;
	#endregion

	/// <summary>
	/// Initialises the indicator
	/// </summary>
	public void Initialise()
    {
        // Add listeners to section start
        LevelSection.SectionStarted.AddListener(SectionStarted);
    }

    private void OnDestroy()
    {
        LevelSection.SectionStarted.RemoveListener(SectionStarted);
    }

    /// <summary>
    /// Called when the section starts, to set up the HUD with the correct confetti
    /// </summary>
    /// <param name="data">The data associated with the event</param>
    private void SectionStarted(object data)
    {
        LevelSection.LevelSectionEventArguments args = (LevelSection.LevelSectionEventArguments)data;

        // Each section start resets the count and hides every part, leaving only the background.
        collected = 0;

        foreach (var part in parts)
        {
            part.GetComponent<Image>().enabled = false;
        }

        background.GetComponent<Image>().enabled = true;

        // Now check the seed collection to see how much confetti there is
        foreach (var seed in LevelSection.CurrentLevelSection.Seeds)
        {
            // Add a listener to the seeds collection
            seed.CollectionComplete.AddListener(SeedCollected);
        }
    }

    /// <summary>
    /// Called when a seed is collected
    /// </summary>
    /// <param name="data">The data associated with the event</param>
    private void SeedCollected(object data)
    {
        var args = (ConfettiCollectedEventArguments)data;

        // Parts light up in collection order, whichever seed was taken. Collections beyond
        // parts.Count still count but show nothing.
        if (collected < parts.Count)
        {
            parts[collected].GetComponent<Image>().enabled = true;
        }

        collected++;
    }
}
