/*
 * Class attribute, allowed once per class and not inherited by subclasses. It holds a description
 * and a flag for whether properties are shown, which defaults to true.
 */
using UnityEngine;

namespace DaltaFen.Documentation
{
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class ComponentDocumentation : System.Attribute
    {
        public string Description { get; private set; }

        public bool ShowProperties { get; private set; }

        public ComponentDocumentation(string description, bool showProperties = true)
        {
            Description = description;
            ShowProperties = showProperties;
        }
    }
}
