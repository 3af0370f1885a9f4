/*
 * Drives this object's child particle systems as a push effect placed on the side opposite a given
 * direction, fading their emission in and out. Callers must keep calling EnableEmission each frame
 * while it should stay active, because Update switches it off once more than 20 frames pass
 * without a call. Fades run as one coroutine at a time, moving from the current emission amount to
 * the target over RAMP_UP_TIME.
 */
using System.Collections;
using UnityEngine;
using DaltaFen.Extensions;

public class SnowStormPushParticles : MonoBehaviour
{
    private const float PLAYER_RADIUS = 0.7f;
    private const float RAMP_UP_TIME = 0.2f;

    private ParticleSystem[] particleSystems;
    private float[] startingEmissionRate;

    private int lastActivatedFrame = 0;

    private float currentEmissionAmount;
    private bool currentlyEnabled;

    private Coroutine rampCoroutine;
    private float targetAmount;

    public void EnableEmission(bool enabled, Vector2 direction)
    {
        // The effect sits opposite the given direction: (2,0) normalizes to (1,0) and flips to
        // (-1,0), so the local position becomes (-0.7,0) and the rotation 180 degrees.
        direction.Normalize();
        direction *= -1;

        lastActivatedFrame = Time.frameCount;

        transform.localPosition = direction * PLAYER_RADIUS;
        transform.SetRotation(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);

        float target = enabled ? 1 : 0;
        // A new ramp starts only when the target changes, so repeated per-frame calls with the
        // same flag leave a running ramp alone.
        if(target != targetAmount)
        {
            if (rampCoroutine != null)
            {
                StopCoroutine(rampCoroutine);
            }

            rampCoroutine = StartCoroutine(RampParticlesRoutine(target));
        }
    }

    // Use this for initialization
    void Start()
    {
        particleSystems = GetComponentsInChildren<ParticleSystem>();
        startingEmissionRate = new float[particleSystems.Length];

        for (int i = 0; i < particleSystems.Length; i++)
        {
            // Each system's configured maximum rate is kept as its full-strength value, which
            // SetEmissionRate scales.
            startingEmissionRate[i] = particleSystems[i].emission.rate.constantMax;
        }

        EnableParticles(false);

        // In case we are visible, we play them so they look blended
        for (int i = 0; i < particleSystems.Length; i++)
        {
            particleSystems[i].Play();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Fades out once more than 20 frames pass since the last EnableEmission call; the zero
        // direction also moves the effect to the local origin.
        if (currentlyEnabled && Time.frameCount - lastActivatedFrame > 20)
        {
            EnableEmission(false, Vector2.zero);
        }
    }

    private IEnumerator RampParticlesRoutine(float targetAmount)
    {
        this.targetAmount = targetAmount;
        float startAmount = currentEmissionAmount;
        float time = 0;
        
        // Emission is enabled before the rate rises from zero; on a fade out it stays enabled
        // until the final rate of zero is set.
        if(targetAmount > 0 && !currentlyEnabled)
        {
            EnableParticles(true);
        }

        while (time < RAMP_UP_TIME)
        {
            // Linear fade: with RAMP_UP_TIME 0.2, at time 0.05 the rate is a quarter of the way
            // from start to target.
            float lerpAmount = Mathf.InverseLerp(0, RAMP_UP_TIME, time);
            SetEmissionRate(Mathf.Lerp(startAmount, targetAmount, lerpAmount));

            time += Time.deltaTime;
            yield return null;
        }

        SetEmissionRate(targetAmount);
        if(targetAmount == 0)
        {
            EnableParticles(false);
        }
        rampCoroutine = null;
    }

    private void SetEmissionRate(float amount)
    {
        currentEmissionAmount = amount;
        for (int i = 0; i < particleSystems.Length; i++)
        {
            ParticleSystem.EmissionModule emission = particleSystems[i].emission;
            ParticleSystem.MinMaxCurve rate = emission.rate;
            // The amount scales the saved rate: 0.5 on a saved rate of 40 gives 20.
            rate.constantMax = startingEmissionRate[i] * amount;
            emission.rate = rate;
        }
    }

    private void EnableParticles(bool enable)
    {
        currentlyEnabled = enable;
        for (int i = 0; i < particleSystems.Length; i++)
        {
            ParticleSystem.EmissionModule emission = particleSystems[i].emission;
            emission.enabled = enable;
        }
    }
}
