/*
 * Sets each listed toggled object to its configured on or off state whenever an ISwitch component
 * on the same GameObject fires its activation event. Start subscribes once, so without an ISwitch
 * nothing is ever applied.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An example class that can be used to hook up a toggalable object to a switch
/// </summary>
[LinkedDocumentation("https://docs.example/switch-object-toggler")]
public class SwitchObjectToggler : MonoBehaviour
{
    [System.Serializable]
    public class ToggleAction
    {
        public ToggledObject ToggleObject;
        /// <summary>
        /// The state assigned when the switch activates; false turns the object off.
        /// </summary>
        public bool TurnOn = true;
    }

    private ISwitch switchObject;

    [SerializeField, Tooltip("The toggalable objects that is activated/deactivated when this switch is activated")]
    private List<ToggleAction> activatedObjects = new List<ToggleAction>();

    private void Start()
    {
        switchObject = GetComponent<ISwitch>();

        if (switchObject != null)
        {
            switchObject.SwitchActivated.AddListener(() =>
            {
                // ToggledObject's setter ignores a value equal to the current one, so objects
                // already in the target state raise no events.
                foreach (var toggle in activatedObjects)
                    toggle.ToggleObject.IsActive = toggle.TurnOn;
            });
        }
    }
}
