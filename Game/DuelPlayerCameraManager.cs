using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Manages the duel camera and wraps the public camera utility functions into a simple singleton
/// </summary>
[LinkedDocumentation("https://docs.example/duel-camera-manager")]
public class DuelPlayerCameraManager : MonoBehaviour
{
    public static DuelPlayerCameraManager Instance { get; private set; }

    private const float PLAYER_MAX_RANGE_BUFFER = 3f;

    [SerializeField]
    [Tooltip("The maximum the camera can zoom out when tracking the players (not view boxes)")]
    private float maxZoom = 18;
    [SerializeField]
    [Tooltip("The min zoom speed used by the camera (when the players are close together)")]
    private float minZoomSpeed;
    [SerializeField]
    [Tooltip("The max zoom speed used by the camera (when the players are far apart)")]
    private float maxZoomSpeed;
    [SerializeField]
    [Tooltip("The relationship between min and max zoom based on the distance from current target zoom")]
    private AnimationCurve zoomSpeedDistance;

    [SerializeField]
    [Tooltip("The min speed the camera moves (when the players are close together)")]
    private float minMoveSpeed;
    [SerializeField]
    [Tooltip("The max speed the camera moves (when the players are far apart)")]
    private float maxMoveSpeed;
    [SerializeField]
    [Tooltip("The relationship between min and max move speed based on distance from current position target")]
    private AnimationCurve moveSpeedDistance;
    [SerializeField]
    [Tooltip("The relationship between min and max move speed based on distance specifically when moving towards a view box with the reduced camera speed flag set")]
    private AnimationCurve reducedMoveSpeedDistance;

    [SerializeField]
    [Tooltip("The ratio at which the camera will track the predicted point of the players based on their velocity (on each axis)")]
    private Vector2 velocityPrediction;

    [SerializeField]
    [Tooltip("The buffer for the zoom containing players when there is no valid view box")]
    private float zoomBuffer;
    [SerializeField]
    [Tooltip("The minimum zoom level the camera can reach when the players aren't in a view box")]
    private float minZoom;

    public float MinZoom { get { return minZoom; } }

    public DuelPlayerCameraController DuelCameraController { get; private set; }

    private List<DuelPlayerViewBox> viewBoxes;

    //The range each player can move from the center of the camera before being out of range
    private float playerXRange;

    public float PlayerRange { get { return playerXRange; } }

    public float PlayerMinXRange
    {
        get
        {
            return camera.transform.position.x - playerXRange;
        }
    }

    public float PlayerMaxXRange
    {
        get
        {
            return camera.transform.position.x + playerXRange;
        }
    }

    public float CameraLeftX { get; private set; }
    public float CameraRightX { get; private set; }

    /// <summary>
    /// Check if the specified x position is higher than the max x range or less than the min x range
    /// </summary>
    public bool PointOutOfRange(float xPoint)
    {
        return Mathf.Abs(xPoint - camera.transform.position.x) > playerXRange;
    }

    private new Camera camera;

    //List which are used to modify the camera's view (eg. screen shake)
    private List<ICameraViewModifier> cameraModifiers = new List<ICameraViewModifier>();

    private void Awake()
    {
        // Each Awake replaces Instance, so the most recent manager wins.
        Instance = this;
        camera = Camera.main;
        //Collect the view boxes in the scene
        viewBoxes = FindObjectsOfType<DuelPlayerViewBox>().ToList();
        //Set the order of the view boxes
        InitialiseViewBoxOrder(viewBoxes);

        // The range is measured at maximum zoom, before the controller resets the size. For
        // example, with the camera at x 0, a 16:9 screen and maxZoom 18, the half-width is 32, so
        // the range is 29.
        camera.orthographicSize = maxZoom;
        Vector3 origin = camera.ViewportToWorldPoint(Vector3.zero);
        playerXRange = camera.transform.position.x - origin.x - PLAYER_MAX_RANGE_BUFFER;

        //Create the initial controller and update the position
        DuelCameraController = new DuelPlayerCameraController(camera, GetPropertes());

        //Add the shake manager by default
        cameraModifiers.Add(ScreenShake.Instance);
    }

    /// <summary>
    /// This runs in LateUpdate so the players have already moved this frame.
    /// </summary>
    private void LateUpdate()
    {
        //Track the active view box or calculate the zoom from the two players
        DuelCameraController.Update();
        ApplyModifies();

        //Calculate the camera bounds from the size of the screen
        var camWorldSize = camera.orthographicSize * Screen.width / Screen.height;
        CameraLeftX = camera.transform.position.x - camWorldSize;
        CameraRightX = camera.transform.position.x + camWorldSize;
    }

    private void ApplyModifies()
    {
        // The rotation is reset every frame so modifier rotations do not build up. Position and
        // size need no reset, because the controller rewrites them from its caches each tick.
        SetCameraRotation(0, false);

        foreach(ICameraViewModifier modifier in cameraModifiers)
        {
            modifier.Update();
            // Translate works in local space, so the offset follows the rotation already applied
            // by earlier modifiers.
            camera.transform.Translate(modifier.Offset);
            SetCameraRotation(modifier.RotationOffset, true);
            camera.orthographicSize += modifier.ZoomOffset;
        }
    }

    /// <summary>
    /// Rotate the camera around the Z axis
    /// </summary>
    private void SetCameraRotation(float rotation, bool additive)
    {
        Vector3 euler = camera.transform.eulerAngles;
        if(additive)
        {
            euler.z += rotation;
        }
        else
        {
            euler.z = rotation;
        }
        camera.transform.eulerAngles = euler;
    }

    /// <summary>
    /// During play, this rebuilds the properties when inspector values change. It also re-finds the
    /// no-follow boxes and re-sorts the view boxes, but it never recomputes Order.
    /// </summary>
    private void OnValidate()
    {
        //As soon as we begin play and the camera has initialised
        if(DuelCameraController != null)
        {
            DuelCameraController.UpdateProperties(GetPropertes());
        }
    }

    /// <summary>
    /// Calculates the order of each camera view box (i.e. it's priority)
    /// </summary>
    private void InitialiseViewBoxOrder(IEnumerable<DuelPlayerViewBox> viewBoxes)
    {
        //Find all the view boxes which no other box references as its PreviousCameraBox
        IEnumerable<DuelPlayerViewBox> rootViewBoxes = viewBoxes.Where(v =>
        {
            // Roots are boxes that no other box names as PreviousCameraBox. If the boxes form a
            // cycle, there is no root and every Order keeps its current value.
            return !viewBoxes.Any(c => c.PreviousCameraBox == v);
        });

        //Make all of those viewboxes have a value of 0, and set the order of the boxes before them to come after them
        foreach(DuelPlayerViewBox viewBox in rootViewBoxes)
        {
            viewBox.Order = 0;
            if(viewBox.PreviousCameraBox != null)
            {
                // Order falls by one along each PreviousCameraBox link. For example, if C points
                // to B and B points to A, then C is 0, B is -1 and A is -2, so later boxes take
                // priority. A box shared by two chains keeps the value from the last root
                // processed.
                SetViewBoxOrder(viewBox.PreviousCameraBox, viewBox);
            }
        }
    }

    private void SetViewBoxOrder(DuelPlayerViewBox box, DuelPlayerViewBox parent)
    {
        box.Order = parent.Order - 1;
        if(box.PreviousCameraBox != null)
        {
            SetViewBoxOrder(box.PreviousCameraBox, box);
        }
    }

    private DuelPlayerCameraController.CameraProperties GetPropertes()
    {
        DuelPlayerCameraController.CameraProperties newProperties = new DuelPlayerCameraController.CameraProperties();
        newProperties.MinZoomSpeed = this.minZoomSpeed;
        newProperties.MaxZoomSpeed = this.maxZoomSpeed;
        newProperties.ZoomSpeedDistance = this.zoomSpeedDistance;
        newProperties.MinMoveSpeed = this.minMoveSpeed;
        newProperties.MaxMoveSpeed = this.maxMoveSpeed;
        newProperties.MoveSpeedDistance = this.moveSpeedDistance;
        newProperties.ReducedMoveSpeed = this.reducedMoveSpeedDistance;
        newProperties.MinZoom = this.minZoom;
        newProperties.MaxZoom = this.maxZoom;
        newProperties.ZoomBuffer = this.zoomBuffer;
        newProperties.VelocityPrediction = this.velocityPrediction;
        //Order the view boxes by highest to lowest order, so the camera will move to the highest priority box it can
        newProperties.ViewBoxes = viewBoxes.OrderByDescending(v => v.Order).ToList();
        // No-follow boxes are found only when this runs, so boxes created later are ignored until
        // it runs again.
        newProperties.NoFollowBoxes = FindObjectsOfType<CameraNoFollowBox>().ToList();

        return newProperties;
    }
}
