using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns a GameObject of the prefab specified when the conditions are met.
/// </summary>
public class GameObjectSpawner : EventTrigger
{
    #region Variables

    /// <summary>
    /// The amount of game objects that have existed.
    /// </summary>
    private static int totalCount = 0;

    /// <summary>
    /// The distance away from the camera center that the game object will culled and not spawned.
    /// Used to prevent too many game objects on screen at once.
    /// </summary>
    private const float SPAWN_DISTANCE = 100;

    /// <summary>
    /// The prefab to spawn.
    /// </summary>
    [SerializeField, Tooltip("The prefab of the particle effect to spawn")]
    private GameObject prefab;

    /// <summary>
    /// Each component is copied onto every spawned object and then sent "Initialise".
    /// </summary>
    [SerializeField]
    private List<MonoBehaviour> components;

    /// <summary>
    /// The maximum amount of game objects to allow on screen.
    /// </summary>
    [SerializeField, Range(1, 10), Tooltip("Don't change at runtime")]
    private int maximumObjects = 1;

    /// <summary>
    /// The coroutine of the delay.
    /// </summary>
    private Coroutine spawnDelayCoroutine;

    /// <summary>
    /// The delay before spawning another game object.
    /// </summary>
    [SerializeField]
    private float delay;

    /// <summary>
    /// Should the oldest objects be removed and replaced with newer?
    /// </summary>
    [SerializeField, Tooltip("Should the oldest objects be removed and replaced with newer?")]
    private bool replaceWithNewer;

    /// <summary>
    /// This is a temporary fix to the objedcts spawning everywhere in puttPanic.
    /// </summary>
    private bool useStrictCulling;
    private DuelPlayerCameraController cameraController;


    /// <summary>
    /// This is a queue storing all the objects.
    /// </summary>
    private Queue<GameObject> objects = new Queue<GameObject>();

    #endregion


    #region Methods

    /// <summary>
    /// Schedules a spawn after delay. When the callback runs, the spawn is skipped if the game is
    /// paused, if strict culling applies and the spawner is outside the camera bounds, or if it is
    /// more than SPAWN_DISTANCE from the main camera. A skipped spawn is not retried.
    /// </summary>
    public override void Action()
    {
        spawnDelayCoroutine = LifetimeManager.Instance.DelayedCallback(delay, () =>
        {
            if (PauseControl.Instance.IsPaused)
                return;

            if (useStrictCulling)
            {
                if (!cameraController.CameraBounds.Contains(transform.position))
                    return;
            }

            if (Vector2.Distance(Camera.main.transform.position, transform.position) > SPAWN_DISTANCE)
                return;

            // No delay is pending from here on.
            spawnDelayCoroutine = null;

            // if we have reached our limit and we want to replace the ones that have been around the longest then do the appropriate steps.
            if(objects.Count >= maximumObjects && replaceWithNewer)
            {
                // Cleanup objects that have been destryoed somehow
                for (int i = 0; i < objects.Count; i++)
                {
                    // Destroyed objects compare equal to null in Unity. Only entries at the front
                    // of the queue are dropped.
                    if (objects.Peek() == null)
                    {
                        objects.Dequeue();
                    }
                }

                if(objects.Count > 0 && objects.Peek() != null)
                {
                    // Frees a slot by destroying the oldest live object.
                    Destroy(objects.Dequeue());
                }
                
            }


            // Without replaceWithNewer nothing is removed here, so spawning stops once
            // maximumObjects entries are queued, until DestroyAllObjects clears them.
            if(objects.Count < maximumObjects)
            {
                objects.Enqueue(SpawnGameObject());
            }
        });
    }

    protected override void Start()
    {
        base.Start();

        // Strict culling applies only in scenes named "1.9" or "1.10", and only when the prefab
        // name does not contain "boulder" in any case. cameraController is fetched only in that
        // case, and only used then.
        useStrictCulling = (SceneUtilities.CurrentSceneName == "1.9" || SceneUtilities.CurrentSceneName == "1.10") &&
                           !prefab.name.ToLower().Contains("boulder");

        if (useStrictCulling)
        {
            cameraController = DuelPlayerCameraManager.Instance.DuelCameraController;
        }
    }

    /// <summary>
    /// Sets the delay coroutine to null and tries to replace an object.
    /// </summary>
    public void RespawnNextImmediatly()
    {
        // Cancels the pending delay. Action still waits delay before spawning.
        if (spawnDelayCoroutine != null)
            LifetimeManager.Instance.StopCoroutine(spawnDelayCoroutine);

        Action();
    }

    /// <summary>
    /// Stops the spawn routine from running.
    /// </summary>
    public void StopSpawnRoutine()
    {
        if (spawnDelayCoroutine != null)
        {
            LifetimeManager.Instance.StopCoroutine(spawnDelayCoroutine);
            spawnDelayCoroutine = null;
        }
    }

    /// <summary>
    /// Creates an instance of the prefab and copies components over if needed. Also initializes the components.
    /// </summary>
    /// <returns></returns>
    public GameObject SpawnGameObject()
    {
        GameObject construct = Instantiate(this.prefab, this.gameObject.transform.position, Quaternion.identity);
        // totalCount is shared by all spawners, so prefab "Rock" at count 3 is named "Rock3".
        construct.name = prefab.name + totalCount;

        foreach (var component in components)
        {
            var item = ComponentUtilities.CopyComponent(component, construct);
            item.SendMessage("Initialise", SendMessageOptions.DontRequireReceiver); // some components need to be initialized after they are all copied over, so we do it here if it has a method.
        }

        totalCount++;
        return construct;
    }

    /// <summary>
    /// Destroys all the objects the object spawner has created (if they still exist).
    /// </summary>
    public void DestroyAllObjects()
    {
        // Does not cancel a pending spawn.
        foreach (var obj in this.objects)
        {
            Destroy(obj);
        }

        // Clean up the references the object spawner has to those objects.
        this.objects.Clear();
    }
    #endregion
}
