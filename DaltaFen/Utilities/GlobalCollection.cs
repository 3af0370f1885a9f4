/*
 * Keeps a static list of live components for each subclass T: each component adds itself in Start
 * and removes itself in OnDestroy, so overrides must call these base methods.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DaltaFen.Utilities
{
    public class GlobalCollection<T> : MonoBehaviour where T : GlobalCollection<T>
    {
        private static List<T> instanceList = new List<T>();
        public static IEnumerable<T> InstanceList
        {
            get { return instanceList; }
        }

        protected virtual void Start()
        {
            instanceList.Add(this as T);
        }

        protected virtual void OnDestroy()
        {
            instanceList.Remove(this as T);
        }
    }
}
