/*
 * Event responder under the FX editor menu that spawns a particle-effect prefab at the responder's
 * position plus an offset, and can reset its rotation. It then sets the particle colour and scales
 * down the particle count. The colour comes either from the inspector field, which SetColour can
 * change from code, or from the character data of the player the responder is attached to.
 */
using System;
using UnityEngine;

[Serializable]
public class SpawnParticleEffectEventResponder : EventResponder {

    [SerializeField]
    [Tooltip ("The particle effect prefab you want to spawn")]
    private GameObject particleEffect;

    [SerializeField]
    [Tooltip ("Use colour of current character")]
    private bool useCharacterColour;

    [SerializeField]
    [Tooltip ("The colour of the particle effect you want to spawn")]
    private Color colour;

    [SerializeField]

    [Range (0, 1)]
    [Tooltip ("The percent of the max number of particles to spawn")]
    private float percentOfParticles;

    [SerializeField]
    [Tooltip ("If the rotation of the particle effect should be preserved or reset to 0")]
    private bool preserveRotation;

    [SerializeField]
    [Tooltip ("The position offset to spawn the particle at")]
    private Vector2 positionOffset = Vector2.zero;

    public override string Name {
        get {
            return "Spawn A Particle Effect";
        }
    }

    public override string MenuPath {
        get {
            return EventEditorPaths.FX;
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        // The prefab is created with its own rotation, which stays unless preserveRotation is off.
        // The position is set on the next line.
        var go = (GameObject) Instantiate (particleEffect);

        // The 2D offset becomes a Vector3 with z set to 0, so only x and y move. For example, an
        // offset of (1, -0.5) from (3, 2, 0) gives (4, 1.5, 0).
        go.transform.position = GameObject.transform.position + (Vector3) positionOffset;

        if (!preserveRotation) {
            go.transform.rotation = Quaternion.identity;
        }

        var ps = go.GetComponent<ParticleSystem> ();

        if (ps != null) {
            if (useCharacterColour) {
                // This branch needs the responder to be on a player object that has character
                // data, because the result of GetPlayerData is used directly.
                ps.startColor = PlayerInfo.Instance.GetPlayerData (this.GameObject).GraphicsData.CharacterData.Colour;
            } else {
                ps.startColor = colour;
            }

            // The fraction is dropped after scaling. For example, a cap of 80 at 0.5 gives 40.
            ps.maxParticles = (int) (ps.maxParticles * percentOfParticles);
        }
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }

    public void SetColour (Color colour) {
        this.colour = colour;
    }
}
