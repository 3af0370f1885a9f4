using UnityEngine;
using System.Collections;

[LinkedDocumentation("https://docs.example/event-triggers/collider-control")]
public class ColliderControlEventTrigger : EventTrigger
{
    //The state to set the collider to
    [SerializeField()]
    [Tooltip("The state the collider will be set to")]
    private bool resultingState;

    //Whether the player is active touching the 'dynamic' platform
    private bool isPlayerTouching;

    //How many players are currently overlapping the platform
    private int playersTouchingCount;

    /// <summary>
    /// Looked up in Action, so it stays null until the first trigger.
    /// </summary>
    private Collider2D collider;

    public override void Action()
    {
        //Get a reference to the collider
        collider = GetComponent<Collider2D>();

        //If we are turning the platform on
        if (resultingState == true)
        {
            // Making the collider solid while a player overlaps it is deferred until
            // IsTouchingPlayer reports false.
            if (IsTouchingPlayer())
            {
                // Runs on LifetimeManager, so the wait does not depend on this object staying
                // active.
                LifetimeManager.Instance.StartCoroutine(DelayColliderStateChange());
            }
            else
            {
                // isTrigger is the inverse of resultingState: true means a solid collider.
                collider.isTrigger = !resultingState;
            }
        }
        else //Otherwise, just switch it
        {
            collider.isTrigger = !resultingState;
        }
    }

    private IEnumerator DelayColliderStateChange()
    {
        //Wait until the player is no longer touching the platform
        yield return new WaitUntil(delegate
        {
            // WaitUntil checks this once per frame.
            return !IsTouchingPlayer();
        });

        //Once the player has left the platform, change the collider to its resulting state
        collider.isTrigger = !resultingState;
    }

    private void OnBlobTriggerEnter(BlobTriggerCollision collision)
    {
        //Whenever a player touches this platform, mark it as touching
        playersTouchingCount++;
        isPlayerTouching = true;
    }
    
    private void OnBlobTriggerExit(BlobTriggerCollision collision)
    {
        //Whenever a player leaves this platform, clear the touching state once no player remains
        playersTouchingCount--;
        isPlayerTouching = playersTouchingCount > 0;
    }

    private bool IsTouchingPlayer()
    {
        return isPlayerTouching;
    }
}
