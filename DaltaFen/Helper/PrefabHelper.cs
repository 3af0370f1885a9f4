using UnityEngine;

namespace DaltaFen.Helper
{
    /// <summary>
    /// Creates copies of prefabs, placed in the world or under a parent object.
    /// </summary>
    public static class PrefabHelper
    {
        /// <summary>
        /// The copy keeps the prefab's own position and rotation, at the top of the hierarchy.
        /// </summary>
        public static GameObject Instantiate(GameObject prefab)
        {
            return Object.Instantiate(prefab);
        }

        public static GameObject Instantiate(GameObject prefab, Vector3 position)
        {
            GameObject instance = Object.Instantiate(prefab);
            instance.transform.position = position;
            return instance;
        }

        /// <summary>
        /// The copy becomes a child of parent and keeps the prefab's local position, rotation and
        /// scale, so it sits where the prefab's offset puts it relative to the parent.
        /// </summary>
        public static GameObject Instantiate(GameObject prefab, GameObject parent)
        {
            GameObject instance = Object.Instantiate(prefab);
            instance.transform.SetParent(parent.transform, false);
            return instance;
        }

        public static GameObject Instantiate(GameObject prefab, GameObject parent, Vector3 localPosition)
        {
            GameObject instance = Instantiate(prefab, parent);
            instance.transform.localPosition = localPosition;
            return instance;
        }
    }
}
