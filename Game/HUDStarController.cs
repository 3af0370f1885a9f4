/*
 * Mirrors level-section progress on two HUD images and re-broadcasts each step to this object's
 * own listeners. When a section starts, the incomplete image shows. When it completes, the
 * complete image replaces it. Nothing reacts until Initialise subscribes to the static
 * SectionStarted event.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDStarController : MonoBehaviour
{
    [SerializeField]
    private GameObject incompleteSprite;
    [SerializeField]
    private GameObject completeSprite;

    /// <summary>
    /// Broadcast whenever a section start is activated
    /// </summary>
    public readonly EventBroadcaster OnSectionStarted = new EventBroadcaster();
    /// <summary>
    /// Broadcast whenever a section is completed
    /// </summary>
    public readonly EventBroadcaster OnSectionComplete = new EventBroadcaster();

    public void Initialise()
    {
        LevelSection.SectionStarted.AddListener(SectionStarted);

        // Both images stay hidden until the first section starts.
        incompleteSprite.GetComponent<Image>().enabled = false;
        completeSprite.GetComponent<Image>().enabled = false;
    }

    private void OnDestroy()
    {
        // Unsubscribes from the static event so it stops calling into this destroyed object.
        LevelSection.SectionStarted.RemoveListener(SectionStarted);
    }

    private void SectionComplete()
    {
        completeSprite.GetComponent<Image>().enabled = true;
        incompleteSprite.GetComponent<Image>().enabled = false;

        OnSectionComplete.Broadcast();
    }

    private void SectionStarted(object data)
    {
        // The cast requires SectionStarted to pass LevelSectionEventArguments; any other payload
        // throws.
        LevelSection.LevelSectionEventArguments args = (LevelSection.LevelSectionEventArguments)data;
        incompleteSprite.GetComponent<Image>().enabled = true;
        completeSprite.GetComponent<Image>().enabled = false;

        //add a listener for when the section is complete
        LevelSection.CurrentLevelSection.SectionComplete.AddListener(SectionComplete);

        OnSectionStarted.Broadcast();
    }
}
