/*
 * Fades its renderer's material alpha between 0 and the alpha it started with when the base class
 * reports a change in active state. It uses the colour from LightSettings when one is present.
 * Only one fade runs at a time.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Renderer))]
public class TogglableLight : ToggledObject {

	private Material lightMaterial;

	[SerializeField]
	[Tooltip("The time in seconds to transistion from no colour to colour")]
	private float transitionTime = 1f;

	private float onAlpha;

	private Color colour;

	private Coroutine changeColourRoutine;

	void Start () {
		lightMaterial = GetComponent<Renderer>().material;

		// The starting alpha becomes the "on" level, and fades return to it.
		onAlpha = lightMaterial.color.a;

		colour = lightMaterial.color;
		LightSettings lightSettings = GetComponent<LightSettings>();
		if (lightSettings != null) {
			colour = lightSettings.Colour;
		}

		// An inactive light starts fully transparent but keeps its colour, ready for a fade-in.
		if (!IsActive) {
			Color newColour = colour;
			newColour.a = 0;
			lightMaterial.color = newColour;
		}
	}

	/// <summary>
	/// Stops any running fade so two coroutines never write the colour at once. The new fade starts
	/// from the current alpha, so reversing halfway continues from there.
	/// </summary>
	protected override void OnActiveChanged(bool previousActiveState) {
		if (changeColourRoutine != null) {
			StopCoroutine(changeColourRoutine);
		}

		changeColourRoutine = StartCoroutine(ChangeAlphaRoutine());
	}

	private IEnumerator ChangeAlphaRoutine() {
		float targetAlpha = IsActive ? onAlpha : 0;

		float startAlpha = lightMaterial.color.a;

		float time = 0;

		while (time < transitionTime) {

			// For example, fading in from 0 to an onAlpha of 0.8 over 1 s gives 0.4 at 0.5 s.
			float newAlpha = Mathf.Lerp(startAlpha, targetAlpha, Mathf.InverseLerp(0, transitionTime, time));

			lightMaterial.color = new Color(colour.r, colour.g, colour.b, newAlpha);

			time += Time.deltaTime;

			yield return null;
		}

		// The loop exits before it reaches the exact target, so the final alpha is set here.
		lightMaterial.color = new Color(colour.r, colour.g, colour.b, targetAlpha);

		changeColourRoutine = null;
	}
}
