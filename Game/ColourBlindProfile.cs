/*
 * Serializable data for colour-blind correction. A profile holds an on flag, a key colour to
 * replace, its target colour and a saturation. A collection keeps one profile per ColorBlindMode
 * and returns the one matching a mode.
 */
using UnityEngine;

[System.Serializable]
public class ColourBlindProfile {
	public bool Enabled;

	public Color KeyColour;
	public Color TargetColour;

	public float Saturation;

	public ColourBlindProfile() {

	}
}

[System.Serializable]
public class ColourBlindProfileCollection {
	[SerializeField]
	private ColourBlindProfile protanopia;

	[SerializeField]
	private ColourBlindProfile protanomaly;

	[SerializeField]
	private ColourBlindProfile deuteranopia;

	[SerializeField]
	private ColourBlindProfile deuteranomaly;

	[SerializeField]
	private ColourBlindProfile tritanopia;

	[SerializeField]
	private ColourBlindProfile tritanomaly;

	[SerializeField]
	private ColourBlindProfile achromatopsia;

	[SerializeField]
	private ColourBlindProfile archromatomaly;


	public ColourBlindProfileCollection() {

	}

	/// <summary>
	/// Any mode without a case gets a fresh profile with Enabled false, so the caller gets a
	/// non-null profile and turns the effect off.
	/// </summary>
	public ColourBlindProfile GetProfile(ColorBlindMode mode) {
		switch (mode) {
			case ColorBlindMode.Protanopia: 
				return protanopia;
			case ColorBlindMode.Protanomaly:
				return protanomaly;
			case ColorBlindMode.Deuteranopia:
				return deuteranopia;
			case ColorBlindMode.Deuteranomaly:
				return deuteranomaly;
			case ColorBlindMode.Tritanopia:
				return tritanopia;
			case ColorBlindMode.Tritanomaly: 
				return tritanomaly;
			case ColorBlindMode.Achromatopsia:
				return achromatopsia;
			case ColorBlindMode.Achromatomaly:
				// Achromatomaly maps to the field named archromatomaly. Renaming a
				// [SerializeField] field loses its saved value in existing assets.
				return archromatomaly;
			default: 
				ColourBlindProfile defaultProf = new ColourBlindProfile();
				defaultProf.Enabled = false;
				return defaultProf;
		}
	}
}
