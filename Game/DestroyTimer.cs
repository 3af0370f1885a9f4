using UnityEngine;

/// <summary>
/// Destroys its object DestroyTime seconds (scaled time) after the object became active. The time
/// may be changed while it runs.
/// </summary>
public class DestroyTimer : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The time in seconds before this object is destroyed")]
    private float destroyTime = 5f;

    private float elapsedTime;

    public float DestroyTime
    {
        get { return destroyTime; }
        set { destroyTime = value; }
    }

    private void Update()
    {
        elapsedTime += Time.deltaTime;
        if (elapsedTime >= destroyTime)
        {
            // Destroy takes effect at the end of the frame; disabling stops repeat calls meanwhile.
            enabled = false;
            Destroy(gameObject);
        }
    }
}
