/*
 * Serves as the inspector front end for ColliderChain: it keeps the chain settings as serialized
 * fields and creates the chain in Start or on first access of ColliderChain. It copies every field
 * onto the chain and keeps the chain's active state matched to this object's toggled state. When
 * values are edited in the inspector, OnValidate pushes them again. Optionally it stops physics on
 * the chain and its end bodies while the player is farther than a set distance from the first
 * body.
 */
using UnityEngine;

[LinkedDocumentation("https://docs.example/document/collider-chain-component")]
public class ColliderChainComponent : ToggledObject {
	[Tooltip("The first rigid body this chain is connected to")]
	[SerializeField]private Rigidbody2D firstConnectedBody;

	[Tooltip("The second rigid body this chain is connected to")]
	[SerializeField]private Rigidbody2D secondConnectedBody;

	[Tooltip("The number of links on the chain")]
	[SerializeField]private int chainLinkCount = 1;

	[Tooltip("Whether the chain distance will automatically be set to the distance between the two objects or whether to use the parameter below")]
	[SerializeField]private bool chainDistanceAutoConfigured = true;

	[Tooltip("The distance of the chain (only used when chain dsitance auto-configured is false)")]
	[SerializeField]private float chainDistance = 1;

	[Tooltip("The mass of the chain")]
	[SerializeField]private float chainMass = 1;

	[Tooltip("The frequency of the chain")]
	[SerializeField]private float chainFrequency = 1;

	[Tooltip("The dampening of the chain")]
	[SerializeField]private float chainDampening = 0;

	[Tooltip("The force required to break the chain (infinity for never break)")]
	[SerializeField]private float breakForce = float.PositiveInfinity;

	[Tooltip("The radius of the colliders on the chain")]
	[SerializeField]private float colliderRadius = 1;

	[Tooltip("Whether the colliders on the chain are enabled")]
	[SerializeField]private bool collidersEnabled = true;

	[Tooltip("Whether the target rotation angle should be automatically set to the angle between objects, or use the given value")]
	[SerializeField]private bool autoConfigureRotationTarget = true;

	[Tooltip("The frequency of the rotational correction spring")]
	[SerializeField]private float rotationFrequency = 0;

	[Tooltip("The dampening of the rotational spring")]
	[SerializeField]private float rotationalDampening = 0;

	[Tooltip("The chain has a distance joint to keep the distance rigid")]
	[SerializeField]private bool rigidDistance;

	[Tooltip("The target angle (in degrees) for the rotation spring force of the chain")]
	[SerializeField,Range(0,360)]private float rotationTargetAngle = 0;

	[Tooltip("The name of the layer the collider chain is placed upon")]
	[SerializeField]private string layerName = "StandardColliderChain";

	[Tooltip("Whether to disable rigid bodies when the players are a certain distance away")]
	[SerializeField]private bool cullPlayerDistance;

	[Tooltip("The distance the players must be to the collider chain before the rigid bodies are activated if the above is true")]
	[SerializeField]private float cullDistance = 10;

	private bool cullActive = false;

	private ColliderChain chain;

	public Rigidbody2D FirstConnectedBody{
		get{ 
			return firstConnectedBody;
		}
	}

	public Rigidbody2D SecondConnectedBody{
		get{ 
			return secondConnectedBody;
		}
	}

	/// <summary>
	/// Creates the chain on demand, so a component that reads this before Start still gets a built
	/// chain object.
	/// </summary>
	public ColliderChain ColliderChain{
		get {
			if(chain == null){
				CreateChain();
			}

			return chain;
		}
	}

	private void Start () {
		CreateChain();
	}

	/// <summary>
	/// Auto settings come from the bodies' positions at creation time: a second body 1 right and 1
	/// up of the first gives a distance of about 1.41 and a target angle of 45 degrees, the Atan2
	/// result being converted from radians. Properties are set while the new chain is still
	/// inactive, and the last call activates it if this object is active.
	/// </summary>
	private void CreateChain(){
		if(chain == null){
			chain = new ColliderChain(firstConnectedBody,secondConnectedBody,layerName);

			if(chainDistanceAutoConfigured){
				chainDistance = Vector2.Distance(firstConnectedBody.transform.position,secondConnectedBody.transform.position);
			}

			if (autoConfigureRotationTarget) {
				rotationTargetAngle = Mathf.Atan2(secondConnectedBody.transform.position.y-firstConnectedBody.transform.position.y,secondConnectedBody.transform.position.x-firstConnectedBody.transform.position.x) * Mathf.Rad2Deg;
			}

			SetChainProperties();

			// The override ignores its argument and copies IsActive onto ChainActive, which builds
			// or hides the links.
			OnActiveChanged(!IsActive);
		}
	}

	protected override void OnActiveChanged (bool previousActiveState)
	{
		if(chain != null){
			chain.ChainActive = IsActive;
		}
	}

	/// <summary>
	/// Switches simulation only when the player crosses cullDistance; cullActive remembers the
	/// current state so ToggleSimulation is not called every frame, and a distance exactly equal to
	/// cullDistance changes nothing.
	/// </summary>
	private void Update(){
		if(cullPlayerDistance){
			float distance = Vector2.Distance(PlayerInfo.Instance.PlayerCenterPoint, firstConnectedBody.transform.position);

			if(distance > cullDistance && !cullActive){
				cullActive = true;
				chain.ToggleSimulation(false);
			}else if(distance < cullDistance && cullActive){
				cullActive = false;
				chain.ToggleSimulation(true);
			}
		}
	}

	/// <summary>
	/// Runs when inspector values change; before Start the chain is null, so both calls do nothing.
	/// </summary>
	private void OnValidate(){
		SetChainProperties();

		OnActiveChanged(!IsActive);
	}

	/// <summary>
	/// Link count is set first so that, when an active chain gets a new count, the rebuild happens
	/// before the remaining values are applied to the new links.
	/// </summary>
	private void SetChainProperties(){
		if(chain != null){
			chain.ChainLinkCount = chainLinkCount;
			chain.ChainDistance = chainDistance;
			chain.ChainMass = chainMass;
			chain.ChainFrequency = chainFrequency;
			chain.ChainDampening = chainDampening;
			chain.RotationFrequency = rotationFrequency;
			chain.RotationDampening = rotationalDampening;
			chain.RotationTargetAngle = rotationTargetAngle;
			chain.ColliderHeight = colliderRadius;
			chain.CollidersEnabled = collidersEnabled;
			chain.RigidDistance = rigidDistance;
		}
	}
}
