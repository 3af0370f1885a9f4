/*
 * Exercises two pools. PrefabRecycler hands out copies of a loaded prefab parented under a pool
 * transform, and keeps released copies up to its capacity for reuse. CountingRecycler is an
 * ObjectRecycler that tallies Destroy calls for each object, so the test can show which objects
 * DestroyAll reaches and that none is destroyed twice.
 */
using System.Collections.Generic;
using DaltaFen.Recycling;
using UnityEngine;
using Xunit;

namespace Game.Tests.Library
{
    // Pools
    public class RecyclingTests
    {
        [Fact]
        public void PrefabRecyclerReusesReleasedCopiesAndTrimsThePool()
        {
            UnityEngine.EngineLoop.Reset();
            EngineLoop.RegisterPrefab("Library/Spark", () => new GameObject("Spark"));
            var prefab = Resources.Load<GameObject>("Library/Spark");
            var pool = new GameObject("Pool").transform;
            pool.position = new Vector3(5, 0, 0);
            // Capacity 1: the pool holds at most one released copy.
            var recycler = new PrefabRecycler(prefab, pool, 1);

            var first = recycler.GetNew();
            var second = recycler.GetNew();
            Assert.NotSame(first, second);
            Assert.Same(pool, first.transform.parent);
            // A new copy sits at the pool's origin, so its world position equals the pool's (5, 0,
            // 0).
            Assert.Equal(new Vector3(5, 0, 0), first.transform.position);

            // The copy is moved off the origin so the reuse check below can show that GetNew
            // resets it.
            first.transform.localPosition = new Vector3(1, 1, 0);
            recycler.Release(first);
            Assert.False(first.activeSelf);

            // The released copy comes back, active and at the pool's origin.
            var third = recycler.GetNew();
            Assert.Same(first, third);
            Assert.True(third.activeSelf);
            Assert.Equal(Vector3.zero, third.transform.localPosition);

            // Capacity 1: the second release is over it and is destroyed.
            recycler.Release(second);
            // The pool already holds second, so third is over capacity and is destroyed. The Step
            // lets that destroy take effect, and Unity's == null then reports it as gone.
            recycler.Release(third);
            EngineLoop.Step();
            Assert.True(third == null);
            Assert.False(second == null);
        }

        [Fact]
        public void DestroyAllDestroysEachObjectOnce()
        {
            UnityEngine.EngineLoop.Reset();
            var recycler = new CountingRecycler();
            var pooled = recycler.GetNew();
            var trimmed = recycler.GetNew();
            var inUse = recycler.GetNew();
            recycler.Release(pooled);
            recycler.Release(trimmed);
            // trimmed comes back while pooled already fills the single slot, so it is destroyed at
            // once.
            Assert.Equal(1, recycler.Destroyed(trimmed));

            // With false, DestroyAll reaches only the pooled object and leaves the one still
            // handed out alone.
            recycler.DestroyAll(false);
            Assert.Equal(1, recycler.Destroyed(pooled));
            Assert.Equal(0, recycler.Destroyed(inUse));

            // With true, DestroyAll also reaches inUse. The counts staying at 1 show it does not
            // destroy pooled or trimmed a second time.
            recycler.DestroyAll(true);
            Assert.Equal(1, recycler.Destroyed(pooled));
            Assert.Equal(1, recycler.Destroyed(trimmed));
            Assert.Equal(1, recycler.Destroyed(inUse));
        }

        class Token
        {
        }

        class CountingRecycler : ObjectRecycler<Token>
        {
            private Dictionary<Token, int> destroyed = new Dictionary<Token, int>();

            public CountingRecycler() : base(1)
            {
            }

            public int Destroyed(Token token)
            {
                return destroyed.TryGetValue(token, out int count) ? count : 0;
            }

            protected override Token AllocateNew()
            {
                return new Token();
            }

            protected override void Activate(Token obj)
            {
            }

            protected override void Deactivate(Token obj)
            {
            }

            protected override void Destroy(Token obj)
            {
                // Counts calls, so a second destroy of the same token would show as 2.
                destroyed[obj] = Destroyed(obj) + 1;
            }
        }
    }
}
