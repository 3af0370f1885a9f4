/*
 * Event responder under the FX editor menu that fades a sprite to a target opacity over a set
 * time. It builds the target colour from the sprite's current colour with only the alpha changed.
 * It then hands the transition to a SpriteColourManager on the sprite's GameObject, adding one if
 * the object has none.
 */
using System;
using UnityEngine;

[Serializable]
[LinkedDocumentation ("https://drive.google.com/open?id=DOCUMENT_ID")]
public class SpriteOpacityEventResponder : EventResponder {

    private const float TIME_STEP = 0.01f;

    [SerializeField]
    [Tooltip ("The sprite render to alter the opacity of")]
    private SpriteRenderer Sprite;

    [SerializeField]
    [Tooltip ("The opacity to set the sprite to")]
    private float Opacity = 1f;

    [SerializeField]
    [Tooltip ("The amount of time (in seconds) for the sprite to transition to the new opacity")]
    private float TransitionTime = 0.1f;

    public override string Name {
        get {
            return "Set Sprite Opacity";
        }
    }

    public override string MenuPath {
        get {
            return EventEditorPaths.FX;
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        var newColour = Sprite.color;
        newColour.a = Opacity;

        // An existing manager is reused, so each sprite has only one, and every new transition
        // goes to that same component.
        var manager = Sprite.gameObject.GetComponent<SpriteColourManager>();

        if(manager == null) {
            manager = Sprite.gameObject.AddComponent<SpriteColourManager>();
        }

        // For example, a current colour of (1, 0.5, 0.5, 1) with Opacity 0.3 targets (1, 0.5, 0.5,
        // 0.3) over TransitionTime seconds.
        manager.PlayTransition(newColour, TransitionTime);
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }
}
