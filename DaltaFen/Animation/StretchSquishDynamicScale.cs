/*
 * Stretches an object along its direction of motion each frame. It turns the object to face the
 * way it moved, then scales depth up and width and height down from the scale it had at Start.
 */
using UnityEngine;

namespace DaltaFen.Animation
{
    public class StretchSquishDynamicScale : MonoBehaviour
    {
        // Private variables
        private Vector3 lastPosition;
        private Vector3 startScale;

        [SerializeField]
        [Tooltip("The intensity of the stretch")]
        private float intensity = 1;

        private void Start()
        {
            lastPosition = transform.position;
            startScale = transform.localScale;
        }

        private void LateUpdate()
        {
            // This is the displacement since the last LateUpdate, so the stretch depends on frame
            // length as well as speed.
            Vector3 velocity = (transform.position - lastPosition);
            lastPosition = transform.position;

            float speed = velocity.magnitude;

            // Below this speed the facing is left unchanged, which avoids a look rotation from a
            // near-zero vector.
            if (speed > 0.01f)
                transform.rotation = Quaternion.LookRotation(velocity);

            float xy = 1.0f + (speed * intensity);
            // Keeps volume relative to startScale: speed 0.5, intensity 1 gives z factor 1.5 and x, y
            // sqrt(1/1.5) ≈ 0.816, and 0.816² × 1.5 ≈ 1.
            float z = Mathf.Sqrt(1.0f / xy);

            transform.localScale = new Vector3(startScale.x * z, startScale.y * z, startScale.z * xy);
        }
    }
}
