/*
 * Shows crack particles and then swaps this ice piece for a buoyant platform. Start caches the
 * SlipperySurface and spawns a particle object with emission off. TriggerBreak broadcasts
 * BreakStarted, turns emission on and schedules a callback after breakTime. The callback spawns
 * the platform, broadcasts PlatformBroke and destroys this piece with its particles. TriggerBreak
 * needs Start to have run first, since it uses the cached particle system.
 */
using DaltaFen.Helper;
using UnityEngine;

public class BreakIceLakePiece : MonoBehaviour
{
    [SerializeField]
    private float breakTime;

    [SerializeField]
    private float buoyantPlatformDestroyTime;

    [SerializeField]
    private GameObject buoyantPlatformPrefab;

    [SerializeField]
    private GameObject breakingParticlesPrefab;

    private Coroutine breakRoutine;

    private SlipperySurface slipperySurface;
    private ParticleSystem breakingParticles;

    public readonly EventBroadcaster BreakStarted = new EventBroadcaster();
    public readonly EventBroadcaster PlatformBroke = new EventBroadcaster();

    public float BreakTime
    {
        get { return breakTime; }
        set { breakTime = value; }
    }

    public float BuoyantPlatformDestroyTime
    {
        get { return buoyantPlatformDestroyTime; }
        set { buoyantPlatformDestroyTime = value; }
    }

    public GameObject BuoyantPlatformPrefab
    {
        get { return buoyantPlatformPrefab; }
        set { buoyantPlatformPrefab = value; }
    }

    public GameObject BreakingParticlesPrefab
    {
        get { return breakingParticlesPrefab; }
        set { breakingParticlesPrefab = value; }
    }

    public void TriggerBreak()
    {
        BreakStarted.Broadcast();
        // Start break particles
        var emission = breakingParticles.emission;
        emission.enabled = true;

        // The returned Coroutine is kept so that TriggerDestroy can stop it on the LifetimeManager
        // that runs it.
        breakRoutine = LifetimeManager.Instance.PausableDelayedCallback(breakTime, () =>
        {
            // Create the new buoyant piece of level
            if (buoyantPlatformPrefab != null)
            {
                GameObject newPiece = Instantiate(buoyantPlatformPrefab, transform.position, Quaternion.identity);
                // A DestroyTimer already on the prefab is reused, and one is added only if absent,
                // so every spawned platform is removed after buoyantPlatformDestroyTime.
                DestroyTimer destroyTimer = newPiece.GetComponent<DestroyTimer>();
                if (destroyTimer == null)
                {
                    destroyTimer = newPiece.AddComponent<DestroyTimer>();
                }

                destroyTimer.DestroyTime = buoyantPlatformDestroyTime;

                // The platform takes this piece's parent rather than this piece, because this
                // piece is destroyed right after.
                newPiece.transform.parent = transform.parent;
            }

            PlatformBroke.Broadcast();
            
            TriggerDestroy();
        });
    }

    private void Start()
    {
        slipperySurface = GetComponent<SlipperySurface>();

        // The particle object is destroyed separately in TriggerDestroy along with this one.
        var breakingParticlesObj = PrefabHelper.Instantiate(breakingParticlesPrefab, gameObject, new Vector3(0, .3f));
        breakingParticles = breakingParticlesObj.GetComponent<ParticleSystem>();
        var emission = breakingParticles.emission;
        emission.enabled = false;
    }

    private void TriggerDestroy()
    {
        if (breakRoutine != null)
        {
            LifetimeManager.Instance.StopCoroutine(breakRoutine);
        }
        // The slippery surface is told about the destruction before the GameObject goes.
        slipperySurface.Destroyed();

        Destroy(gameObject);
        Destroy(breakingParticles.gameObject);
    }
}
