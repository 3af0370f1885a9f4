/*
 * Whenever the EventSystem has nothing selected, puts selection back on its first selected object,
 * so UI navigation by input keeps working.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputFixer : MonoBehaviour
{
    private EventSystem eventSystem;

    private GameObject defaultSelection;

    private void Start()
    {
        eventSystem = GetComponent<EventSystem>();
        // Captured once in Start, so later changes to firstSelectedGameObject are not picked up.
        defaultSelection = eventSystem.firstSelectedGameObject;
    }

    private void Update()
    {
        if (eventSystem.currentSelectedGameObject == null)
        {
            eventSystem.SetSelectedGameObject(defaultSelection);
        }
    }
}
