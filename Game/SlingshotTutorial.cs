/*
 * Shows one of four tutorial sprites for the slingshot podium in the parent, fading the chosen one
 * in and the others out. Entering the zone sets tutorialActive after showTutorialDelay. From then
 * on, Update picks a sprite each frame from the podium and player state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Zone))]
public class SlingshotTutorial : MonoBehaviour
{
	/// <summary>
	/// Fade state per sprite; visible records the direction of the last fade started, not the
	/// current alpha.
	/// </summary>
	private class TutorialSprite {
		public SpriteRenderer renderer;
		public Color originalColour;
		public Coroutine fadeRoutine;
		public bool visible;

		public TutorialSprite(SpriteRenderer renderer) {
			this.renderer = renderer;
			originalColour = renderer.color;
			fadeRoutine = null;
			visible = false;
		}
	}

	[SerializeField]
	private float showTutorialDelay;
	
	[SerializeField]
	private SpriteRenderer downArrow;
	[SerializeField]
	private SpriteRenderer rBumper;
	[SerializeField]
	private SpriteRenderer leftArrow;
	[SerializeField]
	private SpriteRenderer rightArrow;

	private SlingshotPodium slingshotPodium;
	private Zone zone;
    private bool tutorialActive;
	[SerializeField]
	private float fadeTime = 0.2f;
	private List<TutorialSprite> tutorialSprites = new List<TutorialSprite>();
	
	void Start() {
		slingshotPodium = this.GetComponentInParent<SlingshotPodium>();
		zone = GetComponent<Zone>();

		tutorialSprites.Add (new TutorialSprite (downArrow));
		tutorialSprites.Add (new TutorialSprite (rBumper));
		tutorialSprites.Add (new TutorialSprite (leftArrow));
		tutorialSprites.Add (new TutorialSprite (rightArrow));

		// Sprites start transparent, while originalColour keeps the authored colour.
		foreach (var sprite in tutorialSprites) {
			Color col = sprite.originalColour;
			col.a = 0.0f;
			sprite.renderer.color = col;
		}

		zone.ZoneEntered.AddListener (() => {
            LifetimeManager.Instance.DelayedCallback(showTutorialDelay, () => { tutorialActive = true; });
        });
	}
	
	void Update() {
        if (tutorialActive) {
            // The checks are ordered. With no one on the podium, downArrow shows; with players not
            // merged, rBumper; with the charge not full, leftArrow; otherwise rightArrow.
            if (slingshotPodium.HoldingPlayer == null) {
                SetSpriteVisible(0);
            } else if (!PlayerInfo.Instance.PlayersMerged) {
                SetSpriteVisible(1);
            } else if(!PlayerInfo.Instance.SlingshotController.FullyCharged) {
                SetSpriteVisible(2);
            } else {
                SetSpriteVisible(3);
            }
        }
	}

	private void SetSpriteVisible(int index) {
		TutorialSprite sprite = tutorialSprites [index];
		
		// A coroutine starts only when the state changes, so calling this every frame does not
		// restart fades. A fade still running on the sprite is stopped first.
		if (!sprite.visible) {
			if(sprite.fadeRoutine != null) {
				StopCoroutine(sprite.fadeRoutine);
			}
			sprite.fadeRoutine = StartCoroutine (FadeInSprite(sprite, true));
		} 
		
		for(int i = 0; i < tutorialSprites.Count; ++i) {
			if(i != index) {
				sprite = tutorialSprites[i];
				
				if(sprite.visible) {
					if(sprite.fadeRoutine != null) {
						StopCoroutine(sprite.fadeRoutine);
					}
					sprite.fadeRoutine = StartCoroutine(FadeInSprite(sprite, false));
				}
			}
		}
	}

	private IEnumerator FadeInSprite(TutorialSprite sprite, bool fadeIn) {
		float time = 0.0f;

		sprite.visible = fadeIn;
		
		// The target colour is the renderer's current RGB with alpha forced to 1, so a fade-in
		// always ends fully opaque.
		Color originalCol = sprite.renderer.color;
		originalCol.a = 1.0f;
		sprite.originalColour = originalCol;
		
		Color fadeColour = new Color (sprite.originalColour.r, sprite.originalColour.g, sprite.originalColour.b, 0.0f);
		
		while (time < fadeTime) {
			time += Time.deltaTime;
			
			// With fadeTime 0.2, lerpAmount is 0.5 after 0.1 s and the sprite is half transparent;
			// a fade-out runs the same curve backwards.
			float lerpAmount = Mathf.InverseLerp (0.0f, fadeTime, time);
            if (!fadeIn)
            {
                lerpAmount = 1.0f - lerpAmount;
            }
			
			Color col = Color.Lerp (fadeColour, sprite.originalColour, lerpAmount);
			sprite.renderer.color = col;
			
			yield return null;
		}
		
        sprite.renderer.color = fadeIn ? sprite.originalColour : fadeColour;
		sprite.fadeRoutine = null;
	}
}
