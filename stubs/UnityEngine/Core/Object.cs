// Stand-in for UnityEngine.Object: name, id, Unity's null, Destroy/Instantiate/DontDestroyOnLoad/FindObjectsOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId;

        [NonSerialized] private int instanceId;
        [NonSerialized] private string objectName = string.Empty;
        [NonSerialized] internal bool isDestroyed;

        public Object()
        {
            instanceId = ++nextInstanceId;
        }

        // For an object whose constructor did not run (or threw before this class's part ran).
        internal void InitUninitialized()
        {
            instanceId = ++nextInstanceId;
            objectName = objectName ?? string.Empty;
        }

        /// <summary>A component shares its GameObject's name; any other object keeps its own.</summary>
        public string name
        {
            get
            {
                if (this is Component component)
                {
                    return component.gameObject != null ? component.gameObject.name : string.Empty;
                }
                return objectName;
            }
            set
            {
                if (this is Component component)
                {
                    if (component.gameObject != null)
                    {
                        component.gameObject.name = value;
                    }
                    return;
                }
                objectName = value ?? string.Empty;
            }
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override string ToString()
        {
            if (isDestroyed)
            {
                return "null";
            }
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        // Unity's null: a destroyed object compares equal to null.
        private static bool IsNull(Object o)
        {
            return (object)o == null || o.isDestroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        // ---- Destroy ----

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>Destroyed at the end of the frame in which t scaled seconds have passed.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            EngineLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (target is Component component)
            {
                go = component.gameObject;
            }
            if (IsNull(go))
            {
                return;
            }
            // Unity keeps only a root GameObject, or a component on one, and warns for any other
            // object; here an object anywhere in a hierarchy marks its root to be kept.
            go.transform.root.gameObject.keepOnLoad = true;
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, true, position, rotation);
        }

        /// <summary>The copy keeps the original's local position, rotation and scale under parent.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, false, null, null);
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object found in EngineLoop.FindLive(typeof(T)))
            {
                return (T)found;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object found in EngineLoop.FindLive(typeof(T)))
            {
                result.Add((T)found);
            }
            return result.ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(EngineLoop.FindLive(type)).ToArray();
        }
    }

    /// <summary>Thrown when a destroyed object is used, as the engine does.</summary>
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }
}
