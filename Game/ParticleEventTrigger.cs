/*
 * Spawns a copy of a particle prefab at this transform's position plus an offset when the event
 * fires, then optionally sets its rotation and tints its start colour with the owning player's
 * colour. ListenToEvent gates Action, so events can be ignored while InstantiateParticles still
 * spawns on demand by forcing the flag on for one call.
 */
using UnityEngine;


[LinkedDocumentation("https://docs.example/event-triggers/particle")]
public class ParticleEventTrigger : EventTrigger
{
    [SerializeField()]
    private GameObject particleSystem;

    [SerializeField()]
    private Vector2 offset;

    [SerializeField()]
    private bool CopyParentRotation;

    [SerializeField()]
    private bool CopyUpperParentRotation;

    [SerializeField()]
    private bool useRotationAngle;

    [SerializeField()]
    private float rotationAngle;

    [SerializeField()]
    private bool TintCurrentPlayerColour;

    [SerializeField()]
    private bool ListenToEvent = true;

    public void InstantiateParticles()
    {

        // The flag is restored after the call, so a manual spawn doesn't change how later events
        // are handled.
        bool originalListen = this.ListenToEvent;
        this.ListenToEvent = true;
        Action();
        this.ListenToEvent = originalListen;
    }

    public override void Action()
    {
        if (ListenToEvent)
        {
            //Instantiate the particle
            GameObject newParticle = Instantiate(particleSystem);

            //Then get its relative position to this transform
            newParticle.transform.position = base.transform.position + (Vector3)offset;

            //If required, copy the transform's rotation
            if (CopyParentRotation)
            {
                newParticle.transform.rotation = this.transform.rotation;
            }


            //If required, copy the rotation of the upper parent
            if (CopyUpperParentRotation)
            {
                // Runs after the parent-rotation copy, so when both flags are set the parent's
                // rotation wins; this needs the object to have a parent transform.
                newParticle.transform.rotation = this.transform.parent.rotation;
            }

            // Only the z Euler angle is replaced, so x and y from any copied rotation stay; for
            // example, rotationAngle 90 turns a copied (0, 0, 30) into (0, 0, 90).
            if (useRotationAngle)
            {
                Vector3 angles = newParticle.transform.eulerAngles;
                angles.z = rotationAngle;
                newParticle.transform.eulerAngles = angles;
            }

            if (TintCurrentPlayerColour)
            {
                // No tint is applied when the object isn't found in any player's data.
                PlayerData data = PlayerInfo.Instance.GetPlayerData(this.gameObject);
                if (data != null)
                {
                    //Tint the colour to the player's character colour
                    newParticle.GetComponent<ParticleSystem>().startColor = data.GraphicsData.CharacterData.Colour;
                }
            }



        }
    }
}
