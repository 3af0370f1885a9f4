/*
 * A help box that hides itself when players touch it and shows its HelpText child. If it is left
 * untouched for a while, its PromptText child appears. With a zone set, the box stays hidden and
 * non-colliding until players enter the zone and a delay passes. All timers run through
 * LifetimeManager callbacks.
 */
using UnityEngine;
using DaltaFen.Helper;

[RequireComponent(typeof(AreaTriggerComponent))]
[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(Collider2D))]
public class HelpBox : MonoBehaviour {

    [SerializeField]
    [Tooltip("Optional zone that players must enter before this box appears")]
    private Zone helpZone;

    private SpriteRenderer renderer;
    private GameObject helpText;
    private GameObject promptText;
    private Collider2D collider;

    [SerializeField]
    [Tooltip("Whether prompt text should be shown if players don't hit this help box after a period of time")]
    private bool showPromptText = true;
    [SerializeField]
    [Tooltip("The amount of time the players don't hit the help box before prompt text appears (if the above is true)")]
    private float prompTextTriggerTime = 3f;
    [SerializeField]
    [Tooltip("If a zone is set, the time before this button appears after the players enter the zone")]
    private float enterZoneAppearTime = 3f;

    // Use this for initialization
    void Start () {
        // Needs children named exactly HelpText and PromptText, because Find returns null for a
        // missing name and reading gameObject from it then throws.
        helpText = transform.Find("HelpText").gameObject;
        promptText = transform.Find("PromptText").gameObject;

        helpText.SetActive(false);
        promptText.SetActive(false);

        collider = GetComponent<Collider2D>();

        renderer = GetComponent<SpriteRenderer>();

        GetComponent<AreaTriggerComponent>().CollisionEnteredEvent.AddListener(() =>
        {
            // Only reacts while visible, so a box waiting for its zone or one already used ignores
            // triggers.
            if(renderer.enabled)
            {
                renderer.enabled = false;
                collider.enabled = false;
                helpText.SetActive(true);
                promptText.SetActive(false);
            }
        });

        //if a zone is set, wait until player is in the zone to appear
        if(helpZone != null)
        {
            renderer.enabled = false;
            collider.enabled = false;

            // Each ZoneEntered broadcast schedules another appearance and another prompt timer.
            helpZone.ZoneEntered.AddListener(() => 
            {
                LifetimeManager.Instance.DelayedCallback(enterZoneAppearTime, () =>
                {
                    renderer.enabled = true;
                    collider.enabled = true;

                    //start timer after appear
                    StartPromptTextTimer();
                });
            });
        }
        else
        {
            //just start timer immediatly
            StartPromptTextTimer();
        }

	}

    /// <summary>
    /// The prompt shows only if the help text is still hidden when the timer ends; with a 3-second
    /// trigger and a touch at 2 seconds, it never appears.
    /// </summary>
    private void StartPromptTextTimer()
    {
        if (showPromptText)
        {
            LifetimeManager.Instance.DelayedCallback(prompTextTriggerTime, () =>
            {
                if (!helpText.activeSelf)
                    promptText.SetActive(true);
            });

        }
    }
}
