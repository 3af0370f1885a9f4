/*
 * Makes an agent run from another agent once that agent is within fleeRadius. It aims away from
 * where the target is predicted to be, not where it is now. Outside the radius it returns zero and
 * so adds no steering.
 */
using UnityEngine;

namespace DaltaFen.Ai.Steering
{
    public class Evade : SteeringBehaviour
    {
        [SerializeField]
        [Tooltip("The target agent to avoid")]
        private SteeringAgent targetAgent;
        public SteeringAgent TargetAgent { get { return targetAgent; } set { targetAgent = value; } }

        [SerializeField]
        [Tooltip("The radius around the target agent at which point we should start evading")]
        private float fleeRadius = 1.0f;
        public float FleeRadius { get { return fleeRadius; } set { fleeRadius = value; } }

        [SerializeField]
        [Tooltip("Whether debug info should be drawn in the scene view")]
        private bool drawGizmos = false;

        public override Vector2 GetVelocity()
        {
            float distance = Vector3.Distance(transform.position, targetAgent.transform.position);
            if (distance < fleeRadius)
            {
                // The prediction horizon grows with distance. At distance 0.5 and a target
                // MaxVelocity of 2 it is 0.25, so a target moving at (4, 0) is treated as 1 unit
                // further along its path.
                float lookAheadTime = distance / targetAgent.MaxVelocity;
                Vector2 targetPoint = (Vector2)targetAgent.transform.position + (targetAgent.CurrentVelocity * lookAheadTime);

                // The desired velocity points directly away from the predicted point,
                // and current velocity is subtracted from it.
                return -((targetPoint - (Vector2)transform.position).normalized * agent.MaxVelocity) - agent.CurrentVelocity;
            } else
            {
                return Vector2.zero;
            }
        }

        private void OnDrawGizmos()
        {
            if (drawGizmos)
            {
                Gizmos.color = Color.blue;
                Gizmos.DrawWireSphere(targetAgent.transform.position, fleeRadius);
            }
        }
    }
}
