using DaltaFen.Animation;
using UnityEngine;
using Xunit;

namespace Game.Tests.Library
{
    // StretchSquishDynamicScale
    public class StretchSquishTests
    {
        [Fact]
        public void MovingObjectStretchesAlongItsPathKeepingItsVolume()
        {
            UnityEngine.EngineLoop.Reset();
            var blob = new GameObject("Blob");
            blob.AddComponent<StretchSquishDynamicScale>();
            EngineLoop.Step();
            Assert.Equal(Vector3.one, blob.transform.localScale);

            // Half a unit in one frame: z stretches to 1.5, x and y shrink to sqrt(1 / 1.5).
            blob.transform.position = new Vector3(0.5f, 0, 0);
            EngineLoop.Step();
            Vector3 scale = blob.transform.localScale;
            Assert.Equal(1.5f, scale.z, 4);
            Assert.Equal(Mathf.Sqrt(1 / 1.5f), scale.x, 4);
            Assert.Equal(scale.x, scale.y);
            Vector3 forward = blob.transform.rotation * Vector3.forward;
            Assert.Equal(1f, forward.x, 4);

            // At rest it takes its own shape again.
            EngineLoop.Step();
            Assert.Equal(1f, blob.transform.localScale.z, 4);
        }
    }
}
