/*
 * Makes an object a pickup that hides itself when its area trigger fires and can later glide back
 * into place. On collection it reports to CollectableSeedManager, which counts it and remembers
 * the collecting player. If that player dies first, the manager reactivates the seed at the player
 * and calls ActivateMoveToStartPos. SeedOrder ranks the seed among all seeds and selects its UI
 * slot.
 */
using UnityEngine;
using System.Linq;
using System.Collections;

[RequireComponent(typeof(AreaTriggerComponent))]
public class CollectableSeed : MonoBehaviour {

    private const float MoveToStartPosTime = 1;
    private const int BurstParticleEffectCount = 30;

    [SerializeField]
    private GameObject trailParticleEffect;
    [SerializeField]
    private ParticleSystem burstParticleEffect;
    [SerializeField]
    [Tooltip("Whether this collectable seed should deactivate immediately on collection or wait for animation")]
    private bool deactivateImmediatly;

    private ParticleSystem[] trailParticles;
    private Vector2 startPosition;
    private SkinnedMeshRenderer meshRenderer;
    private Collider2D collider2d;
    private MovementPath movementPath;

    private static CollectableSeed lastCollectedSeed;

    /// <summary>
    /// The order of the seed, where is it in order, x/y axes
    /// </summary>
    public int SeedOrder { get; private set; }
    /// <summary>
    /// The event to fire when the seed is collected
    /// </summary>
    public readonly EventBroadcaster SeedCollected = new EventBroadcaster();

    public void ActivateMoveToStartPos() {
        StartCoroutine(MoveToStartPos());
    }

    private void Start() {
        trailParticles = trailParticleEffect.GetComponentsInChildren<ParticleSystem>();
        meshRenderer = GetComponent<SkinnedMeshRenderer>();
        collider2d = GetComponent<Collider2D>();
        movementPath = GetComponent<MovementPath>();
        burstParticleEffect.Stop();
        startPosition = transform.position;
        // AddCollectedSeed runs before RegisterLastCollectedSeed, so the manager's SeedCollected
        // listeners see the new count first; the payload is cast to read which player collected
        // the seed.
        GetComponent<AreaTriggerComponent>().TriggerEnterEvent.AddListener((object data) => {
            var triggerData = (CollisionHandler.TriggerEventArguments)data;
            CollectableSeedManager.Instance.AddCollectedSeed(this);
            CollectableSeedManager.Instance.RegisterLastCollectedSeed(this, triggerData.BlobCollision.PlayerData);
            SeedCollected?.Broadcast(null);
            SwitchVibrationController.Instance.AddEvent(SwitchVibrationEventPresets.TrippleTapHighFreq);
            gameObject.SetActive(false);
            // Renderer and collider are switched off too, so they stay off when the manager
            // reactivates the object, until MoveToStartPos restores them.
            if (meshRenderer != null) {
                meshRenderer.enabled = false;
            }
            collider2d.enabled = false;
            var cullGameobjectDistance = GetComponent<CullGameobjectDistance>();
            if (cullGameobjectDistance != null) cullGameobjectDistance.Deregister();
        });

        FindSeedOrder();
    }

    private void FindSeedOrder() {
        var seeds = FindObjectsOfType<CollectableSeed>() as System.Collections.Generic.IEnumerable<CollectableSeed>;
        if (SceneUtilities.CurrentSceneName == "1.9") {
            seeds = seeds.OrderBy(s => s.transform.position.y);
        }
        else {
            seeds = seeds.OrderBy(s => s.transform.position.x);
        }

        // Example: seeds at x = 4, -3 and 9 sort to -3, 4, 9, so the seed at x = 4 gets SeedOrder
        // 1; in the scene "1.9" y is used instead.
        SeedOrder = seeds.Select((s, i) => new { seed = s, index = i }).Where(s => s.seed == this).Select(s => s.index).First();
    }
    
    private IEnumerator MoveToStartPos() {
        var startPos = (Vector2)transform.position;
        float time = 0;
        while (time < MoveToStartPosTime) {
            float amount = Mathf.InverseLerp(0, MoveToStartPosTime, time);
            transform.position = Vector2.Lerp(startPos, startPosition, amount);
            time += Time.deltaTime;
            yield return null;
        }
        // Snaps to the exact start position after the loop, whose last frame stops short of 1;
        // rendering and collision return only now, so the seed can't be recollected mid-glide.
        transform.position = startPosition;
        if (meshRenderer != null) {
            meshRenderer.enabled = true;
        }
        collider2d.enabled = true;
        burstParticleEffect.Emit(BurstParticleEffectCount);
    }
}
