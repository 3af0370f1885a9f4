using System;
using UnityEngine;

/// <summary>
/// Deactivates its object while both players are farther than cullDistance from it, and
/// reactivates it (raising ObjectEnabled) when one comes back. The scene's CullGameobjectManager
/// does the checks; without one nothing is culled. Only an object this culler deactivated is
/// reactivated, so one switched off by other code stays off.
/// </summary>
public class CullGameobjectDistance : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The distance from the nearest player beyond which this object is deactivated")]
    private float cullDistance = 100f;

    /// <summary>
    /// Raised when the culler reactivates the object.
    /// </summary>
    public event Action ObjectEnabled;

    private CullGameobjectManager manager;

    private bool culled;

    private bool deregistered;

    private void Start()
    {
        manager = FindObjectOfType<CullGameobjectManager>();
        if (manager != null && !deregistered)
        {
            manager.Register(this);
        }
    }

    /// <summary>
    /// Takes the object out of culling for good; it keeps its current state.
    /// </summary>
    public void Deregister()
    {
        deregistered = true;
        if (manager != null)
        {
            manager.Deregister(this);
        }
    }

    internal void UpdateCulling(Vector2 playerOnePosition, Vector2 playerTwoPosition)
    {
        Vector2 position = transform.position;
        float distance = Mathf.Min(Vector2.Distance(position, playerOnePosition), Vector2.Distance(position, playerTwoPosition));

        if (culled)
        {
            if (distance <= cullDistance)
            {
                culled = false;
                gameObject.SetActive(true);
                if (ObjectEnabled != null)
                {
                    ObjectEnabled();
                }
            }
        }
        else if (distance > cullDistance && gameObject.activeSelf)
        {
            culled = true;
            gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        if (manager != null)
        {
            manager.Deregister(this);
        }
    }
}
