/*
 * Event trigger whose Action sets the enabled flag of the object's Collider2D, Seed and
 * SkinnedMeshRenderer components to resultingState, so all three switch together. All three
 * components must be present on the object.
 */
using System;
using UnityEngine;

[Obsolete ("Sam pls look at this one, do we still use this?")]
public class TriggerControlEventTrigger : EventTrigger {

    [SerializeField]

    [Tooltip ("The state the trigger will be set to")]
    private bool resultingState;

    public override void Action () {
        var collider = GetComponent<Collider2D> ();
        var seed = GetComponent<Seed> ();
        var mesh = GetComponent<SkinnedMeshRenderer> ();

        collider.enabled = resultingState;
        seed.enabled = resultingState;
        mesh.enabled = resultingState;
    }
}
