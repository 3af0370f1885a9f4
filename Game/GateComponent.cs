/*
 * Turns the gate's box collider on while the inherited active flag is set and off otherwise,
 * broadcasting ClosedEvent or OpenedEvent on each change.
 */
using UnityEngine;

[LinkedDocumentation("https://docs.example/gate")]
public class GateComponent : ToggledObject
{
    public readonly EventBroadcaster ClosedEvent = new EventBroadcaster();
    public readonly EventBroadcaster OpenedEvent = new EventBroadcaster();

    /// <summary>
    /// Keeps the collider in step with the flag when values change in the editor.
    /// </summary>
    void OnValidate()
    {
        UpdateActiveState();
    }

    protected override void OnActiveChanged(bool previousActiveState)
    {
        UpdateActiveState();

        if(IsActive)
        {
            ClosedEvent.Broadcast(null);
        }
        else
        {
            OpenedEvent.Broadcast(null);
        }
    }

    private void UpdateActiveState()
    {
        GetComponent<BoxCollider2D>().enabled = IsActive;
    }
}
