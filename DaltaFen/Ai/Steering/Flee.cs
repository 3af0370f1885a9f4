using UnityEngine;

namespace DaltaFen.Ai.Steering
{
    public class Flee : SteeringBehaviour
    {
        [SerializeField]
        [Tooltip("The target point to flee from")]
        private Vector2 targetPoint = Vector2.zero;
        public Vector2 TargetPoint { get { return targetPoint; } set { targetPoint = value; } }

        [SerializeField]
        [Tooltip("The radius from the target point for which the agent should start fleeing")]
        private float fleeRadius = 1.0f;
        public float FleeRadius { get { return fleeRadius; } set { fleeRadius = value; } }

        [SerializeField]
        [Tooltip("Whether debug info should be drawn in the scene")]
        private bool drawGizmos = false;

        public override Vector2 GetVelocity()
        {
            // The target point becomes a Vector3 at z 0, so the agent's z adds to the distance.
            float distance = Vector3.Distance(transform.position, targetPoint);

            // Only reacts inside the radius. The desired velocity points directly away from the
            // target, and current velocity is subtracted from it; at distance 0 the direction
            // normalizes to zero and the result is the negated current velocity.
            if (distance < fleeRadius)
                return -((targetPoint - (Vector2)transform.position).normalized * agent.MaxVelocity) - agent.CurrentVelocity;
            else
                return Vector2.zero;
        }

        private void OnDrawGizmos()
        {
            if (drawGizmos)
            {
                Gizmos.color = Color.blue;
                Gizmos.DrawWireSphere(targetPoint, fleeRadius);
            }
        }
    }
}
