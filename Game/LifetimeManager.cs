/*
 * Acts as a lazily created singleton kept across scene loads; it holds services, scene events and
 * timed callbacks. GetService builds each requested type once through its parameterless
 * constructor and caches it with a scope. Each scene load creates a SceneDestroyMonitor; when it
 * is destroyed, OnSceneDestroy is broadcast and Scene-scoped services are dropped, so the next
 * request builds a fresh one. The callback helpers run their coroutines on this persistent object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

[LinkedDocumentation("https://docs.example/document/lifetime-manager")]
public class LifetimeManager : MonoBehaviour {

    private static LifetimeManager instance;

    public readonly EventBroadcaster OnSceneDestroy = new EventBroadcaster();
    public readonly EventBroadcaster OnSceneLoad = new EventBroadcaster();

    private Dictionary<Type, ScopedService> services = new Dictionary<Type, ScopedService>();
    private Dictionary<Type, Type> aliases = new Dictionary<Type, Type>();

    /// <summary>
    /// Set in OnApplicationQuit. Once it is true, Instance returns null instead of creating a new
    /// manager during shutdown.
    /// </summary>
    public static bool ApplicationQuiting {
        get;
        private set;
    }

    public static LifetimeManager Instance {
        get {
            // Outside play mode, or after quitting has begun, this returns null, so callers must
            // handle a null manager.
            if(Application.isPlaying && ApplicationQuiting == false) {
                if(instance == null) {
                    CreateLifetimeManagerObject();
                }

                return instance;
            }
            return null;
        }
    }

    void Start() {
        CreateSceneDestroyMonitor();
        AddAliases();
    }

    /// <summary>
    /// The previous monitor was destroyed with its scene, so each newly loaded scene needs a fresh
    /// one before OnSceneLoad goes out.
    /// </summary>
    void OnLevelWasLoaded(int level) {
        CreateSceneDestroyMonitor();
        OnSceneLoad.Broadcast();
    }

    void OnApplicationQuit() {
        // Listeners are dropped so that no callbacks run while objects are being torn down at
        // quit.
        OnSceneLoad.ClearListeners();
        OnSceneDestroy.ClearListeners();
        ApplicationQuiting = true;
    }

    /// <summary>
    /// The cache key is the requested type T. Scope counts only when the service is first created:
    /// a later call with another scope gets the cached instance under its original scope. When no
    /// parameterless constructor exists, nothing is cached, so every call warns again and returns
    /// default.
    /// </summary>
    public T GetService<T>(Scope scope) {
        if(services.ContainsKey(typeof(T)) == false) {
            //Resolve aliases
            Type baseType = ResolveAlias(typeof(T));
            //Find default constructor
            var constructor = baseType.GetConstructor(Type.EmptyTypes);
            if(constructor != null) {
                services.Add(typeof(T), new ScopedService(scope, constructor.Invoke(null)));
            } else {
                Debug.LogWarning("Attempted to instantiate service with no default constructor, ignoring!");
                return default(T);
            }
        }

        // The service may have been built from an alias type, so that type must be assignable to T
        // or this cast throws.
        return (T)services[typeof(T)].Service;
    }

    private void AddAliases() {

    }

    private Type ResolveAlias(Type type) {
        if(aliases.ContainsKey(type)) {
            return aliases[type];
        }
        return type;
    }

    /// <summary>
    /// Waits in scaled time through WaitForSeconds. The returned Coroutine lets callers cancel the
    /// callback with StopCoroutine on this manager.
    /// </summary>
    public Coroutine DelayedCallback(float delayTime, Action callback) {
        return StartCoroutine(DelayedCallbackCoroutine(delayTime, callback));
    }

    public Coroutine PausableDelayedCallback(float delayTime, Action callback) {
        return StartCoroutine(PauseableDelayedCallbackCoroutien(delayTime, callback));
    }

    /// <summary>
    /// Repeats until this object is destroyed. No handle is returned, so callers cannot stop it
    /// individually.
    /// </summary>
    public void IntervalCallback(float time, Action callback) {
        StartCoroutine(IntervalCallbackCoroutine(time, callback));
    }

    private static void CreateLifetimeManagerObject() {
        GameObject lifetime = new GameObject();
        DontDestroyOnLoad(lifetime);
        lifetime.name = "LifetimeManager";
        instance = lifetime.AddComponent<LifetimeManager>();
    }

    private void CreateSceneDestroyMonitor() {
        GameObject monitorObj = new GameObject();
        monitorObj.name = "SceneDestroyMonitor";
        SceneDestroyMonitor monitor = monitorObj.AddComponent<SceneDestroyMonitor>();
        monitor.OnSceneDestroy.AddListener(OnSceneDestroyMonitor);
    }

    private void OnSceneDestroyMonitor() {
        OnSceneDestroy.Broadcast();

        // Keys are collected first because removing entries while enumerating the dictionary would
        // throw.
        List<Type> typesToDestroy = new List<Type>();
        foreach(Type currentType in services.Keys) {
            ScopedService value = services[currentType];
            if (value.Scope == LifetimeManager.Scope.Scene) {
                typesToDestroy.Add(currentType);
            }
        }

        foreach(Type currentType in typesToDestroy) {
            services.Remove(currentType);
        }

        // The listener is removed from whichever monitor FindObjectOfType returns.
        SceneDestroyMonitor monitor = FindObjectOfType<SceneDestroyMonitor>();
        if(monitor != null) {
            monitor.OnSceneDestroy.RemoveListener(OnSceneDestroyMonitor);
        }
    }

    private IEnumerator DelayedCallbackCoroutine(float time, Action callback) {
        yield return new WaitForSeconds(time);
        if(callback != null) {
            callback();
        }
    }

    /// <summary>
    /// The timer advances only on unpaused frames. For example, with a 0.5 s delay and 2 s of pause
    /// in between, the callback fires after about 2.5 s. The first yield skips the frame the
    /// coroutine starts on.
    /// </summary>
    private IEnumerator PauseableDelayedCallbackCoroutien(float time, Action callback) {
        float currentTime = 0;
        yield return null;
        while(currentTime < time) {
            //While paused, wait a frame before updating the timer
            while(PauseControl.Instance.IsPaused) {
                yield return null;
            }
            currentTime += Time.deltaTime;
            yield return null;
        }

        if(callback != null) {
            callback();
        }
    }

    private IEnumerator IntervalCallbackCoroutine(float time, Action callback) {
        while(true) {
            yield return new WaitForSeconds(time);
            if(callback != null) {
                callback();
            }
        }
    }

    /// <summary>
    /// Scene services are dropped when the scene's monitor is destroyed; Persistent ones stay for
    /// the manager's lifetime.
    /// </summary>
    public enum Scope {
        Scene,
        Persistent
    }

    private struct ScopedService {
        public readonly LifetimeManager.Scope Scope;
        public readonly System.Object Service;

        public ScopedService(LifetimeManager.Scope scope, System.Object service) {
            Scope = scope;
            Service = service;
        }
    }

}
