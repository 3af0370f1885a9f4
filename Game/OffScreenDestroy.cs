using UnityEngine;

/// <summary>
/// Destroys its object once it leaves the screen, or with DisableOnly just deactivates it. It only
/// acts after the object has been seen on screen since it was enabled, so an object that is
/// switched on before it is first drawn is not removed at once. Visibility is that of the object's
/// renderer (or of its first child renderer); without one, nothing happens.
/// </summary>
public class OffScreenDestroy : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Only deactivate the object when it leaves the screen, instead of destroying it")]
    private bool disableOnly;

    private Renderer objectRenderer;

    private bool seenOnScreen;

    public bool DisableOnly
    {
        get { return disableOnly; }
        set { disableOnly = value; }
    }

    private void Awake()
    {
        objectRenderer = GetComponentInChildren<Renderer>();
    }

    private void OnEnable()
    {
        seenOnScreen = false;
    }

    private void Update()
    {
        if (objectRenderer == null)
        {
            return;
        }

        if (objectRenderer.isVisible)
        {
            seenOnScreen = true;
        }
        else if (seenOnScreen)
        {
            if (disableOnly)
            {
                gameObject.SetActive(false);
            }
            else
            {
                enabled = false;
                Destroy(gameObject);
            }
        }
    }
}
