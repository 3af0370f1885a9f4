using UnityEngine;

/// <summary>
/// Offsets the object by the paralax layer it is on to prevent any weird artifacts when moving
///  a layer from one speed to another.
/// </summary>
[LinkedDocumentation("https://docs.example/parallax-offset")]
public class ParallaxOffset : MonoBehaviour
{
    /// <summary>
    /// Places the object at cam + (pos - cam) * speed, per axis. With speed 0.5, an object 10 units
    /// right of the camera ends 5 units right. Nothing changes without a ParallaxLayer parent.
    /// </summary>
    void Start()
    {
        ParallaxLayer layer = GetComponentInParent<ParallaxLayer>();

        if (layer != null)
        {
            Vector3 cameraPos = Camera.main.transform.position;
            Vector3 currentPos = transform.position;

            currentPos.x -= (currentPos.x - cameraPos.x) * (1 - layer.HorizontalSpeed);
            currentPos.y -= (currentPos.y - cameraPos.y) * (1 - layer.VerticalSpeed);

            transform.position = currentPos;
        }
    }
}
