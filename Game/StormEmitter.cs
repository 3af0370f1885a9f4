/*
 * Repeatedly cycles a ForcePushZone off and on, ramping its force in and out while snow particles
 * and screen shake run alongside. Start records the zone's configured force as full strength,
 * disables emission, starts the loop and makes the particles' x velocity negative. Each cycle
 * waits while off, starts particles and shake, waits forceWaitTime, and ramps force up over the
 * warm-up time. It then holds, stops the particles and ramps force down over the cool-down time.
 * The waits pause with the game; the ramp loops don't check pause.
 */
using System.Collections;
using UnityEngine;


[RequireComponent(typeof(ForcePushZone))]
public class StormEmitter : MonoBehaviour {

    [SerializeField]
    [Tooltip("The amount of time a storm emitter remains on")]
    private float OnTime = 1.0f;
    [SerializeField]
    [Tooltip("The amount of time the storm emitter remains off")]
    private float OffTime = 1.0f;
    [SerializeField]
    [Tooltip("The snow particle effects")]
    private ParticleSystem snowParticles;
    [SerializeField]
    [Tooltip("The amount of time to turn the snow particles on before the main storm emitter is turned on so they have a chance to warm up")]
    private float particlesWarmUpTime;
    [SerializeField]
    [Tooltip("The amount of time the emitter waits before applying any force")]
    private float forceWaitTime;
    [SerializeField]
    [Tooltip("The amount of time to turn the snow particles off before the storm emitter is turned off to allow them to cool down")]
    private float particlesCoolDownTime;
    [SerializeField]
    [Tooltip("The amount the camera shakes while the storm is running position")]
    private float cameraShakePosition;
    [SerializeField]
    [Tooltip("The amount the camera shakes while the storm is running zoom")]
    private float cameraShakeZoom;
    [SerializeField]
    [Tooltip("The amount the camera shakes while the storm is running rotation")]
    private float cameraShakeRotaion;
    [SerializeField]
    [Tooltip("The origin of the camera shake")]
    private Transform cameraShakeOrigin;
    [SerializeField]
    [Tooltip("The distance the camera screenshake will become active")]
    private float cameraShakeDistance;

    private ForcePushZone forcePushZone;
    private Vector2 fullForce;
    private ParticleSystem.EmissionModule emission;

    private PauseControl pauseControl;

    private void Start() {
        pauseControl = PauseControl.Instance;
        forcePushZone = GetComponent<ForcePushZone>();
        fullForce = forcePushZone.Force;

        emission = snowParticles.emission;
        emission.enabled = false;

        StartCoroutine(RunStormTransition());

        ParticleSystem.VelocityOverLifetimeModule velocity = snowParticles.velocityOverLifetime;
        ParticleSystem.MinMaxCurve velocityX = velocity.x;
        // Both ends of the x velocity curve are made non-positive, so snow drifts toward negative
        // x whatever sign was set on the particle system.
        if (velocityX.constantMin > 0) {
            velocityX.constantMin *= -1;
        }
        if (velocityX.constantMax > 0) {
            velocityX.constantMax *= -1;
        }
        velocity.x = velocityX;
    }

    private IEnumerator RunStormTransition() {
        while (true) {

            // Shortened by the warm-up and force delay so the off phase lasts about OffTime, e.g.
            // OffTime 3, warm-up 1 and delay 0.5 give a 1.5 s wait; the 0.01 floor keeps it
            // positive.
            float waitTime = OffTime;
            waitTime -= particlesWarmUpTime;
            waitTime -= forceWaitTime;
            waitTime = Mathf.Max(0.01f, waitTime);

            yield return Wait(waitTime);

            //Activate and warm up particle effects
            emission.enabled = true;

            float time = 0;
            float transitionTime = particlesWarmUpTime;

            // Shake is requested once per cycle, together with the particles and before the force
            // delay.
            ScreenShake.Instance.AddScreenShakeEvent(OnTime + particlesCoolDownTime, particlesWarmUpTime, particlesCoolDownTime, cameraShakePosition, cameraShakeZoom, cameraShakeRotaion, cameraShakeOrigin, cameraShakeDistance);

            yield return Wait(forceWaitTime);

            while (time < transitionTime) {
                // Force rises linearly, e.g. 0.5 s into a 2 s warm-up gives half the full force; a
                // zero warm-up skips the loop and goes straight to full force.
                float forceRatio = Mathf.InverseLerp(0, transitionTime, time);
                forcePushZone.Force = fullForce * forceRatio;

                time += Time.deltaTime;
                yield return null;
            }

            forcePushZone.Force = fullForce;

            // The hold is OnTime minus the cool-down, so with the ramp-down the on phase lasts
            // about OnTime; a negative value ends the wait at once.
            yield return Wait(OnTime - particlesCoolDownTime);

            emission.enabled = false;

            time = 0;
            transitionTime = particlesCoolDownTime;

            while (time < transitionTime) {
                // With its ends reversed, InverseLerp falls from 1 to 0 as time grows.
                float forceRatio = Mathf.InverseLerp(transitionTime, 0, time);
                forcePushZone.Force = fullForce * forceRatio;

                time += Time.deltaTime;
                yield return null;
            }

            // The last ramp step stops short of zero, so the force is cleared exactly here.
            forcePushZone.Force = Vector2.zero;
        }
    }

    private IEnumerator Wait(float time) {
        float currentTime = 0;

        // The pause check runs before each increment, so paused frames add no time.
        while (currentTime < time) {
            while (pauseControl.IsPaused) {
                yield return null;
            }

            currentTime += Time.deltaTime;
            yield return null;
        }
    }
}
