/*
 * Field attribute holding a minimum and a maximum. When only the minimum is given, the maximum is
 * float.MaxValue, which leaves it in effect a lower bound.
 */
using UnityEngine;

namespace DaltaFen.Documentation
{
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class RequiredRange : System.Attribute
    {
        public float MinValue { get; private set; }

        public float MaxValue { get; private set; }

        public RequiredRange(float minValue, float maxValue = float.MaxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }
    }
}
