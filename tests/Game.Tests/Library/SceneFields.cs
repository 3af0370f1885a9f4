using System.Reflection;

namespace Game.Tests.Library
{
    /// <summary>
    /// Sets a serialized private field the way a scene file does.
    /// </summary>
    static class SceneFields
    {
        public static void Set(object target, string field, object value)
        {
            System.Type type = target.GetType();
            FieldInfo info = null;
            while (info == null && type != null)
            {
                info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                type = type.BaseType;
            }

            if (info.FieldType.IsEnum && value is int)
                value = System.Enum.ToObject(info.FieldType, value);

            info.SetValue(target, value);
        }
    }
}
