/*
 * Drives an overworld island's selection look. Setting Selected updates the animator's "selected"
 * flag and fades a button prompt's text and sprites together over 0.2 seconds through a global
 * transition coroutine. Init must run first, because it caches the animator and the prompt
 * renderers and starts the prompt fully transparent.
 */
using DaltaFen.Helper;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class OverworldIslandSelector : MonoBehaviour
{
	private Animator animator;

	private TextMesh buttonPromptText;

	private SpriteRenderer[] buttonPromptSprites;

	private bool selected = false;

	private Coroutine transitionRoutine = null;

	public bool Selected
	{
		get
		{
			return selected;
		}
		set
		{
			if (selected != value)
			{
				selected = value;
				animator.SetBool("selected", value);

				// Any fade still running is stopped first so that two transitions never write the
				// opacity at once. The completion callback clears the handle.
				if(transitionRoutine != null)
				{
					CoroutineUtilities.StopGlobalCoroutien(transitionRoutine);
					transitionRoutine = null;
				}

				if(value && ButtonPromptOpacity != 1f)
				{
					transitionRoutine = CoroutineUtilities.TransitionCallback(0.2f, SetButtonPromptOpacity, () => { transitionRoutine = null; });
				}
				else if(ButtonPromptOpacity != 0f)
				{
					transitionRoutine = CoroutineUtilities.TransitionCallback(0.2f, (f) => SetButtonPromptOpacity(1f-f), () => { transitionRoutine = null; });
				}
			}
		}
	}

    public bool Locked
    {
        set
        {
            animator.SetBool("locked", value);
        }
    }

	private float ButtonPromptOpacity
	{
		get
		{
			// The text's alpha stands for the whole prompt, because SetButtonPromptOpacity writes
			// the same value to the text and to every sprite.
			return buttonPromptText.color.a;
		}
	}

	public void Init()
	{
		animator = GetComponent<Animator>();
		Transform prompt = transform.GetChild(0).Find("Button Prompt");
		buttonPromptSprites = prompt.GetComponentsInChildren<SpriteRenderer>();
		buttonPromptText = prompt.GetComponentInChildren<TextMesh>();

		animator.SetBool("selected", false);
		SetButtonPromptOpacity(0f);
	}

	private void SetButtonPromptOpacity(float o)
	{
		Color c = buttonPromptText.color;
		c.a = o;
		buttonPromptText.color = c;
		foreach (SpriteRenderer renderer in buttonPromptSprites)
		{
			c = renderer.color;
			c.a = o;
			renderer.color = c;
		}
	}
}
