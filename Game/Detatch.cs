/*
 * When this object is disabled, detaches the assigned particle system so the effect plays on, then
 * destroys it five seconds later.
 */
using UnityEngine;


public class Detatch : MonoBehaviour
{
    [SerializeField]
    public ParticleSystem ParticleSystem;

    private bool appQuiting;

    void OnDisable()
    {
        if (!appQuiting)
        {
            ParticleSystem.transform.parent = null;
            Destroy(ParticleSystem.gameObject, 5f);
        }
    }

    void OnApplicationQuit()
    {
        appQuiting = true;
    }
}
