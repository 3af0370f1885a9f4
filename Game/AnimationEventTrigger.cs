using UnityEngine;

[LinkedDocumentation("https://docs.example/event-triggers/animation")]
public class AnimationEventTrigger : EventTrigger
{
    [SerializeField()]
    [Tooltip("The animator to trigger once the specified event occures")]
    private Animator Animator;

    [SerializeField()]
    [Tooltip("This name of the clip to trigger for the animation (Optional)")]
    private string clip;

    public override void Action()
    {
        // The animator is enabled first, so a trigger on an animator disabled in the scene still
        // plays.
        Animator.enabled = true;
        //This is so, if we have set the clip, it will play that clip instead.
        if (string.IsNullOrEmpty(clip))
        {
            Animator.Play(0);
        }
        else
        {
            // The clip field is used as the name of an animator state.
            Animator.Play(clip);
        }
    }
}
