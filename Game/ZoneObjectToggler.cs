using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An example class that can be used to hook up a toggalable object to a zone
/// </summary>
[LinkedDocumentation("https://docs.example/zone-object-toggler")]
public class ZoneObjectToggler : MonoBehaviour
{
    [System.Serializable]
    public class ToggleAction
    {
        public ToggledObject ToggleObject;
        public bool TurnOn = true;
    }

    private Zone zone;

    [SerializeField, Tooltip("The toggalable objects that is activated/deactivated when this switch is activated")]
    private List<ToggleAction> activatedObjects = new List<ToggleAction>();

    private void Start()
    {
        zone = GetComponent<Zone>();

        if (zone != null)
        {
            // Toggles on every entry by a living player; leaving the zone does not reverse
            // anything. Needs a Zone on this object.
            zone.ZoneEntered.AddListener(data =>
            {
                // The cast assumes ZoneEntered always passes ZoneEventArguments.
                var dataArgs = (ZoneEventArguments)data;

                // If the player is currently doing their respawn animation they shouldn't toggle the objects
                if (!dataArgs.Player.State.Dead)
                {
                    foreach (var toggle in activatedObjects)
                        toggle.ToggleObject.IsActive = toggle.TurnOn;
                }
            });
        }
    }
}
