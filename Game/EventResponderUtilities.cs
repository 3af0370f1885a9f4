using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class EventResponderUtilities
{
    public static string ConstructEventResponderAssetPath(string prefabName, string targetMonobehaviourName, string eventName)
    {
        string key = prefabName + "-" + targetMonobehaviourName + "-" + eventName + "-" + StringUtilities.GenerateRandomCode(32);
        return "Assets/Resources/" + "EventResponders" + "/" + key + ".asset";
    }

	/// <summary>
	/// Constructs an event responder reference asset path from a responder asset path.
	/// </summary>
	/// <returns>The event responder reference asset path.</returns>
	/// <param name="responderAssetPath">EventReponder asset path.</param>
	public static string ConstructEventResponderReferenceAssetPath(string responderAssetPath)
    {
        string pathWithoutExtension = responderAssetPath.Split('.')[0];
        return pathWithoutExtension + "-REFERENCE" + ".asset";
    }

    public static string GetResourcePathFromFullAssetPath(string assetPath)
    {
        return assetPath.Replace("Assets/Resources/", string.Empty).Replace(".asset", string.Empty);
    }
}
