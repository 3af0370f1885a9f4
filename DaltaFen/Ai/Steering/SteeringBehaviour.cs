/*
 * Base for behaviours that each compute a steering vector for the SteeringAgent on the same
 * object. Start looks up that agent and registers with it, and OnDestroy deregisters once Start
 * has set the agent.
 */
using UnityEngine;

namespace DaltaFen.Ai.Steering
{
    [RequireComponent(typeof(SteeringAgent))]
    public abstract class SteeringBehaviour : MonoBehaviour
    {
        protected SteeringAgent agent;

        [SerializeField]
        [Tooltip("The weight of this steering behaviour in relation to other composite behaviours")]
        private float weight = 1;
        public float Weight { get { return weight; } set { weight = value; } }

        public abstract Vector2 GetVelocity();

        private void Start()
        {
            agent = GetComponent<SteeringAgent>();
            agent.RegisterSteeringBehaviour(this);
        }

        private void OnDestroy()
        {
            if (agent != null) agent.DeregisterSteeringBehaviour(this);
        }
    }
}
