using UnityEngine;

public class PlatformDependantDestroy : MonoBehaviour
{
    [SerializeField]
    private bool showInEditor;
    public enum Platform
    {
        Switch,
        PC
    };
    [SerializeField]
    private Platform platform;

    void Awake()
    {
        // Switch objects are never touched; PC objects are disabled in builds, and in the editor
        // unless showInEditor is set.
        if (platform == Platform.PC)
        {
            //if we aren't in the editor or we don't want to show in the editor.
            if (!Application.isEditor || !showInEditor)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
