using System;
using UnityEngine;

/// <summary>
/// Attribute to store documentation URLs with MonoBehaviours
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class LinkedDocumentation : System.Attribute
{
    /// <summary>
    /// Class-only attribute. The URL is stored as given and read back through URL.
    /// </summary>
    public LinkedDocumentation(string URL)
    {
        this.URL = URL;
    }

    public string URL { get; private set; }
}
