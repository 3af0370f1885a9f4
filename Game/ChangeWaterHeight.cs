/*
 * Changes a water zone's height when an event arrives, using either a fixed height or a stored
 * height record picked by index, with the choice made in HandleEvent.
 */
using static CollisionHandler;
using System;
using UnityEngine;

[Serializable]

[LinkedDocumentation ("https://docs.google.com/document/d/DOCUMENT_ID/edit?usp=sharing")]

public class ChangeWaterHeight : EventResponder {

    /// <summary>
    /// HandleEvent uses this field without a null check, so it must be assigned in the inspector.
    /// </summary>
    [SerializeField]

    [Tooltip ("The water zone to change the height of")]
    private WaterZone waterZone;

    [SerializeField]
    [Tooltip ("The new height of the water")]
    private float newHeight;

    [SerializeField]
    [Tooltip ("The index of the height record to change to (if this is specified (not 0) then newHeight is ignored)")]
    private int heightRecordIndex;

    public override string Name {
        get {
            return "Change water height";
        }
    }

    /// <summary>
    /// Overload resolution picks the call: the float field reaches the height overload and the int
    /// field reaches the record overload.
    /// </summary>
    public override void HandleEvent (object sender, GenericEventArguments args) {
        // Index 0 means no height record, and the water goes to newHeight.
        if (heightRecordIndex == 0) {
            waterZone.ChangeWaterHeight (newHeight);
        } else {
            // Any non-zero index picks a height record, and newHeight is ignored.
            waterZone.ChangeWaterHeight (heightRecordIndex);
        }
    }

    public override Type GetHandledType () {
        // Declares the plain argument type, since HandleEvent reads nothing from args.
        return typeof (GenericEventArguments);
    }
}
