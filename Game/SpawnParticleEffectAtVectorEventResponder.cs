/*
 * Event responder under the FX editor menu for trigger events. It spawns a particle-effect prefab
 * at the position of the player in the blob collision, then sets the effect's colour and reduces
 * its particle count. The colour can also be changed from code through SetColour.
 */
using System;
using UnityEngine;
using static CollisionHandler;

[Serializable]
public class SpawnParticleEffectAtVectorEventResponder : EventResponder {

    [SerializeField]
    [Tooltip ("The particle effect prefab you want to spawn")]
    private GameObject particleEffect;

    [SerializeField]
    [Tooltip ("The colour of the particle effect you want to spawn")]
    private Color colour;

    [SerializeField]

    [Range (0, 1)]
    [Tooltip ("The percent of the max number of particles to spawn")]
    private float percentOfParticles;

    public override string Name {
        get {
            return "Spawn A Particle Effect BlobTrigger";
        }
    }

    public override string MenuPath {
        get {
            return EventEditorPaths.FX;
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        // The player is read from the BlobTriggerCollision stored under the "BlobCollision" key of
        // the arguments. The prefab is created before its ParticleSystem is checked, so a prefab
        // without one still appears in the scene, followed by the warning.
        var go = (GameObject) Instantiate (particleEffect, args.GetArgument<BlobTriggerCollision> ("BlobCollision").PlayerData.Transform.position, Quaternion.identity);
        var ps = go.GetComponent<ParticleSystem> ();

        if (ps == null) {
            Debug.LogWarning ("Spawn particle effect responder used with a prefab without an attached particle system");
            return;
        }

        ps.startColor = colour;
        // Multiplies the particle cap by percentOfParticles and drops the fraction. For example, a
        // cap of 200 at 0.25 gives 50, and 0 gives no particles at all.
        ps.maxParticles = (int) (ps.maxParticles * percentOfParticles);
    }

    public override Type GetHandledType () {
        return typeof (TriggerEventArguments);
    }

    public void SetColour (Color colour) {
        this.colour = colour;
    }
}
