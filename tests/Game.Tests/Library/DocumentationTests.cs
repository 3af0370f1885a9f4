/*
 * Reads a component's documentation and field rule attributes back by reflection. The test also
 * repeats an inspector-style check over them: it lists required fields that are left null and
 * ranged floats that fall outside their bounds.
 */
using System.Linq;
using System.Reflection;
using DaltaFen.Documentation;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Library
{
    // Documentation attributes
    public class DocumentationTests
    {
        [Fact]
        public void AComponentsDocumentationAndFieldRulesAreReadBack()
        {
            UnityEngine.EngineLoop.Reset();
            var gate = new GameObject("Gate").AddComponent<Gate>();
            // Only plate is filled, so door is the one required field expected to be reported.
            Serialized.Set(gate, "plate", new GameObject("Plate").transform);
            var fields = gate.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic);

            var documentation = gate.GetType().GetCustomAttribute<ComponentDocumentation>();
            Assert.Equal("Opens while a player stands on its plate", documentation.Description);
            Assert.True(documentation.ShowProperties);
            // TimedGate derives from Gate, yet the lookup finds no documentation attribute on it.
            Assert.Null(typeof(TimedGate).GetCustomAttribute<ComponentDocumentation>());

            // What an inspector check reports: required fields left empty, values out of range.
            var missing = fields.Where(f => f.GetCustomAttribute<Required>() != null && (Object)f.GetValue(gate) == null).Select(f => f.Name);
            Assert.Equal(new[] { "door" }, missing);
            var outOfRange = fields.Where(f =>
            {
                var range = f.GetCustomAttribute<RequiredRange>();
                // openTime is 12, above the maximum of 10. closeTime is 30 with only a lower bound
                // of 0, and it is not reported.
                return range != null && ((float)f.GetValue(gate) < range.MinValue || (float)f.GetValue(gate) > range.MaxValue);
            }).Select(f => f.Name);
            Assert.Equal(new[] { "openTime" }, outOfRange);
        }

#pragma warning disable CS0414 // the fields are read through reflection
        [ComponentDocumentation("Opens while a player stands on its plate")]
        class Gate : MonoBehaviour
        {
            [SerializeField]
            [Required]
            private GameObject door = null;

            [SerializeField]
            [Required]
            private Transform plate = null;

            /// <summary>
            /// The default of 12 lies outside 0 to 10 on purpose, to give the range check one hit.
            /// </summary>
            [SerializeField]
            [RequiredRange(0, 10)]
            private float openTime = 12;

            [SerializeField]
            [RequiredRange(0)]
            private float closeTime = 30;
        }

#pragma warning restore CS0414

        /// <summary>
        /// Used only by the inheritance lookup above.
        /// </summary>
        class TimedGate : Gate
        {
        }
    }
}
