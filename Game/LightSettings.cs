/*
 * Tints this object's MeshRenderer material with the configured colour, unless a TogglableLight is
 * on the same object. In that case TogglableLight reads Colour and handles the material itself.
 * During play, inspector edits reapply the tint.
 */
using UnityEngine;

public class LightSettings : MonoBehaviour {

	[SerializeField]
	private Color colour = Color.white;

	public Color Colour {
		get {
			return colour;
		}
	}

	private void Start() {
		if (GetComponent<TogglableLight>() == null) {
			MeshRenderer meshRenderer = GetComponent<MeshRenderer>();

			if (meshRenderer != null && meshRenderer.material != null) {
				meshRenderer.material.color = colour;
			}
		}
	}

	private void OnValidate() {
		if (Application.isPlaying) {
			Start();
		}
	}
}
