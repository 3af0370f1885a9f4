using UnityEngine;

/// <summary>
/// Animation end event listener uses the polling method to detect whether an 
/// animation has ended
/// </summary>
[LinkedDocumentation("https://docs.example/document/animation-end-event-listener")]
[RequireComponent(typeof(Animator))]
public class AnimationEndEventListener : MonoBehaviour
{
    /// <summary>
    /// Raised when the animation ends
    /// </summary>
    public readonly EventBroadcaster AnimationEnded = new EventBroadcaster();

    /// <summary>
    /// The animator to listen to
    /// </summary>
    private Animator animator;

    /// <summary>
    /// Whether the clip started playing
    /// </summary>
    private bool startedPlaying;

    /// <summary>
    /// Gets a value indicating whether the animation is playing
    /// </summary>
    /// <value><c>true</c> if this instance is playing; otherwise, <c>false</c>.</value>
    private bool IsPlaying
    {
        get
        {
            // Only layer 0 is checked. normalizedTime reaches 1 at the end of the first pass, so a
            // looping state counts as ended after one loop. A disabled animator also counts as not
            // playing.
            return animator.enabled && animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1;
        }
    }

    /// <summary>
    /// Called upon instantiation
    /// </summary>
    private void Start()
    {
        animator = GetComponent<Animator>();

        // If the state is already playing at Start, the listener is armed at once.
        startedPlaying = IsPlaying;
    }

    /// <summary>
    /// Called every frame
    /// </summary>
    private void Update()
    {
        // The listener waits until the state is playing, broadcasts once when it stops, then
        // re-arms. A state that plays again will broadcast again.
        if (!startedPlaying)
        {
            startedPlaying = IsPlaying;
        }
        else if (!IsPlaying)
        {
            AnimationEnded.Broadcast();

            startedPlaying = false;
        }
    }
}
