/*
 * Steers toward a fixed point at full speed without slowing. It returns desired minus current
 * velocity, so at the point itself it only cancels the current motion.
 */
using UnityEngine;

namespace DaltaFen.Ai.Steering
{
    public class Seek : SteeringBehaviour
    {
        [SerializeField]
        [Tooltip("The target point to seek towards")]
        private Vector2 targetPoint = Vector2.zero;
        public Vector2 TargetPoint { get { return targetPoint; } set { targetPoint = value; } }

        public override Vector2 GetVelocity()
        {
            return (targetPoint - (Vector2)transform.position).normalized * agent.MaxVelocity - agent.CurrentVelocity;
        }

    }
}
