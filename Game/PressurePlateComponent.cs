/*
 * Turns blob contact into two events: PlateTriggered is broadcast on every stay callback while a
 * blob remains on the plate, and PlateReleased when a blob leaves. PressurePlatePair listens to
 * these to track whether each plate is held.
 */
using UnityEngine;

[LinkedDocumentation("https://docs.example/document/pressure-plates")]
public class PressurePlateComponent : MonoBehaviour
{
    public readonly EventBroadcaster PlateTriggered = new EventBroadcaster();
    public readonly EventBroadcaster PlateReleased = new EventBroadcaster();

    [Tooltip("The pressure pad linked to this that when both are pressed, triggers an event")]
    [SerializeField]
    private GameObject linkedPressurePad;
    private PressurePlateComponent linkedPressurePadComponent;

    public GameObject LinkedPressurePad { get { return linkedPressurePad; } }

    public void OnBlobCollisionStay(BlobCollision collision)
    {
        PlateTriggered.Broadcast();
    }

    public void OnBlobCollisionExit(BlobCollision collision)
    {
        PlateReleased.Broadcast();
    }
}
