using UnityEngine;
using System.Collections.Generic;

[LinkedDocumentation("https://docs.example/document/lighting-zone-manager")]
public class LightingZoneManager : MonoBehaviour {

	[SerializeField]
	[Tooltip("The lighting zones in this scene")]
	private List<LightingZone> lightingZones = new List<LightingZone>();

	private void Update() {

		// Reads the state before Update, so only a zone that just activated turns the others off.
		// If two zones activate in the same frame, the later one in the list wins.
		foreach (var lightingZone in lightingZones) {
			bool alreadyActivated = lightingZone.ZoneActivated;

			lightingZone.Update();

			if (!alreadyActivated && lightingZone.ZoneActivated) {
				DeactivateOtherLightingZones(lightingZone);
			}

		}
	}

	private void DeactivateOtherLightingZones(LightingZone activatedZone) {
		
		foreach (var lightingZone in lightingZones) {
			if (lightingZone != activatedZone) {
				lightingZone.DeactivateZone();
			}
		}
	}
}
