/*
 * Describes one lighting setup: ambient light, camera background colour and a set of lights. It
 * eases toward that setup when the player enters the zone group it names. A caller runs Update
 * each frame. On the first frame the player is inside, it records the current values and then
 * interpolates from them to the targets over TransitionTime. The zone stays activated after the
 * player leaves, until DeactivateZone clears it.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LightingZone {

	[SerializeField]
	[Tooltip("The name of the zone group that should activate the lighting for this light zone")]
	private string ZoneGroupName;

	[SerializeField]
	[Tooltip("The new intensity of the ambient light")]
	private float AmbientLightIntensity;

	[SerializeField]
	[Tooltip("The time in seconds to transition from the previous zone ligthing to this zones settings")]
	private float TransitionTime = 1f;

	[SerializeField]
	[Tooltip("The colour of the ambient light")]
	private Color AmbientLightColour = Color.white;

	[SerializeField]
	[Tooltip("The background colour of the camera")]
	private Color CameraBackgroundColour = Color.white;

	[SerializeField]
	[Tooltip("The collection of lights to update when this zone is entered")]
	private List<LightReference> Lights = new List<LightReference>();

	private float initialAmbientLightIntensity;

	private Color initialAmbientLightColour;

	private Color initialCameraBackgroundColour;

	private float transitionStartTime;

	private bool transitioning;

	public bool ZoneActivated { get; private set; }

	public bool PlayerInZone { get; private set; }

	/// <summary>
	/// PlayerInZone is refreshed every call, even while the zone is already active, so callers can
	/// check whether the player is still inside.
	/// </summary>
	public void Update() {

		PlayerInZone = ZoneManager.Instance.ZoneAtPoint(PlayerInfo.Instance.PlayerCenterPoint, ZoneGroupName);
		if (!ZoneActivated) {
			if (PlayerInZone) {
				ZoneActivated = true;
				transitioning = true;
				transitionStartTime = Time.time;

				// The current values are captured at activation, so the transition starts from
				// whatever lighting the previous zone left.
				initialAmbientLightIntensity = RenderSettings.ambientIntensity;
				initialAmbientLightColour = RenderSettings.ambientLight;
				initialCameraBackgroundColour = Camera.main.backgroundColor;

				foreach (var light in Lights) {
					light.LoadInitialSettings();
				}
			}
		}

		if (transitioning) {
			// InverseLerp clamps to 0..1. For example, a start of 10 s with TransitionTime 2 gives
			// 0.5 at 11 s and 1 from 12 s on. A TransitionTime of 0 or less jumps straight to 1.
			float lerpPoint = TransitionTime > 0f ? Mathf.InverseLerp(transitionStartTime, transitionStartTime + TransitionTime, Time.time) : 1f;

			// The values are still written on the frame that reaches 1, so the targets are applied
			// exactly before transitioning stops.
			if (lerpPoint == 1f) {
				transitioning = false;
			}

			RenderSettings.ambientIntensity = Mathfx.Hermite(initialAmbientLightIntensity, AmbientLightIntensity, lerpPoint);
			RenderSettings.ambientLight = Mathfx.Hermite(initialAmbientLightColour, AmbientLightColour, lerpPoint);
			Camera.main.backgroundColor = Mathfx.Hermite(initialCameraBackgroundColour, CameraBackgroundColour, lerpPoint);

			foreach (var light in Lights) {
				light.Light.intensity = Mathfx.Hermite(light.InitialIntensity, light.Intensity, lerpPoint);
				light.Light.range = Mathfx.Hermite(light.InitialRange, light.Range, lerpPoint);
				light.Light.color = Mathfx.Hermite(light.InitialColour, light.Colour, lerpPoint);
			}
		}
	}

	/// <summary>
	/// Stops any transition where it is, leaving the lighting as it was last set. The zone can then
	/// activate again the next time the player is inside.
	/// </summary>
	public void DeactivateZone() {
		transitioning = false;
		ZoneActivated = false;
	}

	/// <summary>
	/// Holds the target values for one light, plus the values it had when the zone activated.
	/// </summary>
	[System.Serializable]
	private class LightReference {
		// The reference to change the light settings on
		[SerializeField]
		[Tooltip("The light object to alter")]
		public Light Light;

		[SerializeField]
		[Tooltip("The new colour of the light")]
		public Color Colour;

		[SerializeField]
		[Tooltip("The new intensity of the light")]
		public float Intensity;

		[SerializeField]
		[Tooltip("The new range of the light")]
		public float Range;

		public Color InitialColour { get; private set; }

		public float InitialIntensity { get; private set; }

		public float InitialRange { get; private set; }

		public void LoadInitialSettings() {
			InitialColour = Light.color;
			InitialIntensity = Light.intensity;
			InitialRange = Light.range;
		}
	}
}
