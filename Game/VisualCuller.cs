/*
 * Enables a chosen Behaviour while this object's MeshRenderer is visible to a camera and disables
 * it otherwise, using Unity's visibility callbacks. Those callbacks fire only on changes, so one
 * second after Start a coroutine also sets the behaviour from the renderer's current isVisible. A
 * null behaviour turns every step into a no-op.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
/// <summary>
/// Toggles the MonoBehaviour for the attached gameobject depending on if it's visible to the camera or not.
/// </summary>
public class VisualCuller : MonoBehaviour 
{
    public Behaviour CulledBehaviour
    {
        get
        {
            return monobehaviour;
        }

        set
        {
            monobehaviour = value;
        }
    }

    [SerializeField]
    [Tooltip("The component to disable (leave this blank if you just want the renderer to turn off")]
    private Behaviour monobehaviour;

    private DuelPlayerCameraController cameraController;
    private MeshRenderer renderer;

	private void Start () 
    {
        renderer = GetComponent<MeshRenderer>();
        cameraController = DuelPlayerCameraManager.Instance.DuelCameraController;

        StartCoroutine(CheckVisible());
    }

    private void OnBecameVisible()
    {
        if (monobehaviour != null)
            monobehaviour.enabled = true;
    }
	
    private void OnBecameInvisible()
    {
        if (monobehaviour != null)
            monobehaviour.enabled = false;
    }

    private IEnumerator CheckVisible()
    {
        yield return new WaitForSeconds(1);

        // This check runs once; after it, only the visibility callbacks change the behaviour.
        if (monobehaviour != null)
            monobehaviour.enabled = renderer.isVisible;
    }
}
