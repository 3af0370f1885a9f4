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
            Assert.InRange(Vector2.Distance(go.transform.position, seek.TargetPoint), 2.95f, 3.05f);
            Assert.InRange(agent.CurrentVelocity.magnitude, 1.99f, 2.01f);

            // Then it stays on the target, within one frame's step.
            EngineLoop.Step(120);
            Assert.True(Vector2.Distance(go.transform.position, seek.TargetPoint) <= 2f / 60f + 0.001f);
        }
    }
}
