/*
 * Scrolls the mini-level overworld camera sideways to follow the highlighted mini level, and keeps
 * it inside the area of a BoxCollider2D on the same object. Setup waits until
 * OverworldMiniLevelManager has finished initialising, then snaps to the current selection and
 * eases toward each level that is highlighted after that.
 */
using DaltaFen.Extensions;
using UnityEngine;

public class OverworldMiniCamera : MonoBehaviour
{
    [SerializeField] private OverworldMiniLevelManager miniLevelManager;
    [SerializeField] private float moveSpeed = 0.3f;

    private Bounds bounds;
    private Camera camera;
    private float targetX;
    private float velocity;
    private float cameraWidth;
    private float leftBoundX;
    private float rightBoundX;

    #region Private Methods

    private void Start()
    {
        if (miniLevelManager.Initialised)
            InitCamera();
        else
            miniLevelManager.OnInit.AddListener(InitCamera);
    }

    /// <summary>
    /// Orthographic size is set to the bounds' half-height, so the view spans the collider's full
    /// height. The width then follows as 2 × size × aspect. The collider is destroyed once its
    /// bounds have been read.
    /// </summary>
    private void InitCamera()
    {
        bounds = GetComponent<BoxCollider2D>().bounds;

        leftBoundX = bounds.center.x - bounds.extents.x;
        rightBoundX = bounds.center.x + bounds.extents.x;

        camera = GetComponent<Camera>();
        camera.transform.SetXY(bounds.center);
        camera.orthographicSize = bounds.extents.y;

        cameraWidth = camera.orthographicSize * 2 * camera.aspect;

        if (miniLevelManager.CurrentlySelected == null)
        {
            SetTargetX(-100);
            SnapToTarget();
        }
        else
        {
            SetTargetX(miniLevelManager.CurrentlySelected.transform.position.x);
            SnapToTarget();
        }

        miniLevelManager.MiniLevelHighlighted.AddListener(() =>
        {
            SetTargetX(miniLevelManager.CurrentlySelected.transform.position.x);
        });

        Destroy(GetComponent<BoxCollider2D>());
    }

    private void Update()
    {
        camera.transform.SetX(Mathf.SmoothDamp(camera.transform.position.x, targetX, ref velocity, moveSpeed));
    }

    private void SnapToTarget()
    {
        camera.transform.SetX(targetX);
        // Zeroing the velocity stops SmoothDamp from carrying on any motion from before the snap.
        velocity = 0;
    }

    private void SetTargetX(float x)
    {
        // Keeps both camera edges inside the bounds. For example, bounds from 0 to 1000 and a
        // camera width of 400 limit the target to 200–800.
        targetX = Mathf.Clamp(x, leftBoundX + (cameraWidth / 2), rightBoundX - (cameraWidth / 2));
    }

    #endregion
}
