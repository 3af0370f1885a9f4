using UnityEngine;

/// <summary>
/// A simple exampl of how to tie into switch events
/// </summary>
[LinkedDocumentation("https://docs.example/switch-object-trigger")]
public class OnSwitchObjectTrigger : MonoBehaviour
{
    [SerializeField, Tooltip("The triggerable object that is activated when this switch is activated")]
    private TriggerableObject triggerableObject;

    private ISwitch switchObject;

    private void Start()
    {
        // The switch must be on this object; without one, nothing is wired. Each activation
        // triggers the object again.
        switchObject = GetComponent<ISwitch>();

        if (switchObject != null)
        {
            switchObject.SwitchActivated.AddListener(triggerableObject.TriggerObject);
        }
    }
}
