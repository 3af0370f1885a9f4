/*
 * Steers an agent toward a fixed point and brings it to rest. Outside the slow radius it asks for
 * full speed, inside it scales speed down linearly, and inside the stop radius it asks for none.
 * GetVelocity returns the desired velocity minus the agent's current velocity, so the result is a
 * correction rather than a velocity.
 */
using UnityEngine;

namespace DaltaFen.Ai.Steering
{
    public class Arrive : SteeringBehaviour
    {
        [SerializeField]
        [Tooltip("The target the agent will seek towards")]
        private Vector2 targetPoint = Vector2.zero;
        public Vector2 TargetPoint { get { return targetPoint; } set { targetPoint = value; } }

        [SerializeField]
        [Tooltip("The radius at which the agent will start to slow")]
        private float slowRadius = 1.0f;
        public float SlowRadius { get { return slowRadius; } set { slowRadius = value; } }

        [SerializeField]
        [Tooltip("The radius at which the agent will come to a complete stop")]
        private float stopRadius = 0.2f;
        public float StopRadius { get { return stopRadius; } set { stopRadius = value; } }

        [SerializeField]
        [Tooltip("Whether debug info should be drawn in the scene view")]
        private bool drawGizmos = false;

        public override Vector2 GetVelocity()
        {
            float distance = Vector3.Distance(transform.position, targetPoint);
            Vector2 targetVelocity = (targetPoint - (Vector2)transform.position).normalized;

            // For example, with slowRadius 1, stopRadius 0.2, distance 0.6 and MaxVelocity 5, the
            // speed is 5 × (0.6 − 0.2) / 0.8 = 2.5. The ramp reaches zero at the stop radius and
            // full speed at the slow radius.
            if (distance < stopRadius) targetVelocity = Vector2.zero;
            else if (distance < slowRadius) targetVelocity *= agent.MaxVelocity * ((distance - stopRadius) / (slowRadius - stopRadius));
            else targetVelocity *= agent.MaxVelocity;

            return targetVelocity - agent.CurrentVelocity;
        }

        private void OnDrawGizmos()
        {
            if (drawGizmos)
            {
                Gizmos.color = Color.blue;
                Gizmos.DrawWireSphere(targetPoint, slowRadius);

                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(targetPoint, stopRadius);
            }
        }
    }
}
