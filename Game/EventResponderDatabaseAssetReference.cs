using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

[System.Serializable]
public class EventResponderDatabaseAssetReference : ScriptableObject
{
    [SerializeField]
    private string eventName;
    
    [SerializeField]
    private string responderAssetPath;

    [SerializeField]
    private string responderName;

    [SerializeField]
    private string targetComponentType;

    [SerializeField]
    private string prefabName;

    public string EventName { get { return eventName; } }
    public string ResponderAssetPath { get { return responderAssetPath; } }
    public string TargetComponentType { get { return targetComponentType; } }
    public string ResponderName { get { return responderName; } }
    public string PrefabName { get { return prefabName; } }

    public void SetResponderParameters(string prefabName, string eventName, string responderName, string responderAssetPath, 
        MonoBehaviour targetComponent)
    {
        this.prefabName = prefabName;
        this.eventName = eventName;
        this.responderAssetPath = responderAssetPath;
        this.targetComponentType = targetComponent.GetType().Name;
        this.responderName = responderName;
    }
}
