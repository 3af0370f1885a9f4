/*
 * Runs steering components through the engine loop. A Seek agent capped at MaxVelocity 2 heads for
 * a point 5 units away. Flee and Evade agents run from a threat that is then moved to just ahead
 * of each of them.
 */
using DaltaFen.Ai.Steering;
using UnityEngine;
using Xunit;

namespace Game.Tests.Library
{
    // Steering
    public class SteeringTests
    {
        [Fact]
        public void SeekingAgentReachesItsTargetAtMaxVelocity()
        {
            UnityEngine.EngineLoop.Reset();
            var go = new GameObject("Agent");
            var agent = go.AddComponent<SteeringAgent>();
            agent.MaxVelocity = 2;
            var seek = go.AddComponent<Seek>();
            seek.TargetPoint = new Vector2(3, 4);

            // One second at 2 units a second covers 2 of the 5 units.
            EngineLoop.Step(60);
            // The agent starts at the origin, 5 units from (3, 4). After 2 units it should be 3
            // units away and at full speed.
            Assert.InRange(Vector2.Distance(go.transform.position, seek.TargetPoint), 2.95f, 3.05f);
            Assert.InRange(agent.CurrentVelocity.magnitude, 1.99f, 2.01f);

            // Then it stays on the target, within one frame's step.
            EngineLoop.Step(120);
            // After 180 steps in all, a 2 units a second cap would allow 6 units, more than the 5
            // needed. The agent may only wander one step, 2/60, off the target.
            Assert.True(Vector2.Distance(go.transform.position, seek.TargetPoint) <= 2f / 60f + 0.001f);
        }

        [Fact]
        public void FleeingAndEvadingAgentsTurnFromAThreatThatAppearsAhead()
        {
            UnityEngine.EngineLoop.Reset();
            var fleeing = new GameObject("Fleeing");
            fleeing.AddComponent<SteeringAgent>().MaxVelocity = 2;
            var flee = fleeing.AddComponent<Flee>();
            // The threat point is left of the agent at the origin, so fleeing sends it right.
            flee.TargetPoint = new Vector2(-0.5f, 0);

            var evading = new GameObject("Evading");
            evading.transform.position = new Vector3(0, 5, 0);
            evading.AddComponent<SteeringAgent>().MaxVelocity = 2;
            var threat = new GameObject("Threat");
            threat.transform.position = new Vector3(-0.5f, 5, 0);
            // Evade takes an agent rather than a point, so the threat gets a SteeringAgent of its
            // own.
            evading.AddComponent<Evade>().TargetAgent = threat.AddComponent<SteeringAgent>();

            // Both run off to the right, then the threat turns up just ahead of them.
            EngineLoop.Step(10);
            // The threat goes 0.5 ahead of wherever the agent reached after 10 steps.
            flee.TargetPoint = (Vector2)fleeing.transform.position + new Vector2(0.5f, 0);
            threat.transform.position = evading.transform.position + new Vector3(0.5f, 0, 0);

            EngineLoop.Step(60);
            // More than one unit left of the threat means the agent turned round and ran back past
            // its start.
            Assert.True(fleeing.transform.position.x < flee.TargetPoint.x - 1);
            Assert.True(evading.transform.position.x < threat.transform.position.x - 1);
        }
    }
}
