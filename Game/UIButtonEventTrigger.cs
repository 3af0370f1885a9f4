/*
 * Exposes the sibling Button's clicks as an EventBroadcaster that other code can subscribe to.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UIButtonEventTrigger : MonoBehaviour
{
    public readonly EventBroadcaster ButtonPressed = new EventBroadcaster();

    private Button button;

    // Use this for initialization
    private void Start()
    {
        button = GetComponent<Button>();
        // Listening starts in Start, so clicks before Start are not broadcast.
        button.onClick.AddListener(OnButtonPressed);
    }

    private void OnButtonPressed()
    {
        ButtonPressed.Broadcast();
    }
}
