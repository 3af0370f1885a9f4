/*
 * Base for objects that run a subclass-defined action when TriggerObject is called.
 */
using UnityEngine;

public abstract class TriggerableObject : MonoBehaviour 
{
    public abstract void TriggerObject();
}
