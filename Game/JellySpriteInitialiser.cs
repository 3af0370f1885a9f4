/*
 * Prepares the reference points of a jelly sprite on a game object: InitialiseJellySprite moves
 * every point onto the given layer and switches its 2D body to continuous collision detection.
 */
using UnityEngine;

public class JellySpriteInitialiser {
    private JellySprite jellySprite;
    private int referencePointLayer;

    public JellySpriteInitialiser(GameObject gameObject, int referencePointLayer) {
        jellySprite = gameObject.GetComponent<UnityJellySprite>();
        this.referencePointLayer = referencePointLayer;
    }

    public void InitialiseJellySprite() {
        foreach (JellySprite.ReferencePoint referencePoint in jellySprite.ReferencePoints) {
            referencePoint.GameObject.layer = referencePointLayer;
            referencePoint.Body2D.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
        }
    }
}
