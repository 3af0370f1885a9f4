/*
 * Inherited marker attribute for fields that carries no data.
 */
using UnityEngine;

namespace DaltaFen.Documentation
{
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class Required : System.Attribute
    {
        public Required() { }
    }
}
