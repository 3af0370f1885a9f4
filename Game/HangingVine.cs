/*
 * In the editor, draws a cyan line between the two bodies joined by this object's
 * ColliderChainComponent, but only when both bodies are assigned.
 */
using UnityEngine;

public class HangingVine : MonoBehaviour
{
    private void OnDrawGizmos()
    {
        ColliderChainComponent component = GetComponent<ColliderChainComponent>();
        if (component != null && component.FirstConnectedBody != null && component.SecondConnectedBody != null)
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawLine(component.FirstConnectedBody.transform.position, component.SecondConnectedBody.transform.position);
        }
    }
}
