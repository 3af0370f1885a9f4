// Stand-in for Unity's Instantiate: copies an object tree; references inside the tree point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Field rules: a field declared by the engine stand-in is always copied (unless [NonSerialized]); a field declared
    /// by game code is copied when the engine would serialize it (public or [SerializeField], of a serializable type).
    /// Values: engine objects inside the tree are replaced by their copies, others kept; arrays, Lists and
    /// [Serializable] classes are copied deeply; strings, delegates and other library objects are shared.
    /// </summary>
    internal static class Cloner
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, bool> plainStructCache = new Dictionary<Type, bool>();

        internal static Object Instantiate(Object original, Transform parent, bool placeInWorld, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceObject = original as GameObject;
            if (original is Component component)
            {
                sourceObject = component.gameObject;
            }
            if (sourceObject == null)
            {
                return CloneAsset(original);
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<GameObject> created = new List<GameObject>();
            GameObject root = CloneStructure(sourceObject, map, created);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
                }
            }

            Transform rootTransform = root.transform;
            Transform sourceTransform = sourceObject.transform;
            if (placeInWorld)
            {
                if (parent != null)
                {
                    rootTransform.parentRef = parent;
                    parent.children.Add(rootTransform);
                }
                rootTransform.rotation = rotation.Value;
                rootTransform.position = position.Value;
            }
            else if (parent != null)
            {
                rootTransform.parentRef = parent;
                parent.children.Add(rootTransform);
            }
            else
            {
                rootTransform.localRotationValue = sourceTransform.rotation;
                rootTransform.localPositionValue = sourceTransform.position;
            }
            root.name = sourceObject.name + "(Clone)";

            EngineLoop.ClonedTreeCreated(created);
            return (Object)map[original];
        }

        // New GameObjects and components (constructed, fields not yet copied), parent links in place.
        private static GameObject CloneStructure(GameObject source, Dictionary<object, object> map, List<GameObject> created)
        {
            GameObject copy = new GameObject(true);
            copy.name = source.name;
            copy.tagName = source.tagName;
            copy.layerIndex = source.layerIndex;
            copy.activeSelfFlag = source.activeSelfFlag;
            map[source] = copy;
            created.Add(copy);
            foreach (Component component in source.components)
            {
                if (component.isDestroyed)
                {
                    continue;
                }
                Component componentCopy = (Component)NewObject(component.GetType(), copy);
                copy.components.Add(componentCopy);
                map[component] = componentCopy;
            }
            copy.transformRef = (Transform)copy.components[0];
            foreach (Transform child in source.transformRef.children)
            {
                if (child.gameObject.isDestroyed)
                {
                    continue;
                }
                GameObject childCopy = CloneStructure(child.gameObject, map, created);
                childCopy.transformRef.parentRef = copy.transformRef;
                copy.transformRef.children.Add(childCopy.transformRef);
            }
            return copy;
        }

        private static Object CloneAsset(Object original)
        {
            Object copy = NewObject(original.GetType());
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            map[original] = copy;
            CopyFields(original, copy, original.GetType(), map);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        /// <summary>
        /// Allocates the object, sets its GameObject (for a component), then runs its parameterless constructor,
        /// if any, as the engine does: a constructor that throws is logged and the object is used as it is.
        /// </summary>
        internal static Object NewObject(Type type, GameObject owner = null)
        {
            Object created = (Object)RuntimeHelpers.GetUninitializedObject(type);
            if (created is Component component)
            {
                component.gameObjectRef = owner;
            }
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (constructor != null)
            {
                try
                {
                    constructor.Invoke(created, BindingFlags.DoNotWrapExceptions, null, null, null);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            if (created.GetInstanceID() == 0)
            {
                created.InitUninitialized();
            }
            return created;
        }

        private static bool HasParameterlessConstructor(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        private static void CopyFields(object source, object target, Type type, Dictionary<object, object> map)
        {
            foreach (FieldInfo field in CopiedFields(type))
            {
                field.SetValue(target, CopyValue(field.GetValue(source), map));
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object engineObject)
            {
                return map.TryGetValue(engineObject, out object copy) ? copy : engineObject;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate || value is Type)
            {
                return value;
            }
            if (type.IsValueType)
            {
                if (IsPlainStruct(type))
                {
                    return value;
                }
                object boxed = value;
                CopyFields(value, boxed, type, map);
                return boxed;
            }
            // Unity's serializer stores array, List and [Serializable] class values inline, so two
            // fields holding one object get two separate objects in the clone; through this map
            // the stub gives both fields one shared copy.
            if (map.TryGetValue(value, out object done))
            {
                return done;
            }
            if (value is Array array)
            {
                Array arrayCopy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = arrayCopy;
                for (int i = 0; i < array.Length; i++)
                {
                    arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return arrayCopy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList listCopy = (IList)Activator.CreateInstance(type);
                map[value] = listCopy;
                foreach (object item in (IList)value)
                {
                    listCopy.Add(CopyValue(item, map));
                }
                return listCopy;
            }
            if (type.Namespace != null && type.Namespace.StartsWith("System", StringComparison.Ordinal))
            {
                return CopyLibraryCollection(value, type);
            }
            object objectCopy = HasParameterlessConstructor(type)
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            map[value] = objectCopy;
            CopyFields(value, objectCopy, type, map);
            return objectCopy;
        }

        // A Dictionary or HashSet gets its own copy (same entries); other library objects are shared.
        private static object CopyLibraryCollection(object value, Type type)
        {
            if (type.IsGenericType)
            {
                Type definition = type.GetGenericTypeDefinition();
                if (definition == typeof(Dictionary<,>) || definition == typeof(HashSet<>))
                {
                    return Activator.CreateInstance(type, value);
                }
            }
            return value;
        }

        // Instance fields through the inheritance chain that Instantiate copies.
        private static FieldInfo[] CopiedFields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out FieldInfo[] fields))
                {
                    return fields;
                }
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(Declared))
                    {
                        if (field.IsDefined(typeof(NonSerializedAttribute), false) || field.IsLiteral)
                        {
                            continue;
                        }
                        // Every field of a struct is taken here, private ones too; Unity copies
                        // only a struct's public or [SerializeField] fields and leaves the rest at
                        // their default.
                        if (type.IsValueType || field.DeclaringType.Assembly == EngineAssembly || IsSerializedByEngine(field))
                        {
                            list.Add(field);
                        }
                    }
                }
                fields = list.ToArray();
                fieldCache[type] = fields;
                return fields;
            }
        }

        private static bool IsSerializedByEngine(FieldInfo field)
        {
            bool marked = field.IsPublic || field.IsDefined(typeof(SerializeField), true);
            return marked && !field.IsInitOnly && IsSerializableType(field.FieldType);
        }

        private static bool IsSerializableType(Type type)
        {
            // Any struct counts as serializable here; Unity serializes a struct field only if the
            // struct is [Serializable] or one of its own built-in types, so this stub copies
            // fields that Unity leaves at the value the constructor gives.
            if (type.IsPrimitive || type.IsEnum || type.IsValueType || type == typeof(string))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                // Unity serializes no nested collections such as int[][] or List<List<T>>; this
                // check accepts them, so the stub copies fields that Unity would leave
                // unserialized.
                return type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(type.GetGenericArguments()[0]);
            }
            if (type.IsInterface || typeof(Delegate).IsAssignableFrom(type) || typeof(YieldInstruction).IsAssignableFrom(type))
            {
                return false;
            }
            if (type.Namespace != null && type.Namespace.StartsWith("System", StringComparison.Ordinal))
            {
                return false;
            }
            return type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == EngineAssembly;
        }

        // A struct without references anywhere inside can be copied as a whole.
        private static bool IsPlainStruct(Type type)
        {
            lock (plainStructCache)
            {
                if (plainStructCache.TryGetValue(type, out bool plain))
                {
                    return plain;
                }
                plainStructCache[type] = true;
                plain = true;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    Type f = field.FieldType;
                    if (!(f.IsPrimitive || f.IsEnum || (f.IsValueType && IsPlainStruct(f))))
                    {
                        plain = false;
                        break;
                    }
                }
                plainStructCache[type] = plain;
                return plain;
            }
        }
    }
}
