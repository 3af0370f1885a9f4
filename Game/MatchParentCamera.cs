/*
 * Keeps this camera's orthographic size equal to that of the nearest camera above it in the
 * hierarchy. The size is copied in LateUpdate, in edit mode as well as play mode.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class MatchParentCamera : MonoBehaviour
{
    new Camera camera;
    Camera parentCamera;

    void Start()
    {
        camera = GetComponent<Camera>();
        // Starting the search from the parent skips the Camera on this object, which
        // GetComponentInParent would otherwise return first.
        parentCamera = transform.parent.GetComponentInParent<Camera>();
    }

    void LateUpdate()
    {
        camera.orthographicSize = parentCamera.orthographicSize;
    }
}
