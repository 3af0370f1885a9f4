/*
 * Chases another agent by aiming at a predicted interception point. The look-ahead time is the
 * distance divided by the target's top speed, and the target's current velocity is projected over
 * that time. The result is full-speed travel toward that point minus the agent's current velocity.
 */
using UnityEngine;

namespace DaltaFen.Ai.Steering
{
    /// <summary>
    /// Will follow the target agent by calculating points of interception
    /// </summary>
    public class Pursue : SteeringBehaviour
    {
        [SerializeField]
        [Tooltip("The steering agent to pursue")]
        private SteeringAgent targetAgent;
        public SteeringAgent TargetAgent { get { return targetAgent; } set { targetAgent = value; } }

        public override Vector2 GetVelocity()
        {
            float lookAheadTime = Vector3.Distance(transform.position, targetAgent.transform.position) / targetAgent.MaxVelocity;
            Vector2 targetPoint = (Vector2)targetAgent.transform.position + (targetAgent.CurrentVelocity * lookAheadTime);

            return ((targetPoint - (Vector2)transform.position).normalized * agent.MaxVelocity) - agent.CurrentVelocity;
        }
    }
}
