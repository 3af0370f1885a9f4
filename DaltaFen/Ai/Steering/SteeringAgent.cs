using System.Collections.Generic;
using UnityEngine;

namespace DaltaFen.Ai.Steering
{
    /// <summary>
    /// Moves its object each frame by the weighted sum of what its steering behaviours ask, never
    /// faster than MaxVelocity.
    /// </summary>
    public class SteeringAgent : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("The fastest the agent may move, in units per second")]
        private float maxVelocity = 1.0f;
        public float MaxVelocity { get { return maxVelocity; } set { maxVelocity = value; } }

        private Vector2 currentVelocity = Vector2.zero;
        public Vector2 CurrentVelocity { get { return currentVelocity; } }

        private List<SteeringBehaviour> steeringBehaviours = new List<SteeringBehaviour>();

        public void RegisterSteeringBehaviour(SteeringBehaviour behaviour)
        {
            steeringBehaviours.Add(behaviour);
        }

        public void DeregisterSteeringBehaviour(SteeringBehaviour behaviour)
        {
            steeringBehaviours.Remove(behaviour);
        }

        private void Update()
        {
            // Each behaviour returns a change of velocity (desired minus current), so one behaviour
            // of weight 1 sets the velocity to the one it desires.
            Vector2 steering = Vector2.zero;
            foreach (SteeringBehaviour behaviour in steeringBehaviours)
                steering += behaviour.GetVelocity() * behaviour.Weight;

            currentVelocity += steering;
            if (currentVelocity.magnitude > maxVelocity)
                currentVelocity = currentVelocity.normalized * maxVelocity;

            transform.position += (Vector3)(currentVelocity * Time.deltaTime);
        }
    }
}
