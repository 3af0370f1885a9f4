using UnityEngine;
using UnityEngine.UI;

public class ApplicationVersion : MonoBehaviour
{
    /// <summary>
    /// The label is fixed text, not read from build settings.
    /// </summary>
    private void Start()
    {
        Text textComponent = GetComponent<Text>();
        textComponent.text = "1.4";
    }
}
