/*
 * One orb circling a creation indicator on a CircularMovementPath. Initialise places it on the
 * path by its index and sets its starting speed. Update copies CurrentSpeed onto the path each
 * frame, so the indicator changes speed just by setting the property. The remaining methods
 * broadcast events for listeners, and AllObjectsCollected and ResetOrb also hide or show the
 * object.
 */
using UnityEngine;

public class PuttyCreationSpinningOrbs : MonoBehaviour
{

    #region Fields

    private CircularMovementPath circularMovementPath;

    private int index;
    private PuttyCreationIndicator indicator;

    private Vector2 origin;

    private float minSpeed;
    private float currentSpeed;
    public float CurrentSpeed { get { return currentSpeed; } set { currentSpeed = value; } }    
    
    public readonly EventBroadcaster SeedReachedIndicator = new EventBroadcaster();
    public readonly EventBroadcaster SeedCollected = new EventBroadcaster();
    public readonly EventBroadcaster AllSeedsCollected = new EventBroadcaster();
    public readonly EventBroadcaster Reset = new EventBroadcaster();

    #endregion

    #region Methods

    public void Initialise(PuttyCreationIndicator indicator, int index, int total, float minSpeed)
    {
        this.index = index;
        this.indicator = indicator;
        this.minSpeed = minSpeed;

        circularMovementPath = GetComponent<CircularMovementPath>();
        // Casting both values to float keeps the division fractional, so index 1 of 4 gives 0.25
        // rather than 0.
        circularMovementPath.StartingOffset = (float)index / (float)total;
        circularMovementPath.Speed = minSpeed;

        currentSpeed = minSpeed;

        origin = transform.position;
    }

    public void Update()
    {
        if(circularMovementPath != null)
        {
            circularMovementPath.Speed = currentSpeed;
        }
    }

    public void PrepareForCollection()
    {
        SeedCollected.Broadcast();
    }

    public void TriggerCollection()
    {
        SeedReachedIndicator.Broadcast();
    }

    public void AllObjectsCollected()
    {
        AllSeedsCollected.Broadcast();
        this.gameObject.SetActive(false);
    }

    public void ResetOrb(bool startEnabled)
    {
        StopAllCoroutines();
        this.gameObject.SetActive(startEnabled);
    }
    #endregion
}
