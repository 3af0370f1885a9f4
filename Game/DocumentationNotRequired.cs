using System;
using UnityEngine;

/// <summary>
/// Used to mark a class as not requiring documentation.
/// </summary>
public class DocumentationNotRequired : Attribute
{ }
