/*
 * Rebuilds the ice lake on this object whenever the respawn system resets it, by calling
 * ResetLake.
 */
using UnityEngine;

[RequireComponent(typeof(IceLakeBuilder))]
public class IceLakeReset : RespawnResettable
{
    IceLakeBuilder builder;

	// Use this for initialization
	void Start ()
    {
        builder = GetComponent<IceLakeBuilder>();
	}

    public override void ResetObject()
    {
        builder.ResetLake();
    }
}
