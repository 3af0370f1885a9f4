/*
 * Wires an EventManager so that a component's C# event triggers two responders: a sound played at
 * a game object's position and a scene load. The responders are attached through AddNewEvent and
 * hooked up in the manager's Start. Firing the event then spawns a one-shot audio object, and the
 * scene swaps at the end of the frame.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DaltaFen.Events;
using DaltaFen.Events.EventResponders;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Library
{
    // EventManager and its responders
    public class EventManagerTests
    {
        [Fact]
        public void RegisteredEventRunsItsRespondersWhenItFires()
        {
            UnityEngine.EngineLoop.Reset();
            bool vaultBuilt = false;
            // The flag shows that the registered builder actually ran when the scene loaded.
            EngineLoop.RegisterScene("Vault", () =>
            {
                vaultBuilt = true;
                new GameObject("Vault door");
            });

            var leverObject = new GameObject("Lever");
            // The sound is expected at this position, because the responder's location mode takes
            // it from this object.
            leverObject.transform.position = new Vector3(2, 3, 0);
            var lever = leverObject.AddComponent<Lever>();
            var manager = leverObject.AddComponent<EventManager>();

            var playSound = ScriptableObject.CreateInstance<PlaySound>();
            Serialized.Set(playSound, "sound", Resources.Load<AudioClip>("Sounds/Clunk"));
            // The scene stores the private enum as its value: 0, GameobjectPosition.
            Serialized.Set(playSound, "location", Enum.ToObject(typeof(PlaySound).GetNestedType("SoundLocation", BindingFlags.NonPublic), 0));
            playSound.gameobject = leverObject;
            var loadScene = ScriptableObject.CreateInstance<LoadScene>();
            Serialized.Set(loadScene, "sceneName", "Vault");
            // EventName must match the Lever's event name, "Pulled".
            manager.AddNewEvent(new EventManager.RegisteredEvent
            {
                Component = lever,
                EventName = "Pulled",
                Responders = new List<DaltaFen.Events.EventResponder> { playSound, loadScene },
            });

            // The manager hooks the responders up in its Start.
            EngineLoop.Step();
            // No sound exists before the pull, so the audio object found later comes from the
            // responder.
            Assert.Null(GameObject.Find("One shot audio"));

            lever.Pull();
            var sound = GameObject.Find("One shot audio");
            Assert.NotNull(sound);
            Assert.Equal(new Vector3(2, 3, 0), sound.transform.position);

            // The new scene replaces the old one at the end of the frame.
            EngineLoop.Step();
            Assert.True(vaultBuilt);
            Assert.NotNull(GameObject.Find("Vault door"));
            // The lever belonged to the old scene, so it is gone after the swap.
            Assert.Null(GameObject.Find("Lever"));
        }

        class Lever : MonoBehaviour
        {
            public event Action Pulled;

            public void Pull()
            {
                // Raising an event with no subscribers throws a NullReferenceException, so Pull
                // works only after the manager's Start has subscribed the responders.
                Pulled();
            }
        }
    }
}
