/*
 * Shows an rBumper hint until a player in the zone has an active collider chain, then a leftArrow
 * hint, cross-fading the two sprites. Update runs the check every frame without waiting for zone
 * entry, so the rBumper hint fades in from the first frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Zone))]
public class SwingBoxTutorial : MonoBehaviour
{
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
	private SpriteRenderer rBumper;
	[SerializeField]
	private SpriteRenderer leftArrow;

	private Zone zone;
	[SerializeField]
	private float fadeTime = 0.2f;
	private List<TutorialSprite> tutorialSprites = new List<TutorialSprite>();

	void Start() {
		zone = GetComponent<Zone>();

		tutorialSprites.Add (new TutorialSprite (rBumper));
		tutorialSprites.Add (new TutorialSprite (leftArrow));
		foreach (var sprite in tutorialSprites) {
			Color col = sprite.originalColour;
			col.a = 0.0f;
			sprite.renderer.color = col;
		}
	}
	
	void Update() {
        bool playersMerged = false;
        // With no player in the zone, playersMerged stays false and index 0 is shown.
        if (zone.EitherPlayerInZone) {
            foreach (var player in zone.OccupyingPlayers) {
                if (player.MovementData.MergeController.ColliderChainActive) {
                    playersMerged = true;
                    break;
                }
            }
        }

        if (!playersMerged) {
			SetSpriteVisible(0);
		} else {
			SetSpriteVisible(1);
		}
	}
	
	private void SetSpriteVisible(int index) {
		TutorialSprite sprite = tutorialSprites [index];
		
		// Fades start only on a change, so the call made every frame does not restart them. A fade
		// still running on the sprite is stopped first.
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
		
		// visible is set before the first yield, so the next frame's SetSpriteVisible already sees
		// the new state.
		sprite.visible = fadeIn;
		
		// A fade-in runs from alpha 0 to the alpha of originalColour, which was captured in Start
		// before the sprites were hidden.
		Color fadeColour = new Color (sprite.originalColour.r, sprite.originalColour.g, sprite.originalColour.b, 0.0f);
		
		while (time < fadeTime) {
			time += Time.deltaTime;
			
			float lerpAmount = Mathf.InverseLerp (0.0f, fadeTime, time);
			if(!fadeIn) {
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
