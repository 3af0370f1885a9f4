// Stand-in for UnityEngine.GameObject: components, active state, tag, layer, Find and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformRef;
        internal bool activeSelfFlag = true;
        internal string tagName = "Untagged";
        internal int layerIndex;
        internal bool isTemplate;
        internal bool keepOnLoad;

        public GameObject()
            : this("New Game Object")
        {
        }

        public GameObject(string name)
            : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            EngineLoop.InitGameObject(this, rect ? new RectTransform() : new Transform());
            foreach (Type type in components)
            {
                if (type != typeof(Transform) && type != typeof(RectTransform))
                {
                    AddComponent(type);
                }
            }
        }

        // Used by Instantiate: an empty shell whose components the cloner adds.
        internal GameObject(bool shell)
        {
        }

        public Transform transform
        {
            get { return transformRef; }
        }

        public bool activeSelf
        {
            get { return activeSelfFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfFlag || isDestroyed)
                {
                    return false;
                }
                Transform parent = transformRef != null ? transformRef.parentRef : null;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (isDestroyed)
            {
                throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            }
            if (activeSelfFlag == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeSelfFlag = value;
            if (wasActive != activeInHierarchy)
            {
                EngineLoop.HierarchyActiveChanged(this, !wasActive);
            }
        }

        public string tag
        {
            get { return tagName; }
            // Any string is taken as a tag here, and null becomes Untagged; Unity throws for a tag
            // that is not defined in its Tag Manager.
            set { tagName = value ?? "Untagged"; }
        }

        public int layer
        {
            get { return layerIndex; }
            // Any int is stored here; Unity logs an error for a layer outside 0 to 31.
            set { layerIndex = value; }
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            // On a destroyed object this stub returns null, where Unity throws
            // MissingReferenceException.
            if (isDestroyed || componentType == null || !typeof(Component).IsAssignableFrom(componentType))
            {
                return null;
            }
            if (componentType == typeof(Transform))
            {
                return null;
            }
            if (componentType == typeof(RectTransform))
            {
                return EngineLoop.MakeRectTransform(this);
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && !required.IsAbstract && !required.IsInterface && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }
            Component component = (Component)Cloner.NewObject(componentType, this);
            components.Add(component);
            EngineLoop.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found && !component.isDestroyed)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (type.IsInstanceOfType(component) && !component.isDestroyed)
                {
                    return component;
                }
            }
            return null;
        }

        /// <summary>By the component type's short or full name.</summary>
        public Component GetComponent(string type)
        {
            foreach (Component component in components)
            {
                Type t = component.GetType();
                if ((t.Name == type || t.FullName == type) && !component.isDestroyed)
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component component in components)
            {
                if (component is T found && !component.isDestroyed)
                {
                    result.Add(found);
                }
            }
            return result.ToArray();
        }

        /// <summary>Depth first, this object first; only active objects unless includeInactive.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            CollectInChildren(this, includeInactive, result, true);
            return result.Count > 0 ? result[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            CollectInChildren(this, includeInactive, result, false);
            return result.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transformRef; t != null; t = t.parentRef)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    T found = t.gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        private static bool CollectInChildren<T>(GameObject go, bool includeInactive, List<T> result, bool firstOnly)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return false;
            }
            foreach (Component component in go.components)
            {
                if (component is T found && !component.isDestroyed)
                {
                    result.Add(found);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in go.transformRef.children)
            {
                if (CollectInChildren(child.gameObject, includeInactive, result, firstOnly) && firstOnly)
                {
                    return true;
                }
            }
            return false;
        }

        // ---- messages ----

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        /// <summary>Calls methodName (public or not) on every component of this object that has it.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (isDestroyed || !activeInHierarchy)
            {
                return;
            }
            bool received = false;
            foreach (Component component in components.ToArray())
            {
                if (!component.isDestroyed && Messages.Send(component, methodName, value))
                {
                    received = true;
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // ---- find ----

        /// <summary>The first active object with this name ("a/b" walks down from a root named a).</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            string trimmed = name.TrimStart('/');
            int slash = trimmed.IndexOf('/');
            string first = slash < 0 ? trimmed : trimmed.Substring(0, slash);
            foreach (GameObject go in EngineLoop.LiveGameObjects())
            {
                if (go.name != first || !go.activeInHierarchy)
                {
                    continue;
                }
                if (slash < 0)
                {
                    return go;
                }
                if (go.transform.parentRef != null)
                {
                    continue;
                }
                Transform found = go.transform.Find(trimmed.Substring(slash + 1));
                if (found != null && found.gameObject.activeInHierarchy)
                {
                    return found.gameObject;
                }
            }
            return null;
        }
    }
}
