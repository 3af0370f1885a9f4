using System;
using UnityEngine;

namespace DaltaFen.Helper
{
    /// <summary>
    /// Builds a GameObject in one expression: create it, then chain its scale and configured
    /// components, and read the result from GameObject.
    /// </summary>
    public class ObjectBuilder
    {
        public GameObject GameObject { get; private set; }

        private ObjectBuilder(GameObject gameObject)
        {
            GameObject = gameObject;
        }

        /// <summary>
        /// Position and rotation are local to parent; with no parent they are world values.
        /// </summary>
        public static ObjectBuilder CreateNew(string name, Vector3 localPosition, Quaternion rotation, Transform parent)
        {
            var gameObject = new GameObject(name);
            gameObject.transform.parent = parent;
            gameObject.transform.localPosition = localPosition;
            gameObject.transform.localRotation = rotation;

            return new ObjectBuilder(gameObject);
        }

        public ObjectBuilder SetScale(Vector3 scale)
        {
            GameObject.transform.localScale = scale;

            return this;
        }

        /// <summary>
        /// Adds a T and hands it to configure before the chain goes on.
        /// </summary>
        public ObjectBuilder AddComponent<T>(Action<T> configure) where T : Component
        {
            T component = GameObject.AddComponent<T>();
            if (configure != null)
                configure(component);

            return this;
        }
    }
}
