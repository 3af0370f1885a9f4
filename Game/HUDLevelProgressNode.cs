using UnityEngine;
using UnityEngine.UI;

public class HUDLevelProgressNode : MonoBehaviour
{

	[SerializeField]
	private GameObject incompleteSprite;
	[SerializeField]
	private GameObject completeSprite;

	//called in editor
	public void SectionComplete()
	{
		// incompleteSprite is left unchanged here.
		completeSprite.SetActive(true);

		//if there's an animation, play it once
		Animator anim = completeSprite.GetComponent<Animator>();
		if(anim != null)
		{
            // The Animator is enabled only here, so its animation starts on completion.
            anim.enabled = true;
			anim.Play(0);
		}
	}

}
