using UnityEngine;

/// <summary>
/// Put by LifetimeManager on a fresh object in each scene. The object goes with the scene, and its
/// OnDestroy tells the listeners that the scene's objects are being destroyed.
/// </summary>
public class SceneDestroyMonitor : MonoBehaviour
{
    public readonly EventBroadcaster OnSceneDestroy = new EventBroadcaster();

    private void OnDestroy()
    {
        OnSceneDestroy.Broadcast();
    }
}
