/*
 * Event arguments that declare no parameters: GetValidArguments returns a new, empty dictionary on
 * every call.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class EmptyEventArguments : GenericEventArguments
{
    public EmptyEventArguments()
        : base()
    {

    }


    public override Dictionary<string, Type> GetValidArguments()
    {
        return new Dictionary<string, Type>();
    }
}
