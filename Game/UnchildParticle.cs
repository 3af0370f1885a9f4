/*
 * Detaches this particle system from its parent, stops new emission, and destroys it five seconds
 * later.
 */
using UnityEngine;

public class UnchildParticle : MonoBehaviour
{
	private ParticleSystem emit;

	void Start()
	{
		ParticleSystem system = GetComponent<ParticleSystem>();

		system.transform.parent = null;

		var emission = system.emission;
		emission.rate = new ParticleSystem.MinMaxCurve(0);

		Destroy(system.gameObject, 5);
	}
}
