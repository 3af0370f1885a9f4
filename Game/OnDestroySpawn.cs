using UnityEngine;

/// <summary>
/// Spawns Prefab where this object was when it is destroyed (e.g. the effect of a breaking piece).
/// The spawned object is not parented, so it outlives whatever destroyed this one.
/// </summary>
public class OnDestroySpawn : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The prefab spawned when this object is destroyed")]
    private GameObject prefab;

    public GameObject Prefab
    {
        get { return prefab; }
        set { prefab = value; }
    }

    private void OnDestroy()
    {
        // Nothing is spawned while the application shuts down.
        if (prefab == null || LifetimeManager.ApplicationQuiting)
        {
            return;
        }

        Instantiate(prefab, transform.position, transform.rotation);
    }
}
