/*
 * A scene-scoped registry of checkpoints, fetched through LifetimeManager. It holds the shared
 * respawn point, each player's own point with its active flag, and all registered points sorted
 * left to right by x. Checkpoints write these fields directly and RespawnPlayerComponent reads
 * them; the cycle methods step through the sorted list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RespawnSystem {
    public RespawnComponent CurrentRespawnPoint;
    public RespawnComponent PlayerOneRespawnPoint;
    public RespawnComponent PlayerTwoRespawnPoint;

    /// <summary>
    /// When a flag is true, that player respawns at its own point instead of the shared one; a
    /// shared checkpoint clears both flags.
    /// </summary>
    public bool PlayerOneActivated;
    public bool PlayerTwoActivated;

    private List<GameObject> respawnPoints = new List<GameObject>();

    private int spawnPointIndex;

    public static RespawnSystem Instance {
        get {
            return LifetimeManager.Instance.GetService<RespawnSystem>(LifetimeManager.Scope.Scene);
        }
    }

    public void AddRespawnPoint(GameObject respawnPoint) {
        respawnPoints.Add(respawnPoint);
        // The list is re-sorted after every add, so indexes follow x order, not registration
        // order.
        respawnPoints = SortRespawnPointsByX(respawnPoints);
    }

    public int GetRespawnPointIndex(GameObject respawnPoint) {
        for(var i = 0; i < respawnPoints.Count; i++) {
            if(respawnPoints[i] == respawnPoint) {
                return i;
            }
        }

        // Returned when the object was never registered.
        return -1;
    }

    private List<GameObject> SortRespawnPointsByX(List<GameObject> respawnPoints) {
        return new List<GameObject>(respawnPoints.ToArray().OrderBy(i => i.transform.position.x).ToArray());
    }

    /// <summary>
    /// The cursor spawnPointIndex is separate from CurrentRespawnPoint and starts at 0, so the
    /// first cycle selects index 1.
    /// </summary>
    public void CycleRespawnPoint() {
        Instance.CurrentRespawnPoint = GetNextRespawnPoint().GetComponent<RespawnComponent>();
    }

    public void CyclePreviousRespawnPoint() {
        Instance.CurrentRespawnPoint = GetPrevRespawnPoint().GetComponent<RespawnComponent>();
    }

    /// <summary>
    /// Wraps from the last point to the first: with 3 points, index 2 moves to 0.
    /// </summary>
    private GameObject GetNextRespawnPoint() {
        spawnPointIndex++;
        if(spawnPointIndex >= respawnPoints.Count) {
            spawnPointIndex = 0;
        }

        return respawnPoints.ElementAt(spawnPointIndex);
    }

    /// <summary>
    /// Stops at the first point instead of wrapping to the last.
    /// </summary>
    private GameObject GetPrevRespawnPoint() {
        spawnPointIndex--;
        if(spawnPointIndex < 0) {
            spawnPointIndex = 0;
        }

        return respawnPoints.ElementAt(spawnPointIndex);
    }
}
