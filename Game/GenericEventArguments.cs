using System;
using System.Collections.Generic;

/// <summary>
/// Named-argument payload that every event's arguments derive from. Subclasses store their values
/// with SetArgument and declare the names and types they provide in GetValidArguments.
/// </summary>
public abstract class GenericEventArguments
{
    private readonly Dictionary<string, object> arguments = new Dictionary<string, object>();

    protected GenericEventArguments()
    {
    }

    /// <summary>
    /// Stores value under name, replacing any earlier value of that name.
    /// </summary>
    protected void SetArgument(string name, object value)
    {
        arguments[name] = value;
    }

    /// <summary>
    /// Returns the value stored under name. A name that was never set (or was set to null) gives
    /// default(T); a value of another type throws InvalidCastException.
    /// </summary>
    public T GetArgument<T>(string name)
    {
        object value;
        if (!arguments.TryGetValue(name, out value) || value == null)
        {
            return default(T);
        }

        return (T)value;
    }

    /// <summary>
    /// The argument names this event provides, with their types.
    /// </summary>
    public abstract Dictionary<string, Type> GetValidArguments();
}
