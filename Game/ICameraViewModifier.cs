using UnityEngine;

/// <summary>
/// Interface encapsulating the capabilities of a camera view modifier.
/// </summary>
public interface ICameraViewModifier
{
    /// <summary>
    /// Gets the offset to apply to the camera.
    /// </summary>
    Vector2 Offset { get; }

    /// <summary>
    /// Gets the zoom offset to apply on top of the existing zoom.
    /// </summary>
    float ZoomOffset { get; }

    /// <summary>
    /// Gets the rotation offset to apply to the camera.
    /// </summary>
    float RotationOffset { get; }

    /// <summary>
    /// Callback that happens on the first frame after this modifier is started via the CinematicCameraController.
    /// </summary>
    void Update();
}
