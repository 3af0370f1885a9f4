/*
 * Builds a physics rope between two 2D rigid bodies. It places a chosen number of link objects,
 * each with its own Rigidbody2D, on the straight line between the bodies and joins each one to its
 * neighbour with a spring joint and an angle spring joint. An optional distance joint holds the
 * two ends apart. All links sit under one container object, so hiding or deleting that container
 * hides or deletes the whole chain. While the chain is active, property setters push their new
 * values onto the joints and bodies through UpdateChainProperties.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ColliderChain{
	private class ChainLink{
		public GameObject GameObject{get;set;}
		public Rigidbody2D RigidBody{get;set;}
		public ColliderChainLineCollider Collider {get;set;}
	}

	private Rigidbody2D firstConnectedBody;
	private Rigidbody2D secondConnectedBody;

	private float chainDistance;
	private float chainMass;
	private float chainFrequency;
	private float chainDampening;
	private float chainBreakForce;
	private float rotationFrequency;
	private float rotationDampening;
	private float rotationTargetAngle;
	private float colliderHeight;
	private int chainLinkCount;
	private bool chainActive;
	private bool collidersEnabled;
	private bool rigidDistance;
	private string layer;
	private DistanceJoint2D distanceJoint;

	private GameObject parentContainer;
	private List<ChainLink> chainLinks = new List<ChainLink>();
	private List<SpringJoint2D> springJoints = new List<SpringJoint2D>();
	private List<AngleSpringJoint> angleSpringJoints = new List<AngleSpringJoint>();

	public readonly EventBroadcaster ChainCreated = new EventBroadcaster();
	public readonly EventBroadcaster OnCollision = new EventBroadcaster();

	/// <summary>
	/// Starts inactive with one link and a rest length equal to the bodies' current distance, so
	/// both bodies must already be placed; nothing is built until CreateChain runs or ChainActive
	/// is set.
	/// </summary>
	public ColliderChain(Rigidbody2D firstConnectedBody, Rigidbody2D secondConnectedBody,string layer){
		this.firstConnectedBody = firstConnectedBody;
		this.secondConnectedBody = secondConnectedBody;
		this.layer = layer;

		chainDistance = BodyDistance;
		chainMass = 1;
		chainFrequency = 1;
		chainDampening = 0;
		chainBreakForce = float.PositiveInfinity;
		chainLinkCount = 1;
		rotationFrequency = 0;
		rotationDampening = 0;
		colliderHeight = 1;
		collidersEnabled = true;
	}

	/// <summary>
	/// Setting it calls CreateChain or DestroyChain, and both ignore a call that matches the
	/// current state; DestroyChain here only hides the links, keeping them for reuse.
	/// </summary>
	public bool ChainActive{
		get{
			return chainActive;
		} set {
			if(value){
				CreateChain();
			}else{
				DestroyChain();
			}
		}
	}

	public float ChainDistance{
		get{
			return chainDistance;
		} set{
			// Unlike the other setters, this one rewrites the joints only when the length really
			// changes.
			float previousDistance = chainDistance;

			this.chainDistance = value;

			if(chainDistance != previousDistance){
				UpdateChainProperties();
			}
		}
	}

	public float ChainMass{
		get{
			return this.chainMass;
		}set{
			this.chainMass = value;
			UpdateChainProperties();
		}
	}

	public float ChainFrequency{
		get{
			return chainFrequency;
		}set{
			this.chainFrequency = value;
			UpdateChainProperties();
		}
	}

	public float ChainDampening{
		get{
			return chainDampening;
		}set{
			this.chainDampening = value;
			UpdateChainProperties();
		}
	}

	public float ChainBreakForce{
		get{
			return chainBreakForce;
		}set{
			this.chainBreakForce = value;
			UpdateChainProperties();
		}
	}

	public float RotationFrequency{
		get{
			return rotationFrequency;
		}set{
			this.rotationFrequency = value;
			UpdateChainProperties();
		}
	}

	public float RotationDampening{
		get{
			return rotationDampening;
		}set{
			this.rotationDampening = value;
			UpdateChainProperties();
		}
	}

	public float RotationTargetAngle{
		get{
			return rotationTargetAngle;
		}set{
			this.rotationTargetAngle = value;
			UpdateChainProperties();
		}
	}

	public float ColliderHeight{
		get{
			return colliderHeight;
		}set{
			this.colliderHeight = value;
			UpdateChainProperties();
		}
	}

	public bool CollidersEnabled{
		get{
			return this.collidersEnabled;
		}set{
			this.collidersEnabled = value;
			UpdateChainProperties();
		}
	}

	public int ChainLinkCount{
		get{
			return chainLinkCount;
		}set{
			int previousValue = chainLinkCount;

			this.chainLinkCount = value;

			// Existing links cannot take a different count, so an active chain is deleted and
			// rebuilt from scratch, and an inactive chain's links are deleted for the next CreateChain.
			if(chainLinkCount != previousValue){
				if(chainActive){
					DestroyChain(true);
					CreateChain();
				}else if(chainLinks.Count > 0){
					DestoryChainGameobjects();
				}
			}
		}
	}

	public bool RigidDistance{
		get{ 
			return rigidDistance;
		}set{
			this.rigidDistance = value;

			if(rigidDistance){
				CreateBodyDistanceJoint();
			}else{
				DestroyBodyDistanceJoint();
			}
		}
	}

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

	public GameObject ChainParent{
		get{ 
			return parentContainer;
		}
	}

	private float BodyDistance{
		get{ 
			return Vector2.Distance(firstConnectedBody.transform.position, secondConnectedBody.transform.position);
		}
	}

	private Vector3 BodyAveragePosition{
		get{
			return (firstConnectedBody.transform.position + secondConnectedBody.transform.position) / 2;
		}
	}

	/// <summary>
	/// The first activation builds the links; later ones show the hidden links again and move them
	/// back onto the straight line between the bodies.
	/// </summary>
	public void CreateChain(){
		if(!chainActive){
			chainActive = true;

			CreateBodyDistanceJoint();

			if(chainLinks.Count == 0){
				CreateChainGameobjects();
			}else{
				SetChainGameobjectsActive(true);
			}
		}
	}

	/// <summary>
	/// By default the link objects are only deactivated so the next CreateChain can reuse them;
	/// passing true deletes them and empties the joint lists.
	/// </summary>
	public void DestroyChain(bool deleteGameObjects = false){
		if(chainActive){
			chainActive = false;

			DestroyBodyDistanceJoint();

			if(deleteGameObjects){
				DestoryChainGameobjects();
			}else{
				SetChainGameobjectsActive(false);
			}
		}
	}

	/// <summary>
	/// The array must hold chainLinkCount + 2 entries: with 3 links it takes 5, filled as first
	/// body, the three links in order, then second body. It reads chainLinks, so the chain must
	/// already be built.
	/// </summary>
	public void GetPoints(Vector3[] array){
		if(array.Length != chainLinkCount+2){
			throw new ArgumentException("The cache array must have the same number of records as the links in the chain");
		}

		array[0] = firstConnectedBody.transform.position;

		for(int i = 0;i < chainLinkCount;i++){
			array[i+1] = chainLinks[i].GameObject.transform.position;
		}

		array[chainLinkCount+1] = secondConnectedBody.transform.position;
	}

	public void ResetAngleJointsAngle(){
		foreach(AngleSpringJoint angleJoint in angleSpringJoints){
			angleJoint.ResetTargetAngle();
		}
	}

	public void ApplyForce(Vector2 force){
		foreach(ChainLink link in chainLinks){
			link.RigidBody.AddForce(force);
		}
	}

	/// <summary>
	/// Also switches the two end bodies, so they stop and start together with the links.
	/// </summary>
	public void ToggleSimulation(bool enabled){
		foreach(ChainLink link in chainLinks){
			link.RigidBody.simulated = enabled;
		}

		firstConnectedBody.simulated = enabled;
		secondConnectedBody.simulated = enabled;
	}

	//Private methods

	private void CreateChainGameobjects(){
		parentContainer = new GameObject("Collider chain container");
		parentContainer.layer = LayerMask.NameToLayer(layer);

		Rigidbody2D previousBody = firstConnectedBody;

		for(int i = 0;i < chainLinkCount;i++){
			ChainLink link = new ChainLink();

			link.GameObject = new GameObject("chain link - "+i);
			link.GameObject.layer = LayerMask.NameToLayer(layer);
			link.GameObject.transform.parent = parentContainer.transform;
			link.GameObject.transform.position = GetLinkPosition(i);
			link.RigidBody = link.GameObject.AddComponent<Rigidbody2D>();
			link.RigidBody.constraints = RigidbodyConstraints2D.FreezeRotation;

			AddSpringJoint(link.GameObject,previousBody);
			AddAngleJoint(link.GameObject,previousBody);

			previousBody = link.RigidBody;

			chainLinks.Add(link);
		}

		previousBody = secondConnectedBody;
		ChainLink lastLink = chainLinks[chainLinks.Count-1];

		AddSpringJoint(lastLink.GameObject,secondConnectedBody);
		// This angle joint sits on the second body and points back at the last link, so it lies
		// outside the container and DestoryChainGameobjects removes it on its own.
		AddAngleJoint(secondConnectedBody.gameObject,lastLink.RigidBody);

		// Colliders are added only after every link exists, because their anchors refer to the
		// neighbouring links' transforms.
		for(int i = 0;i < chainLinkCount;i++){
			ChainLink currentLink = chainLinks[i];

			currentLink.Collider = currentLink.GameObject.AddComponent<ColliderChainLineCollider>();
			currentLink.Collider.SetColliderEnabled(collidersEnabled);

			//Setup line anchor A
			if(i == 0){
				currentLink.Collider.AnchorA = new ColliderChainLineCollider.LineColliderAnchor(firstConnectedBody.transform);
			}else{
				// Inner anchors are midpoints between neighbouring links, so adjacent link
				// colliders meet at the same point and together span the chain from body to body.
				currentLink.Collider.AnchorA = new ColliderChainLineCollider.LineColliderAnchor(currentLink.GameObject.transform, chainLinks[i-1].GameObject.transform);
			}

			//Setup line anchor B
			if(i == chainLinkCount-1){
				currentLink.Collider.AnchorB = new ColliderChainLineCollider.LineColliderAnchor(secondConnectedBody.transform);
			}else{
				currentLink.Collider.AnchorB = new ColliderChainLineCollider.LineColliderAnchor(currentLink.GameObject.transform, chainLinks[i+1].GameObject.transform);
			}

			currentLink.Collider.OnCollision.AddListener((data)=>{
				this.OnCollision.Broadcast(data);
			});
		}

		// Applies the stored length, mass, spring and collider settings to the new objects before
		// listeners hear that the chain exists.
		UpdateChainProperties();

		ChainCreated.Broadcast();
	}

	private void AddSpringJoint(GameObject gameObject, Rigidbody2D connectedBody){
		SpringJoint2D spring = gameObject.AddComponent<SpringJoint2D>() as SpringJoint2D;
		spring.connectedBody = connectedBody;
		spring.autoConfigureDistance = false;

		springJoints.Add(spring);
	}

	private void AddAngleJoint(GameObject gameObject, Rigidbody2D connectedBody){
		AngleSpringJoint angleSpring = gameObject.AddComponent<AngleSpringJoint>();
		angleSpring.ConnectedBody = connectedBody;

		angleSpringJoints.Add(angleSpring);
	}

	/// <summary>
	/// Destroying the container also takes its child links and their joints. The lists are cleared
	/// so the next CreateChain rebuilds from nothing.
	/// </summary>
	private void DestoryChainGameobjects(){
		GameObject.Destroy(parentContainer);
		GameObject.Destroy(secondConnectedBody.gameObject.GetComponent<AngleSpringJoint>());

		parentContainer = null;

		chainLinks.Clear();
		springJoints.Clear();
		angleSpringJoints.Clear();
	}

	private void SetChainGameobjectsActive(bool active){
		parentContainer.SetActive(active);

		if(active){
			//Reset chain link positions to default lerp positions
			int i = 0;
			foreach(ChainLink link in chainLinks){
				link.GameObject.transform.position =  GetLinkPosition(i);

				i++;
			}
		}
	}

	/// <summary>
	/// Spreads the links evenly and strictly between the bodies by treating the ends as index -1
	/// and chainLinkCount: with 3 links, indices 0, 1 and 2 give 0.25, 0.5 and 0.75 of the way from
	/// the first body.
	/// </summary>
	private Vector3 GetLinkPosition(int linkIndex){
		float lerp = Mathf.InverseLerp(-1,chainLinkCount, linkIndex);;

		return Vector3.Lerp(firstConnectedBody.transform.position, secondConnectedBody.transform.position, lerp);
	}

	/// <summary>
	/// Does nothing while the chain is inactive. The total length and mass are split evenly: with
	/// distance 8 and 3 links there are 4 springs of length 2, and a mass of 3 gives each link 1.
	/// </summary>
	private void UpdateChainProperties(){
		if(chainActive){
			float updatedDistance = chainDistance / springJoints.Count;
			float updatedMass = chainMass / chainLinks.Count;

			if(rigidDistance){
				distanceJoint.distance = chainDistance;
			}

			foreach(SpringJoint2D springJoint in springJoints){
				springJoint.distance = updatedDistance;
				springJoint.frequency = chainFrequency;
				springJoint.dampingRatio = chainDampening;

				// Skips the assignment only when both the joint's value and the chain's value are
				// infinite; a finite value on either side is overwritten with the chain's.
				if(springJoint.breakForce != float.PositiveInfinity || chainBreakForce != float.PositiveInfinity){
					springJoint.breakForce = chainBreakForce;
				}
			}

			foreach(AngleSpringJoint angleJoint in angleSpringJoints){
				angleJoint.Frequency = rotationFrequency;
				angleJoint.DampenRatio = rotationDampening;
				angleJoint.TargetAngle = rotationTargetAngle;
			}

			foreach(ChainLink link in chainLinks){
				link.RigidBody.mass = updatedMass;
				link.Collider.SetColliderEnabled(collidersEnabled);
			}
		}
	}

	/// <summary>
	/// Adds the joint to the first body only when RigidDistance is on and no joint exists yet, so
	/// repeated calls never stack joints; it holds the ends at chainDistance rather than at their
	/// current spacing.
	/// </summary>
	private void CreateBodyDistanceJoint(){ 
		if(rigidDistance && distanceJoint == null){
			distanceJoint = firstConnectedBody.gameObject.AddComponent<DistanceJoint2D>();

			distanceJoint.connectedBody = secondConnectedBody;
			distanceJoint.autoConfigureConnectedAnchor = false;
			distanceJoint.autoConfigureDistance = false;
			distanceJoint.distance = chainDistance;
		}
	}

	private void DestroyBodyDistanceJoint(){
		if(distanceJoint != null){
			GameObject.Destroy(distanceJoint);
			distanceJoint = null;
		}
	}
}
