/*
 * Drives the orbiting seed display for an object being created. Initialise spawns one orb per
 * seed, and the collection methods step through the orbs in order using the shared seedsCollected
 * count. SeedWasCollected should run before SeedCompletedCollection for the same seed, since only
 * the latter increments the count both use as an index. Each completion speeds up every orb, and
 * the last one hides the orbs and this sprite and broadcasts AllSeedsCollected. Reset zeroes the
 * count and shows or hides everything.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PuttyCreationIndicator : MonoBehaviour
{
    #region Fields

    [SerializeField]
    private GameObject seedPrefab;

    [SerializeField]
    private SpriteRenderer middleOrb;

    private CreatableObject objectToCreate;
    private int seedsCollected = 0;
    private int seedTotal;

    [SerializeField]
    private float minSpeed;

    [SerializeField]
    private float maxSpeed;

    public readonly EventBroadcaster SeedCollected = new EventBroadcaster();
    public readonly EventBroadcaster SeedReachedIndicator = new EventBroadcaster();
    public readonly EventBroadcaster AllSeedsCollected = new EventBroadcaster();
    public readonly EventBroadcaster CreationReset = new EventBroadcaster();

    private List<PuttyCreationSpinningOrbs> spinningOrbs = new List<PuttyCreationSpinningOrbs>();
    #endregion

    #region Properties

    public CreatableObject ObjectToCreate { get { return objectToCreate; } set { objectToCreate = value; } }
    public List<PuttyCreationSpinningOrbs> SpinningOrbs { get { return spinningOrbs; } }

    #endregion

    #region Methods

    /// <summary>
    /// Creates the seeds and assignes their collection targets.
    /// </summary>
    public void Initialise(int seedTotal)
    {
        for (int i = 0; i < seedTotal; i++)
        {
            GameObject o = GameObject.Instantiate(seedPrefab);
            PuttyCreationSpinningOrbs s = o.GetComponent<PuttyCreationSpinningOrbs>();
            // Orb i gets a starting offset of i / seedTotal, giving 0, 0.25, 0.5 and 0.75 for four
            // seeds, and a starting speed of 3.
            s.Initialise(this, i, seedTotal, 3f);
            spinningOrbs.Add(s);

            o.transform.parent = transform;
            o.transform.position = transform.position;
        }
        this.seedTotal = seedTotal;
    }

    public void AssignCollectionTarget(Seed seed, int index)
    {
        seed.CollectionTarget = this.gameObject.transform;
    } 

    /// <summary>
    /// Reads the count before it is incremented, so it picks the next orb still circling.
    /// </summary>
    public void SeedWasCollected()
    {
        //set seed to arrive at target
        spinningOrbs.ElementAt(seedsCollected).PrepareForCollection();

        SeedCollected.Broadcast();
    }

    public void SeedCompletedCollection()
    {
        // The count rises first, so the completed orb sits at seedsCollected - 1. The new speed is
        // minSpeed + maxSpeed / (orbs left + 1): with min 2, max 6 and four orbs, the first
        // completion gives 2 + 6/4 = 3.5 and the last gives 8.
        seedsCollected++;

        //set seed to arrive at center
        spinningOrbs.ElementAt(seedsCollected - 1).TriggerCollection();

        //change speed accordingly
        float newSpeed = minSpeed + maxSpeed / (spinningOrbs.Count - seedsCollected + 1);
        foreach(PuttyCreationSpinningOrbs s in spinningOrbs)
        {
            s.CurrentSpeed = newSpeed;

            //check for end of creation
            if(seedsCollected == seedTotal)
            {
                s.AllObjectsCollected();
            }
        }

        //check for end of creation
        if (seedsCollected == seedTotal)
        {
            AllSeedsWereCollected();
        }

        SeedReachedIndicator.Broadcast();
    }

    public void AllSeedsWereCollected()
    {
        AllSeedsCollected.Broadcast();
        // Expects a SpriteRenderer on this same object, as Reset does.
        this.GetComponent<SpriteRenderer>().enabled = false;
    }

    public void Reset(bool startEnabled)
    {
        // Zeroing the count lets the next round index the orbs from the first again.
        StopAllCoroutines();
        seedsCollected = 0;
        this.GetComponent<SpriteRenderer>().enabled = startEnabled;
        foreach(PuttyCreationSpinningOrbs s in spinningOrbs)
        {
            s.ResetOrb(startEnabled);
        }
        CreationReset.Broadcast();
    }

    #endregion
}
