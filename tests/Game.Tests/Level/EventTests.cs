/*
 * Checks event wiring in a level: a trigger component raises a named event, and the
 * EventResponseManager on the same object runs its responders. The helpers build responders, gates
 * and response lists through serialized fields. The tests cover a working kill responder, a
 * responder given the wrong argument type, a response whose source component is missing, and one
 * responder instance shared by two owners.
 */
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Level
{
    // Event triggers and responders
    public class EventTests : LevelWorld
    {
        /// <summary>An EventResponseManager on go answering eventName of target with the responders.</summary>
        private static void Respond(GameObject go, MonoBehaviour target, string eventName, params EventResponder[] responders)
        {
            // Reuses an existing manager on the object, but the responses list is replaced on each
            // call, so a second call for the same object drops the first call's responses.
            EventResponseManager manager = go.GetComponent<EventResponseManager>() ?? go.AddComponent<EventResponseManager>();
            List<EventResponseWrapper> responses = new List<EventResponseWrapper>();
            foreach (EventResponder responder in responders)
            {
                responses.Add(new EventResponseWrapper(target, eventName, responder));
            }
            Serialized.Set(manager, "responses", responses);
        }

        /// <summary>
        /// Responders are ScriptableObjects, so they are created through
        /// ScriptableObject.CreateInstance rather than new.
        /// </summary>
        private static T Responder<T>() where T : EventResponder
        {
            return ScriptableObject.CreateInstance<T>();
        }

        private static GateComponent Gate(float x)
        {
            GameObject go = Place("Gate", x, 1.5f);
            // The gate's collider starts disabled, so the gate starts open; the tests expect
            // closing it to enable the collider.
            Box(go, 0.5f, 3f).enabled = false;
            return go.AddComponent<GateComponent>();
        }

        [Fact]
        public void SpikesWiredToTheKillResponderKillThePlayerWhoTouchesThem()
        {
            TestWorld.Fresh();
            Load(extras: () =>
            {
                GameObject spikes = Place("Spikes", 3f, 0.2f);
                spikes.layer = LayerMask.NameToLayer("Environment");
                Box(spikes, 1f, 0.4f);
                // The spikes have a solid (non-trigger) box on the Environment layer, so touching
                // them raises CollisionEnteredEvent, the event the kill responder is wired to.
                Respond(spikes, spikes.AddComponent<AreaTriggerComponent>(), "CollisionEnteredEvent", Responder<KillPlayerEventResponder>());
            });
            bool killed = false;
            One.GameplayData.PlayerKilled.AddListener(() => killed = true);

            // RightArrow moves only player one, so player two is expected to stay alive.
            Hold(KeyCode.RightArrow, 60, () => killed);
            Assert.True(killed);
            Assert.True(One.State.Dead);
            Assert.False(Two.State.Dead);
            AssertNoExceptions();
        }

        [Fact]
        public void AResponderGivenTheWrongArgumentsIsReportedAndTheOthersStillRun()
        {
            TestWorld.Fresh();
            GateComponent gate = null;
            Load(extras: () =>
            {
                gate = Gate(8f);
                GameObject zone = Place("Zone", 3f, 1f);
                Box(zone, 1f, 2f, true);
                AreaTriggerComponent area = zone.AddComponent<AreaTriggerComponent>();
                ToggleObjectEventResponder close = Responder<ToggleObjectEventResponder>();
                Serialized.Set(close, "objectToToggle", gate);
                Serialized.Set(close, "toggleMethod", ToggleObjectEventResponder.ToggleMethod.TurnOn);
                // The zone is a trigger, so it passes TriggerEventArguments; the kill responder
                // listed first is expected to reject them and log, while the close responder after
                // it still runs.
                Respond(zone, area, "TriggerEnterEvent", Responder<KillPlayerEventResponder>(), close);
            });
            int closed = 0;
            gate.ClosedEvent.AddListener(() => closed++);

            Hold(KeyCode.RightArrow, 60, () => gate.IsActive);
            // One extra step after the gate closes, before checking the log and the gate's state.
            EngineLoop.Step();
            Assert.Contains("Kill The Player needs CollisionEventArguments but was given TriggerEventArguments", Log);
            Assert.False(One.State.Dead);
            Assert.True(gate.IsActive);
            Assert.True(gate.GetComponent<BoxCollider2D>().enabled);
            // Setting the state it already has does nothing.
            gate.IsActive = true;
            Assert.Equal(1, closed);
        }

        [Fact]
        public void AResponseWhoseComponentIsMissingIsSkippedAndTheRestAreWired()
        {
            TestWorld.Fresh();
            GateComponent gate = null;
            Load(extras: () =>
            {
                gate = Gate(8f);
                // The plate sits on its own object, not on Zone, so the first response names a
                // component the manager's object lacks.
                PressurePlateComponent plateElsewhere = Place("Plate", 40f, 0f).AddComponent<PressurePlateComponent>();
                GameObject zone = Place("Zone", 3f, 1f);
                Box(zone, 1f, 2f, true);
                AreaTriggerComponent area = zone.AddComponent<AreaTriggerComponent>();
                ToggleObjectEventResponder close = Responder<ToggleObjectEventResponder>();
                Serialized.Set(close, "objectToToggle", gate);
                Serialized.Set(close, "toggleMethod", ToggleObjectEventResponder.ToggleMethod.TurnOn);
                EventResponseManager manager = zone.AddComponent<EventResponseManager>();
                Serialized.Set(manager, "responses", new List<EventResponseWrapper>
                {
                    new EventResponseWrapper(plateElsewhere, "PlateTriggered", Responder<KillPlayerEventResponder>()),
                    new EventResponseWrapper(area, "TriggerEnterEvent", close),
                });
            });

            Hold(KeyCode.RightArrow, 60, () => gate.IsActive);
            // The failed response is only logged; the second response is still wired and closes
            // the gate.
            Assert.Contains("Zone has no component for the event PlateTriggered", Log);
            Assert.True(gate.IsActive);
            AssertNoExceptions();
        }

        [Fact]
        public void EachOwnerGetsItsOwnCopyOfASharedResponder()
        {
            TestWorld.Fresh();
            // One responder instance is handed to both balloons.
            DestroySelfEventResponder shared = Responder<DestroySelfEventResponder>();
            GameObject near = null;
            GameObject far = null;
            Load(extras: () =>
            {
                near = Place("Near Balloon", 3f, 1f);
                Box(near, 1f, 2f, true);
                Respond(near, near.AddComponent<AreaTriggerComponent>(), "TriggerEnterEvent", shared);
                far = Place("Far Balloon", 30f, 1f);
                Box(far, 1f, 2f, true);
                Respond(far, far.AddComponent<AreaTriggerComponent>(), "TriggerEnterEvent", shared);
            });

            // Unity's overloaded == reports a destroyed object as null, so this waits for the near
            // balloon to destroy itself.
            Hold(KeyCode.RightArrow, 60, () => near == null);
            Assert.True(near == null);
            Assert.False(far == null);
            // The shared instance was never bound to an owner; only the near balloon is gone while
            // the far one remains, so each owner must have run its own copy.
            Assert.Null(shared.GameObject);
            AssertNoExceptions();
        }
    }
}
