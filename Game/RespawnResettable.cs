/*
 * Base class whose ResetObject override a checkpoint calls during its reset.
 */
using UnityEngine;

public abstract class RespawnResettable : MonoBehaviour {
    public abstract void ResetObject();
}
