/*
 * Checks that Singleton Instance returns the component already placed in the scene, and calls
 * OnInit on it only once across reads. Once that component is destroyed, Instance builds a fresh
 * one on a shared object named "__DaltaFen.Singletons" and initialises it once.
 */
using DaltaFen.Utilities;
using UnityEngine;
using Xunit;

namespace Game.Tests.Library
{
    // Singleton
    public class SingletonTests
    {
        [Fact]
        public void InstanceIsTheSceneOneElseOneMadeOnTheSharedObject()
        {
            UnityEngine.EngineLoop.Reset();
            var placed = new GameObject("HUD").AddComponent<ScoreKeeper>();

            Assert.Same(placed, ScoreKeeper.Instance);
            Assert.Same(placed, ScoreKeeper.Instance);
            Assert.Equal(1, placed.Inits);

            Object.Destroy(placed.gameObject);
            // The Step lets the destroy take effect before Instance is read again.
            EngineLoop.Step();

            var made = ScoreKeeper.Instance;
            Assert.Equal("__DaltaFen.Singletons", made.gameObject.name);
            Assert.Equal(1, made.Inits);
        }

        class ScoreKeeper : Singleton<ScoreKeeper>
        {
            public int Inits;

            public override void OnInit()
            {
                Inits++;
            }
        }
    }
}
