// Stand-in for Unity's message dispatch: finds message methods by name (private ones too) and calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        /// <summary>The most derived parameterless method of that name, or null.</summary>
        internal static MethodInfo Find(Type type, string name)
        {
            foreach (MethodInfo method in Candidates(type, name))
            {
                if (method.GetParameters().Length == 0)
                {
                    return method;
                }
            }
            return null;
        }

        /// <summary>Calls a parameterless message if the component has it.</summary>
        internal static void Call(Component component, string name)
        {
            MethodInfo method = Find(component.GetType(), name);
            if (method != null)
            {
                Invoke(component, method, null);
            }
        }

        /// <summary>SendMessage: the method taking one argument that fits value, else the parameterless one.</summary>
        internal static bool Send(Component component, string name, object value)
        {
            MethodInfo withArgument = null;
            MethodInfo withoutArgument = null;
            foreach (MethodInfo method in Candidates(component.GetType(), name))
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length == 0 && withoutArgument == null)
                {
                    withoutArgument = method;
                }
                else if (parameters.Length == 1 && withArgument == null && Fits(parameters[0].ParameterType, value))
                {
                    withArgument = method;
                }
            }
            if (withArgument != null)
            {
                Invoke(component, withArgument, new[] { value });
                return true;
            }
            if (withoutArgument != null)
            {
                Invoke(component, withoutArgument, null);
                return true;
            }
            return false;
        }

        /// <summary>Calls the method; an exception is logged (as the engine does) and the caller goes on.</summary>
        internal static void Invoke(Component component, MethodInfo method, object[] arguments)
        {
            try
            {
                object result = method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, arguments, null);
                if (result is IEnumerator routine && component is MonoBehaviour behaviour)
                {
                    behaviour.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static bool Fits(Type parameterType, object value)
        {
            if (value == null)
            {
                return !parameterType.IsValueType || Nullable.GetUnderlyingType(parameterType) != null;
            }
            return parameterType.IsInstanceOfType(value);
        }

        // Methods of that name, most derived type first, up to (not including) UnityEngine.Object.
        private static MethodInfo[] Candidates(Type type, string name)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name), out MethodInfo[] found))
                {
                    return found;
                }
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    foreach (MethodInfo method in t.GetMethods(Declared))
                    {
                        if (method.Name == name && !method.IsGenericMethodDefinition && !IsOverriddenIn(method, list))
                        {
                            list.Add(method);
                        }
                    }
                }
                found = list.ToArray();
                cache[(type, name)] = found;
                return found;
            }
        }

        // A virtual method already found in a more derived type as an override is skipped.
        private static bool IsOverriddenIn(MethodInfo method, List<MethodInfo> found)
        {
            foreach (MethodInfo m in found)
            {
                if (m.GetBaseDefinition() == method.GetBaseDefinition() && m.IsVirtual && method.IsVirtual)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
