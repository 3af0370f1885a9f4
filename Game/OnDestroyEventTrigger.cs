using UnityEngine;

public class OnDestroyEventTrigger : MonoBehaviour
{
	/// <summary>
	/// OnApplicationQuit runs before objects are torn down on quit, so shutdown destruction never
	/// broadcasts.
	/// </summary>
	private bool appQuitting = false;
    public readonly EventBroadcaster OnDestroyed = new EventBroadcaster();
	
	// Called when the app is in the process of closing
	private void OnApplicationQuit()
	{
		// Indicate that this gameobject was destroyed because the app is closing
		appQuitting = true;
	}

    // Called when the gameobject is destroyed
    private void OnDestroy()
    {
    	// If the game object was not destroyed because the app is closing, broadcast the event
    	if(!appQuitting)
        	OnDestroyed.Broadcast();
    }
}
