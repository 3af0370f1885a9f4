/*
 * Applies a colour-blind correction to the main camera. The world number, read from the scene
 * name, and the saved colour-blind mode pick a profile from a library that is loaded once at
 * construction. UpdateProfile copies that profile onto a ColorCorrectionCurves effect and adds the
 * effect if the camera lacks one.
 */
using UnityStandardAssets.ImageEffects;
using UnityEngine;

public class ColourBlindManager {
	private ColourBlindProfileLibrary profiles;

	public ColourBlindManager() {
		profiles = Resources.Load<ColourBlindProfileLibrary> ("colourBlindProfiles");
	}

	public static ColourBlindManager Instance
    {
        get
        {
            return LifetimeManager.Instance.GetService<ColourBlindManager>(LifetimeManager.Scope.Persistent);
        }
    }

	/// <summary>
	/// The world is the first character of the scene name, so "2..." gives 2 and World2. A
	/// non-digit or an empty name lands in the catch as -1, which leaves profile null and switches
	/// the effect off.
	/// </summary>
	public void UpdateProfile() {
		int currentWorld = 0;
		try {
			currentWorld = int.Parse(SceneUtilities.CurrentSceneName.Substring(0,1));
		} catch {
			currentWorld = -1;
		}

		ColourBlindProfile profile = null;
		ColorBlindMode mode = SaveSystem.Instance.ColourBlindMode;
		if (currentWorld == 1) {
			profile = profiles.World1.GetProfile(mode);
		} else if (currentWorld == 2) {
			profile = profiles.World2.GetProfile (mode);
		} else if (currentWorld == 3) {
			profile = profiles.World3.GetProfile (mode);
		}

		ColorCorrectionCurves correctionCurve = Camera.main.GetComponent<ColorCorrectionCurves>();
		if (correctionCurve == null) {
			correctionCurve = Camera.main.gameObject.AddComponent<ColorCorrectionCurves>();
		}

		if (profile == null || !profile.Enabled) {
			correctionCurve.enabled = false;
		} else {
			correctionCurve.enabled = true;

			// Identity curves leave each channel unchanged, so only saturation and the selective
			// key-to-target colour swap alter the image.
			correctionCurve.redChannel = AnimationCurve.Linear(0.0f,0.0f,1.0f,1.0f);
			correctionCurve.greenChannel = AnimationCurve.Linear(0.0f,0.0f,1.0f,1.0f);
			correctionCurve.blueChannel = AnimationCurve.Linear(0.0f,0.0f,1.0f,1.0f);

			correctionCurve.saturation = profile.Saturation;
			correctionCurve.selectiveCc = true;
			correctionCurve.selectiveFromColor = profile.KeyColour;
			correctionCurve.selectiveToColor = profile.TargetColour;
		}
	}
}
