using UnityEngine;
using System.Collections.Generic;

[LinkedDocumentation("https://docs.example/document/lighting-zone-manager")]
public class LightingZoneManager : MonoBehaviour {

	[SerializeField]
	[Tooltip("The lighting zones in this scene")]
	private List<LightingZone> lightingZones = new List<LightingZone>();

	private void Update() {

		// Reads the state before Update, so only a zone that just activated turns the others off.
		// A zone waits while an active zone still holds the player, so where two zones overlap the
		// one that was active keeps the lighting, and on a start there the earlier one in the list.
		foreach (var lightingZone in lightingZones) {
			bool alreadyActivated = lightingZone.ZoneActivated;

			if (!alreadyActivated && lightingZones.Exists(zone => zone.ZoneActivated && zone.PlayerInZone)) {
				continue;
			}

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
