/*
 * After a configured delay, sets each listed toggle object's IsActive to its TurnOn value. The
 * wait runs as a coroutine on the LifetimeManager instance rather than on this component, and each
 * firing starts its own coroutine.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[LinkedDocumentation("https://docs.example/event-triggers/object-turn-on")]
public class ObjectTurnOnEventTrigger : EventTrigger
{
    [SerializeField()]
    [Tooltip("The delay in seconds that occures before the objects are toggled")]
    private float delay;

    [SerializeField()]
    [Tooltip("The toggalable objects that is activated/deactivated when this switch is activated")]
    private List<SwitchObjectToggler.ToggleAction> activatedObjects = new List<SwitchObjectToggler.ToggleAction>();


    #region Unity Functions

    public override void Action()
    {
        // The list is passed by reference, so changes to activatedObjects during the delay are
        // seen when the loop runs.
        LifetimeManager.Instance.StartCoroutine(DelayAction(activatedObjects));
    }


    private IEnumerator DelayAction(List<SwitchObjectToggler.ToggleAction> toggleActions)
    {
        yield return new WaitForSeconds(delay);

        //Set each object to its target state
        foreach (SwitchObjectToggler.ToggleAction toggleAction in toggleActions)
        {

            // Null entries or entries without an object are skipped instead of stopping the loop.
            if (toggleAction != null && toggleAction.ToggleObject != null)
            {
                toggleAction.ToggleObject.IsActive = toggleAction.TurnOn;
            }
        }
    }

    #endregion
}
