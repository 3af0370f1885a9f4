/*
 * On reset, destroys every object the spawner made and restarts the toggler's timer. With
 * stopTimer set it then halts both the toggler and the spawn routine; otherwise it spawns the next
 * object immediately.
 */
using UnityEngine;

[RequireComponent(typeof(GameObjectSpawner))]
[RequireComponent(typeof(TimeIntervalObjectToggler))]
public class ResetGameObjectSpawner : RespawnResettable {
    private GameObjectSpawner spawner;
    private TimeIntervalObjectToggler timeToggler;

    [SerializeField]
    private bool stopTimer;

    private void Start() {
        spawner = GetComponent<GameObjectSpawner>();
        timeToggler = GetComponent<TimeIntervalObjectToggler>();
    }

    public override void ResetObject() {
        spawner.DestroyAllObjects();

        timeToggler.ResetTimer();

        if(stopTimer) {
            timeToggler.IsActive = false;
            spawner.StopSpawnRoutine();
        } else {
            spawner.RespawnNextImmediatly();
        }
    }
}
