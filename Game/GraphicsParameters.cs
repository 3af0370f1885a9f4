/*
 * Holds Inspector-set numbers for the player's soft-body sprite. These are the stretch force in
 * trampoline mode, the stretch force for the putty shape in water, and the speed of the bounce
 * when jumping in water.
 */
using UnityEngine;
[LinkedDocumentation("https://docs.example/document/graphics-parameters")]
public class GraphicsParameters : MonoBehaviour {
	[SerializeField]
	[Tooltip("How much force is applied to the jelly sprites to stretch it out when the player enters trampoline mode")]
	public float TrampolineStretchForce;
	[SerializeField]
	[Tooltip("How much force is applied for the jelly fish putty shape when in water")]
	public float JellyFishStretchForce;
	[SerializeField]
	[Tooltip("The speed at which the jellys 'bloop' when jumping in water")]
	public float JellyFlishJumpBloopSpeed;
}
