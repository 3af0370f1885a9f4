/*
 * Every frame, checks whether this object's y lies strictly inside the main camera's vertical
 * view. It stops or plays an optional particle system and enables or disables an optional
 * behaviour to match.
 */
using UnityEngine;

public class VerticalCameraCuller : MonoBehaviour 
{
    [SerializeField]
    private ParticleSystem cullParticles;

    [SerializeField]
    private Behaviour cullBehaviour;
    
    private float cameraHeight;
    private Transform cameraTransform;

    private void Start () 
    {
        Camera camera = Camera.main;

        // orthographicSize is half the view height and is read only once. For example, with the
        // camera at y 10 and a size of 5, the object counts as inside for y between 5 and 15.
        cameraHeight = camera.orthographicSize;
        cameraTransform = camera.transform;
	}
	
	private void Update () 
    {
        bool enabledState = transform.position.y < (cameraTransform.position.y + cameraHeight) &&
                            transform.position.y > (cameraTransform.position.y - cameraHeight);
                            
        if (cullParticles != null)
        {
            // Play and Stop are called only when the state differs, so the particle system is not
            // restarted every frame.
            if (!enabledState && cullParticles.isPlaying)
            {
                cullParticles.Stop();
            }
            else if (enabledState && !cullParticles.isPlaying)
            {
                cullParticles.Play();
            }
        }

        if (cullBehaviour != null)
        {
		    cullBehaviour.enabled = enabledState;
		}
	}
}
