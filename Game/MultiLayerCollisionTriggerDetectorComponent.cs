/*
 * Puts a trigger copy of this object's collider on the named layer through a
 * MultiLayerCollisionTriggerDetector, whose child object, not this one, takes the layer, and
 * re-broadcasts the detector's events on this component's own broadcasters. With useBounds set, it
 * ignores those events and instead tests one player's position against the trigger collider every
 * Update, broadcasting only player enter and exit.
 */
using UnityEngine;

[LinkedDocumentation("https://drive.example/multi-layer-collision-trigger")]
/// <summary>
/// A MultiLayerCollisionTriggerDetector for allowing entities on different physics layers to interact with other entities.
/// Places the gameObject this component is attached to on the given layerName.
/// The physics collider attached to this object must be at least as large, in extends, as all the colliders it should detect collisions against.
/// </summary>
public class MultiLayerCollisionTriggerDetectorComponent : MonoBehaviour {

	[SerializeField, Tooltip("The name of the layer to place the trigger collider upon")]
	private string layer;
	[SerializeField, Tooltip("Whether to only check the bounds of the collider instead of the trigger enter events")]
	private bool useBounds;
	public readonly EventBroadcaster TriggerEnter = new EventBroadcaster();
	public readonly EventBroadcaster TriggerExit = new EventBroadcaster();
	public readonly EventBroadcaster PlayerTriggerEnter = new EventBroadcaster();
	public readonly EventBroadcaster PlayerTriggerExit = new EventBroadcaster();
	public readonly EventBroadcaster PlayerTriggerStay = new EventBroadcaster();

	private MultiLayerCollisionTriggerDetector detector;
	[SerializeField, Tooltip("Whether the collider is static or not")]
	private bool isStatic = true;

	private PlayerData testBoundsPlayer;
	private Bounds? bounds;
	private Collider2D collider;
	private bool playerContained;

	public string Layer {
		get {
			return layer;
		}
		set {
			layer = value;
		}
	}

	void Start() {
		// NameToLayer returns -1 for an unknown name, which the detector reports as a bad layer.
		detector = new MultiLayerCollisionTriggerDetector(gameObject, LayerMask.NameToLayer(layer));
		if(!useBounds) {
			detector.TriggerEnter.AddListener(OnTriggerDetectorEnter);
			detector.TriggerExit.AddListener(OnTriggerDetectorExit);
			detector.PlayerTriggerEnter.AddListener(OnPlayerTriggerEnter);
			detector.PlayerTriggerExit.AddListener(OnPlayerTriggerExit);
			detector.PlayerTriggerStay.AddListener(OnPlayerTriggerStay);
		} else {
			// Player two is tested only on the "PlayerTwoPlatform" layer; every other layer tests
			// player one.
			testBoundsPlayer = (Layer == "PlayerTwoPlatform" ? PlayerInfo.Instance.PlayerTwoData : PlayerInfo.Instance.PlayerOneData);
		}
	}

	void Update() {
		if(useBounds) {
			// This is edge-triggered: playerContained remembers the last result, so enter and exit
			// each fire once per crossing rather than every frame.
			bool contained = detector.Collider.OverlapPoint(testBoundsPlayer.Transform.position);
			if(!playerContained && contained) {
				playerContained = true;
				PlayerTriggerEnter.Broadcast(new PlayerEventArguments(testBoundsPlayer));
			} else if(playerContained && !contained) {
				playerContained = false;
				PlayerTriggerExit.Broadcast(new PlayerEventArguments(testBoundsPlayer));
			}
		}
	}

	private void OnTriggerDetectorEnter() {
		if(!useBounds) {
			TriggerEnter.Broadcast(null);
		}
	}

	private void OnTriggerDetectorExit() {
		if(!useBounds) {
			TriggerExit.Broadcast(null);
		}
	}
	
	/// <summary>
	/// The PlayerEventArguments built by the detector is passed on unchanged.
	/// </summary>
	private void OnPlayerTriggerEnter(object data) {
		if(!useBounds) {
			PlayerTriggerEnter.Broadcast(data);
		}
	}
	
	private void OnPlayerTriggerExit(object data) {
		if(!useBounds) {
			PlayerTriggerExit.Broadcast(data);
		}
	}

	private void OnPlayerTriggerStay(object data) {
		if(!useBounds) {
			PlayerTriggerStay.Broadcast(data);
		}
	}
}
