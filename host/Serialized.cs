using System;
using System.Reflection;

namespace Host
{
    // Sets a serialized field (public or private, declared on the type or any base type)
    // the way a scene file would. Returns the target so calls can be chained.
    public static class Serialized
    {
        public static T Set<T>(T target, string fieldName, object value)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(fieldName, flags);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return target;
                }
            }
            throw new MissingFieldException(target.GetType().FullName, fieldName);
        }
    }
}
