using UnityEngine;

/// <summary>
/// Allows items to be part of a parallax layer. The closer the layer is to the camera,
/// the faster it will move with the camera. You can change the speed of the layer with horizontal
/// and vertical speed to change how fast the layer is moving relative to the camera.
/// </summary>
[LinkedDocumentation("https://docs.example/parallax-layer")]
public class ParallaxLayer : MonoBehaviour
{
    /// <summary>
    /// The horizontal speed of the layer. Higher value means it moves faster horizontally.
    /// </summary>
    [SerializeField, HideInInspector]
    public float HorizontalSpeed = 0;
    /// <summary>
    /// The vertical speed of the layer. Higher value means it moves faster vertically.
    /// </summary>
    [SerializeField, HideInInspector]
    public float VerticalSpeed = 0;

    /// <summary>
    /// The old position of the camera last frame.
    /// </summary>
    private Vector2 oldPos;
    /// <summary>
    /// Cached transform, set in Start.
    /// </summary>
    private Transform Transform;
    /// <summary>
    /// The camera's transform.
    /// </summary>
    private Transform cameraTransform;

    /// <summary>
    /// Initializes cameraTransform and oldPos.
    /// </summary>
    void Start()
    {
        // Camera.main must exist when Start runs. Seeding oldPos here makes the first LateUpdate
        // move the layer by zero.
        cameraTransform = Camera.main.transform;
        oldPos = cameraTransform.position;
        Transform = transform;
    }

    /// <summary>
    /// Moves the layer in relation to the speed to the difference between the last frame's
    /// camera position and the current position.
    /// </summary>
    void LateUpdate()
    {
        // Camera movement since the last LateUpdate; z is ignored.
        Vector2 distToMove = (Vector2)cameraTransform.position - oldPos;

        oldPos = cameraTransform.position;

        Vector3 newPosition = Transform.position;
        // A speed of 0 moves the layer fully with the camera and a speed of 1 leaves it still.
        // With the camera moving 2 units and HorizontalSpeed 0.25, the layer moves 1.5.
        newPosition.x += distToMove.x * (1 - HorizontalSpeed);
        newPosition.y += distToMove.y * (1 - VerticalSpeed);

        Transform.position = newPosition;
    }
}
