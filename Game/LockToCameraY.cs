/*
 * Detaches this object from its parent on Start. Every frame after that it copies the main
 * camera's x position onto the object, leaving y and z unchanged.
 */
using UnityEngine;
using DaltaFen.Extensions;

public class LockToCameraY : MonoBehaviour
{
    float startY;

    Transform cameraTransform;

    Transform Transform;

    void Start()
    {
        cameraTransform = Camera.main.transform;
        Transform = transform;

        Transform.parent = null;
    }

    void Update()
    {
        Transform.SetX(cameraTransform.position.x);
    }
}
