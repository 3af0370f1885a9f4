using UnityEngine;

/// <summary>
/// Listens to animtor paramaters and triggers required
/// </summary>
[LinkedDocumentation("https://docs.example/document/seed-ui-animation")]
public class SeedUIAnimationEventListener : MonoBehaviour {

    /// <summary>
    /// Reference to Seed UI events object
    /// </summary>
    private SeedUIEvents events;

    /// <summary>
    /// Reference to the animator attached to the object
    /// </summary>
    [SerializeField]
    private Animator anim;

    /// <summary>
    /// The name of the 'Open/Collect' property
    /// </summary>
    [SerializeField]
    private string collectProperty;

    /// <summary>
    /// The name of the 'Close' property
    /// </summary>
    [SerializeField]
    private string completeProperty;

	/// <summary>
	/// The animator is enabled only inside the handlers, so it can stay disabled in the scene until
	/// the first event. The bools are set to true and never reset here.
	/// </summary>
	void Start ()
    {
        // Set default animator if not supplied
	    if (anim == null)
        {
            Debug.LogWarning("No animator specified, using one attached to object by default");
            anim = GetComponent<Animator>();
        }

        // Get Seed UI events component
        events = GetComponent<SeedUIEvents>();
        if (events == null)
        {
            Debug.LogWarning("No SeedUIEvents found on the object, adding one at runtime");
            // Ensures listeners always have a SeedUIEvents to attach to.
            events = gameObject.AddComponent<SeedUIEvents>();
        }

        // Add event listeners
        // Enables the animator and sets the open property to true when a seed is collected
        events.SeedCollected.AddListener(() => { anim.enabled = true; anim.SetBool(collectProperty, true); });
        // Enables the animator and sets the complete property to true when all seeds have been collected
        events.AllSeedCollected.AddListener(() => { anim.enabled = true; anim.SetBool(completeProperty, true); });
    }
}
