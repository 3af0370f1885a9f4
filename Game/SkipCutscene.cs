using UnityEngine;
using DaltaFen.Helper;

/// <summary>
/// Lets any key skip to level 1.1, but only after AllowSkip has been called and InitialDelay has
/// passed.
/// </summary>
public class SkipCutscene : MonoBehaviour
{
	public readonly EventBroadcaster SkipAllowed = new EventBroadcaster();
	[SerializeField]
	[Tooltip("The 'any key to skip text'")]
	private TextMesh AnyKeyToSkipText;
	[SerializeField]
	[Tooltip("The initial delay before the player is allowed to start skipping")]
	private float InitialDelay = 2;

	private bool skipAllowed = false;
	private Animator animator;

	public void AllowSkip()
	{
		LifetimeManager.Instance.DelayedCallback(InitialDelay, delegate
		{
			skipAllowed = true;
			SkipAllowed.Broadcast();
			// The transition value is used directly as alpha, fading the prompt in over one
			// second.
			CoroutineUtilities.TransitionCallback(1, fadeInAllowSkip => {
				SetTextOpacity(fadeInAllowSkip);
			});
		});
	}

	// Use this for initialization
	private void Start () 
	{
		// The prompt stays hidden until skipping is allowed.
		SetTextOpacity(0);
		animator = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	private void Update () 
	{
		// if skipping is allowed and any key is hit...
		if (skipAllowed && Input.anyKeyDown)
		{
			// do not let it bring up another loading screen
			skipAllowed = false;
			// stop controlling animator
			animator.enabled = false;
			// Load level 1.1
			LoadingScreenTransition.LoadSceneTransition("1.1");
		}
	}

	private void SetTextOpacity(float opacity)
	{
		Color textTint = AnyKeyToSkipText.color;
		textTint.a = opacity;
		AnyKeyToSkipText.color = textTint;
	}
}
