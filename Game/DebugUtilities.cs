using System.Diagnostics;
using System.Reflection;

/// <summary>
/// Utility methods for debug purposes.
/// </summary>
public class DebugUtilities
{
    /// <summary>
    /// Gets a string containing details of the method that called the current method.
    /// </summary>
    /// <param name="depth">how many frames to step back in the stack, default is 1 - which will request
    /// for the method that called the method which called this (GetCallingMethod) method. Use 0 if you wish to
    /// request the immediate caller and 2 to request the caller 2 steps back.</param>
    /// <returns>A string containing the stack method name, eg SampleClass.Method5.</returns>
    public static string GetCallingMethod(int depth = 1)
    {
        // The extra 1 skips this method's own frame: depth 0 reads frame 1, the immediate caller,
        // and depth 1 reads frame 2.
        StackFrame frame = new StackFrame(depth + 1);
        MethodBase method = frame.GetMethod();
        // Uses the declaring type's short name, without its namespace.
        return method.DeclaringType.Name + "." + method.Name;
    }
}
