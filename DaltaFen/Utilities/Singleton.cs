/*
 * Gives lazy access to one component of type T. Instance returns the cached object if there is
 * one, otherwise one found in the scene, otherwise one added to a shared named GameObject that is
 * created if absent. OnInit runs whenever the instance is resolved anew, including after the
 * cached object is destroyed, because Unity's null check treats destroyed objects as null.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DaltaFen.Utilities
{
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        private const string SingletonGameobjectName = "__DaltaFen.Singletons";

        private static T instance;

        public abstract void OnInit();

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                            
                    if (instance == null)
                    {
                        var gameObject = GameObject.Find(SingletonGameobjectName);
                        if (gameObject == null)
                            gameObject = new GameObject(SingletonGameobjectName);
                        
                        instance = gameObject.GetComponent<T>();

                        if (instance == null)
                            instance = gameObject.AddComponent<T>();
                    }
                            
                    instance.OnInit();
                }
                        
                return instance;
            }
        }
    }


}
