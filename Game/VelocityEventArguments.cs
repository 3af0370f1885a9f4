/*
 * Carries a single Vector2 under the key "Vector2", read back through the RigidBody property;
 * GetValidArguments builds a new dictionary on each call that names that one key and its type.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class VelocityEventArguments : GenericEventArguments
{
    public const string Vector2Name = "Vector2";

    public VelocityEventArguments(Vector2 referencedVector)
    {
        SetArgument(Vector2Name, referencedVector);
    }

    public Vector2 RigidBody
    {
        get {
            return GetArgument<Vector2>(Vector2Name);
        }
    }

    public override Dictionary<string, Type> GetValidArguments()
    {
        Dictionary<string, Type> validArguments = new Dictionary<string, Type>();

        validArguments.Add(Vector2Name, typeof(Vector2));
        
        return validArguments;
    }
}
