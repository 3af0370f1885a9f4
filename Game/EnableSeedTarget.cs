using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A class which represents an object that chops putty can be dissolved into to create
/// </summary>
[LinkedDocumentation("https://docs.example/enable-seed-target")]
public class EnableSeedTarget : SeedTarget
{
    /// <summary>
    /// The seeds that must be collected in order to create this object
    /// </summary>
    [SerializeField]
    private List<Seed> seeds;

    // Number of seeds collected (so we know when we have collected the required seeds and should activate this object thereafter
    private int seedCollectedCount;

    /// <summary>
    /// Editor initialisation is not used by this target
    /// </summary>
    /// <param name="seeds"></param>
    public override void InitialiseFromEditor(List<Seed> seeds)
    {

    }

    /// <summary>
    /// Sets up this object with this seed initialisation
    /// </summary>
    public override void Initialise()
    {
        // Listen to event from each seed
        foreach (var seed in seeds)
        {
            if (seed == null)
            {
                Debug.LogWarning("There is an un-assigned seed target on object: " + gameObject.name);
            }
            else
            {
                // Each non-null seed adds one completion to a shared count.
                seed.CollectionComplete.AddListener(
                    () =>
                    {
                        seedCollectedCount++;
                        // The object activates when the count reaches the list size. With 4 seeds,
                        // the fourth completion enables it.
                        if (seedCollectedCount == seeds.Count)
                        {
                            Debug.Log("Activating Object");
                            // The object is switched off at the end of Initialise, but the
                            // listeners live on the seeds, so they can still turn it back on.
                            gameObject.SetActive(true);
                        }
                    }
                );

                // Each seed is pointed at this object as its collection target.
                seed.CollectionTarget = transform;
            }
        }

        // Disable object at start
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Resets the seed target
    /// </summary>
	public override void Reset()
    {
        
    }

    /// <summary>
    /// Doesnt need a clean up
    /// </summary>
    public override void CleanupInitialiseFromEditor()
    {
    }
}
