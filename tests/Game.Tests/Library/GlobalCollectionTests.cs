/*
 * GlobalCollection keeps a static list of live instances in creation order. An instance is added
 * at its Start and removed once it is destroyed, so both changes show up only after a frame step.
 */
using DaltaFen.Utilities;
using UnityEngine;
using Xunit;

namespace Game.Tests.Library
{
    // GlobalCollection
    public class GlobalCollectionTests
    {
        [Fact]
        public void ObjectsAreListedFromTheirStartUntilTheyAreDestroyed()
        {
            UnityEngine.EngineLoop.Reset();
            var first = new GameObject("Coin 1").AddComponent<Coin>();
            var second = new GameObject("Coin 2").AddComponent<Coin>();
            // The list is empty here because Start has not run yet.
            Assert.Empty(Coin.InstanceList);

            EngineLoop.Step();
            Assert.Equal(new[] { first, second }, Coin.InstanceList);

            Object.Destroy(first.gameObject);
            // Destroy takes effect at the end of the frame, so the removal shows only after this
            // step.
            EngineLoop.Step();
            Assert.Equal(new[] { second }, Coin.InstanceList);
        }

        class Coin : GlobalCollection<Coin>
        {
        }
    }
}
