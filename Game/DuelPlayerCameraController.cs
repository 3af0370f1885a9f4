using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Camera brains for the dual player.
/// Contains all the properties which track where each player is and moves the camera accordingly
/// </summary>
public class DuelPlayerCameraController
{
    /// <summary>
    /// I had some issues with the players getting too far away from each other (or walking with the wind and staying where they are, since they are moving through their movement velocity).
    /// This isn't great for balance, and certainly looks a bit ugly.
    /// If a player is too far away from the other, we speed up our zoom towards being in view
    /// </summary>
    private const float PLAYER_TOO_FAR_ZOOM_SPEED = 0.4f;
    /// <summary>
    /// When non-null, this overrides both view boxes and player tracking in Update.
    /// </summary>
    public CinematicTrigger ActiveCameraTrigger { get; set; }

    private bool lockToPlayers;
    public bool LockToPlayers
    {
        get { return lockToPlayers; }
        set
        {
            // The time is recorded only when locking is turned on. It starts the 100-second zoom
            // ramp in UpdateCamera.
            if(value)
            {
                lockToPlayersActivateTime = Time.time;
            }
            lockToPlayers = value;
        }
    }
    private float lockToPlayersActivateTime;

    /// <summary>
    /// Stores all the per-level properties for the camera
    /// </summary>
    public struct CameraProperties
    {
        public float ZoomBuffer;

        public float MinZoom;
        public float MaxZoom;

        public float MinZoomSpeed;
        public float MaxZoomSpeed;
        public AnimationCurve ZoomSpeedDistance;

        public float MinMoveSpeed;
        public float MaxMoveSpeed;
        public AnimationCurve MoveSpeedDistance;
        public AnimationCurve ReducedMoveSpeed;

        public Vector2 VelocityPrediction;

        public List<DuelPlayerViewBox> ViewBoxes;
        public List<CameraNoFollowBox> NoFollowBoxes;
    }

    /// <summary>
    /// The zoom level of the camera. Exposed for positioning checks
    /// </summary>
    public float Zoom { get; private set; }
    /// <summary>
    /// The position of the camera. Exposed for positioning checks
    /// </summary>
    public Vector2 Position { get; private set; }

    /// <summary>
    /// Size of the camera in world space
    /// </summary>
    public Vector2 CameraWorldSize { get { return new Vector2(2.0f * Zoom * ((float)Screen.width / Screen.height), 2.0f * Zoom); } }

    ///<summary>
    ///Whether or not the camera is tracking the players instead of focusing on a view box
    ///</summary>
    public bool CameraTrackingPlayers { get; private set; }

    /// <summary>
    /// Get current camera bounds
    /// </summary>
    public Bounds CameraBounds { get; private set; }

    private DuelPlayerCameraController.CameraProperties properties;
    /// <summary>
    /// The current camera component
    /// </summary>
    private Camera camera;

    /// <summary>
    /// The transform of the camera, cached for usage later
    /// </summary>
    private Transform cameraTransform;

    /// <summary>
    /// The cached position of the camera
    /// </summary>
    private Vector3 currentCameraPosition;

    /// <summary>
    /// The cached zoom of the camera
    /// </summary>
    private float currentCameraZoom;

    /// <summary>
    /// A cached reference to the current camera box to use
    /// </summary>
    public DuelPlayerViewBox CurrentViewBox { get; private set; }
    /// <summary>
    /// Whether or not a view box is being tracked. Only used if the CameraTrackingPlayers flag is false
    /// </summary>
    public bool ViewBoxActive { get; private set; }
    /// <summary>
    /// Cached position of the center of the box when enclosing players
    /// We can use this cache to position the box, and it allows us to restrict movement inside
    /// </summary>
    private Vector3 currentViewBoxPosition;

    /// <summary>
    /// Cached reference to the zoom velocity used for camera movement
    /// </summary>
    private float zoomVelocity;
    /// <summary>
    /// Cached reference to the position velocity used for camera movement
    /// </summary>
    private Vector2 positionVelocity;

    /// <summary>
    /// Cache the gameobjects that a player can move, so we don't need to reget these throughout the constructor
    /// </summary>
    private Transform[] playerTransforms;
    private Transform playerOneTransform;
    private Transform playerTwoTransform;
    /// <summary>
    /// A cache of which players are in the current noFollowZone, so we don't need to calculate their camera state all the time
    /// </summary>
    private bool[] playerInNoFollow;
    /// <summary>
    /// A cache of how many players are currently in the current NoFollowZone. 0, 1 or 2 depending on how many are in there
    /// </summary>
    private int noFollowTotal = 0;

    public DuelPlayerCameraController(Camera camera, CameraProperties properties)
    {
        this.camera = camera;
        this.properties = properties;

        //Starting position and zoom (so it lines up with the view box)
        cameraTransform = camera.gameObject.transform;
        currentCameraPosition = cameraTransform.position;
        currentCameraZoom = camera.orthographicSize;

        //Initialise the players
        playerOneTransform = PlayerInfo.Instance.PlayerOneData.Transform;
        playerTwoTransform = PlayerInfo.Instance.PlayerTwoData.Transform;
        playerTransforms = new Transform[2] { playerOneTransform, playerTwoTransform };
        playerInNoFollow = new bool[2];

        // The caches and the player arrays must exist before this first tick. UpdateCamera smooths
        // from the scene's starting position and zoom.
        Update();
        //Update the position and zoom of the camera to the current player layout
        cameraTransform.position = new Vector3(Position.x, Position.y, cameraTransform.position.z);
        camera.orthographicSize = Zoom;

        //After positioning the camera we update our current position and zoom once again so the velocity is 0 and we aren't overshooting the target
        currentCameraPosition = cameraTransform.position;
        currentCameraZoom = camera.orthographicSize;
        positionVelocity = Vector2.zero;
        zoomVelocity = 0;
    }

    public void SetPosition(Vector2 pos)
    {
        cameraTransform.position = new Vector3(pos.x, pos.y, cameraTransform.position.z);
        currentCameraPosition = cameraTransform.position;
        positionVelocity = Vector2.zero;
    }

    /// <summary>
    /// Tick the camera. This will update our current position, current zoom, current tracking state and current view box
    /// </summary>
    public void Update()
    {
        // Both flags are reset every tick. The trigger branch leaves both false.
        CameraTrackingPlayers = false;
        ViewBoxActive = false;

        UpdatePlayerNoFollowCache();

        //If we are in a trigger, track it directly
        if(ActiveCameraTrigger != null)
        {
            //We need to figure out the zoom level
            UpdateZoomLevel();
            //Calculate the position
            UpdateTargetPosition();
        }
        //Otherwise find a view box and track that, or track the players
        else
        {
            //Either get a valid view box from the players or track the players
            DuelPlayerViewBox newBox = GetCurrentViewBox();

            // A null box falls through to free player tracking.
            if(newBox != null)
            {
                //The current view box we are tracking
                if(CurrentViewBox != newBox)
                {
                    CurrentViewBox = newBox;
                }
                currentViewBoxPosition = CurrentViewBox.transform.position;

                //Set our default position to the view box's current position
                Position = currentViewBoxPosition;

                //If we don't need a zoom level, or it doesn't meet the buffer, let us update the zoom
                if(CurrentViewBox.ZoomLocked || TransformsWithinInnerViewboxZoomBuffer(CurrentViewBox))
                {
                    //We need to figure out the zoom level
                    UpdateZoomLevel();
                }
                else
                {
                    UpdateZoomTrackPlayers();
                }

                //Calculate the position the camera needs to move to
                UpdateTargetPosition();

                //Prevent the box from tracking the player, signalling that we need to
                ViewBoxActive = true;
            }
            else
            {
                Position = TransformCenterPoint();

                UpdateZoomTrackPlayers();

                CameraTrackingPlayers = true;
            }
        }

        UpdateCamera();
        UpdateBounds();
    }

    /// <summary>
    /// Is a certain point within the view of the camera
    /// </summary>
    public bool WithinCameraView(Vector2 position)
    {
        Vector2 cameraWorldSize = CameraWorldSize * 0.5f;
        return position.x >= Position.x - cameraWorldSize.x &&
            position.x <= Position.x + cameraWorldSize.x &&
            position.y >= Position.y - cameraWorldSize.y &&
            position.y <= Position.y + cameraWorldSize.y;
    }

    public bool BothPlayersInCameraView()
    {
        if(!WithinCameraView(PlayerInfo.Instance.PlayerOneData.Transform.position))
        {
            Debug.Log("player one not in screen");
        }
        else if (!WithinCameraView(PlayerInfo.Instance.PlayerTwoData.Transform.position))
        {
            Debug.Log("player two not in screen");
        }
        return WithinCameraView(PlayerInfo.Instance.PlayerOneData.Transform.position) && WithinCameraView(PlayerInfo.Instance.PlayerTwoData.Transform.position);
    }

    public void UpdateProperties(CameraProperties properties)
    {
        this.properties = properties;
    }

    /// <summary>
    /// Get the currently active camera box
    /// </summary>
    private DuelPlayerViewBox GetCurrentViewBox()
    {
        //For each cameraview box, determine if we are within it
        for(int i = 0; i < properties.ViewBoxes.Count; i++)
        {
            DuelPlayerViewBox viewBox = properties.ViewBoxes[i];
            int outOfRangeCount = 0;

            //Iterate through each player and check if their position in the world is within the viewbox's rect. Players in a noFollowZone count as out of range
            for(int j = 0; j < 2; j++)
            {
                Transform playerTransform = playerTransforms[j];
                // A player outside the box and also in a no-follow zone counts only once here.
                if(!viewBox.ContainsPoint(playerTransform.position) || playerInNoFollow[j])
                {
                    outOfRangeCount++;
                }
            }

            //If none of the two players are out of the range of the box, then we are able to use this box to track the player
            if(outOfRangeCount == 0)
            {
                return viewBox;
            }

            //If exactly one player is in a noFollowZone, there is no purpose tracking it, so the box is valid when the other player is inside it
            if(outOfRangeCount == 1 && noFollowTotal == 1)
            {
                return viewBox;
            }
        }

        //Return null if we cannot determine a viewbox
        return null;
    }

    /// <summary>
    /// Update the cache of which players are in noFollowZones
    /// </summary>
    private void UpdatePlayerNoFollowCache()
    {
        noFollowTotal = 0;

        //We clear the current total outside of this loop
        for(int i = 0; i < playerInNoFollow.Length; i++)
        {
            // Dead players are treated as being in a no-follow zone. Players[i] must match
            // playerTransforms[i].
            playerInNoFollow[i] = PlayerInfo.Instance.Players[i].GameplayData.IsDead || PositionWithinNoFollowZone(playerTransforms[i].position);
            if(playerInNoFollow[i])
            {
                noFollowTotal++;
            }
        }
    }

    /// <summary>
    /// Players are within the inner bounds if they are within the x range, or the y range
    /// </summary>
    private bool TransformsWithinInnerViewbox(DuelPlayerViewBox viewBox)
    {
        //Get the different between sometimes so we don't need to do it twice
        Vector2 positionDiff = playerOneTransform.position - playerTwoTransform.position;
        positionDiff.x = Mathf.Abs(positionDiff.x);
        positionDiff.y = Mathf.Abs(positionDiff.y);

        // Only the axis with the larger gap is checked, and ties check y. For example, a gap of
        // (8, 3) with bounds (10, 6) compares 8 < 10, which is true.
        return positionDiff.x > positionDiff.y ? positionDiff.x < viewBox.Bounds.x : positionDiff.y < viewBox.Bounds.y;
    }

    /// <summary>
    /// Players are within the inner bounds buffer if they are within the x range, or the y range
    /// </summary>
    private bool TransformsWithinInnerViewboxZoomBuffer(DuelPlayerViewBox viewBox)
    {
        //Get the different between sometimes so we don't need to do it twice
        Vector2 positionDiff = playerOneTransform.position - playerTwoTransform.position;
        // The same buffer is added to both axes, so the axis chosen does not change. For example,
        // a gap of (8, 3) with buffer 2 becomes (10, 5); 10 < 10 is false, so the zoom tracks the
        // players.
        positionDiff.x = Mathf.Abs(positionDiff.x) + properties.ZoomBuffer;
        positionDiff.y = Mathf.Abs(positionDiff.y) + properties.ZoomBuffer;

        return positionDiff.x > positionDiff.y ? positionDiff.x < viewBox.Bounds.x : positionDiff.y < viewBox.Bounds.y;
    }

    /// <summary>
    /// Simple check to determine if a position in within the inner bounds of a viewbox
    /// </summary>
    private bool PositionWithinInnerViewbox(DuelPlayerViewBox viewBox, Vector2 position)
    {
        // A box without inner bounds never contains any point.
        return viewBox.InnerBounds != null && viewBox.InnerBounds.Value.Contains(position);
    }

    /// <summary>
    /// Calculates the position we need to track when a viewbox is active
    /// </summary>
    private void UpdateTargetPosition()
    {
        //If the camera's active box is a trigger, then we don't need to worry about clamping the position, and can just track it directly
        if(ActiveCameraTrigger != null)
        {
            Position = ActiveCameraTrigger.transform.position + (Vector3)ActiveCameraTrigger.Offset;
        }
        //If either the camera is allowed to move horizontally or vertically, we need to clamp the position
        else if(CurrentViewBox.HorizontalMotion || CurrentViewBox.VerticalMotion)
        {
            // The player midpoint is clamped so the box's view never leaves its outer bounds.
            Position = ClampPositionToBounds(TransformCenterPoint());
        }
    }
    /// <summary>
    /// Ensure that the center of the camera is within the bounding box of the view box
    /// </summary>
    private Vector2 ClampPositionToBounds(Vector2 cameraPos)
    {
        //If we don't have horizontal motion, lock to the view box's x position
        if(!CurrentViewBox.HorizontalMotion)
        {
            cameraPos.x = CurrentViewBox.transform.position.x;
        }
        //Determine the top and bottom of the bounds by adding and removing half the width from the center (position of the view box)
        //If we pass the point where any of these checks are true, lock the center point to the outer bounds of the box to avoid the camera moving outside of it
        else if(cameraPos.x + CurrentViewBox.Bounds.x / 2 > currentViewBoxPosition.x + CurrentViewBox.OuterBounds.x / 2)
        {
            cameraPos.x = currentViewBoxPosition.x + CurrentViewBox.OuterBounds.x / 2 - CurrentViewBox.Bounds.x / 2;
        }
        else if(cameraPos.x - CurrentViewBox.Bounds.x / 2 < currentViewBoxPosition.x - CurrentViewBox.OuterBounds.x / 2)
        {
            cameraPos.x = currentViewBoxPosition.x - CurrentViewBox.OuterBounds.x / 2 + CurrentViewBox.Bounds.x / 2;
        }

        //If we don't have vertical motion, lock to the view box's y position
        if(!CurrentViewBox.VerticalMotion)
        {
            cameraPos.y = CurrentViewBox.transform.position.y;
        }
        //Same as above, but with heights
        else if(cameraPos.y + CurrentViewBox.Bounds.y / 2 > currentViewBoxPosition.y + CurrentViewBox.OuterBounds.y / 2)
        {
            cameraPos.y = currentViewBoxPosition.y + CurrentViewBox.OuterBounds.y / 2 - CurrentViewBox.Bounds.y / 2;
        }
        else if(cameraPos.y - CurrentViewBox.Bounds.y / 2 < currentViewBoxPosition.y - CurrentViewBox.OuterBounds.y / 2)
        {
            cameraPos.y = currentViewBoxPosition.y - CurrentViewBox.OuterBounds.y / 2 + CurrentViewBox.Bounds.y / 2;
        }

        return cameraPos;
    }

    /// <summary>
    /// Calculates the zoom if we don't currently have a view box we are allowed to track (i.e. are just tracking the players)
    /// </summary>
    private void UpdateZoomTrackPlayers()
    {
        //Only do this if BOTH players aren't in a noFollowZone (we should stay wherever we are if both players are in this zone)
        if(BothPlayersOutsideNoFollowZones())
        {
            Vector2 positionDifference = PlayerInfo.Instance.PlayerOneData.Transform.position - PlayerInfo.Instance.PlayerTwoData.Transform.position;
            positionDifference.x = Mathf.Abs(positionDifference.x) + properties.ZoomBuffer;
            positionDifference.y = Mathf.Abs(positionDifference.y) + properties.ZoomBuffer;
            if(positionDifference.y / Screen.height > positionDifference.x / Screen.width)
            {
                // The orthographic size is half the height, so the buffered vertical gap is
                // halved.
                Zoom = positionDifference.y / 2f;
            }
            else
            {
                // The width is turned into a half-height through the aspect ratio. For example, a
                // gap of (20, 2) with buffer 4 gives (24, 6); on 1920x1080 that is 24 * 1080 /
                // 1920 * 0.5 = 6.75.
                Zoom = positionDifference.x * Screen.height / Screen.width * 0.5f;
            }

            //Clamp this value between the min and max being tracked
            Zoom = Mathf.Clamp(Zoom, properties.MinZoom, properties.MaxZoom);
        }
    }

    /// <summary>
    /// Calculates the zoom level that the camera should be based on the viewbox or triggerbox
    /// </summary>
    private void UpdateZoomLevel()
    {
        // This requires a trigger or a current view box to be set.
        Vector2 bounds = ActiveCameraTrigger != null ? ActiveCameraTrigger.Bounds : CurrentViewBox.Bounds;
        // Both axes are compared relative to the screen, so the axis that needs the larger size
        // wins. For example, bounds (32, 9) on 1920x1080 give 32/1920 > 9/1080, so Zoom = 32 *
        // 1080 / 1920 * 0.5 = 9, which covers a height of 18.
        if(bounds.x / Screen.width > bounds.y / Screen.height)
        {
            Zoom = bounds.x * Screen.height / Screen.width * 0.5f;
        }
        else
        {
            Zoom = bounds.y / 2;
        }
    }

    /// <summary>
    /// Update the position of the camera using the previously calculated target position and zoom
    /// </summary>
    private void UpdateCamera()
    {
        //If we are using a reduced speed (view box or trigger box), set the speed to the reduced speed value
        bool reducedMoveSpeed = !CameraTrackingPlayers && ((CurrentViewBox != null && CurrentViewBox.ReducedCameraSpeed) || (ActiveCameraTrigger != null && ActiveCameraTrigger.ReducedCameraSpeed));
        AnimationCurve moveSpeedCurve = reducedMoveSpeed ? properties.ReducedMoveSpeed : properties.MoveSpeedDistance;

        //We don't need to perform vector3 calls for this since we are only performing mathf calls from the sets
        float zoomDifference = Mathf.Abs(Zoom - currentCameraZoom);
        float targetDifference = Vector2.Distance(Position, currentCameraPosition);

        // These values are SmoothDamp smooth times, so larger values move more slowly. The curves
        // are evaluated at the remaining distance to the target.
        float zoomSpeed = Mathf.Lerp(properties.MinZoomSpeed, properties.MaxZoomSpeed, properties.ZoomSpeedDistance.Evaluate(zoomDifference));
        float moveSpeed = Mathf.Lerp(properties.MinMoveSpeed, properties.MaxMoveSpeed, moveSpeedCurve.Evaluate(targetDifference));

        //Move speed up the zoom if players are too far away
        if(PlayersOutsideIdealRange())
        {
            // This replaces the curve result with a fixed 0.4-second smooth time.
            zoomSpeed = PLAYER_TOO_FAR_ZOOM_SPEED;
        }

        //If a trigger has been activated, set the move speed to the trigger's custom move speed
        if(ActiveCameraTrigger != null)
        {
            // A MoveSpeedScale above 1 lengthens the smooth time and slows the move.
            moveSpeed *= ActiveCameraTrigger.MoveSpeedScale;
        }
        //Lerp the camera's orthographic size into position, ending at the target zoom
        camera.orthographicSize = Mathf.SmoothDamp(currentCameraZoom, Zoom, ref zoomVelocity, zoomSpeed);

        //Temp
        if (LockToPlayers)
        {
            // The blend factor rises from 0 to 1 over the 100 seconds after locking began, and it
            // is applied on top of the damped size each frame.
            camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, 6.8f, Mathf.InverseLerp(lockToPlayersActivateTime, lockToPlayersActivateTime + 100, Time.time));
        }

        //Smoothly drag the camera into position (SmoothDamp is better than lerp since the movement is more consistent and predictable, as well as being framerate independant)
        Vector2 smoothPosition = Vector2.SmoothDamp(currentCameraPosition, Position, ref positionVelocity, moveSpeed, Mathf.Infinity, Time.deltaTime);

        //Temp
        if(LockToPlayers)
        {
            smoothPosition = PlayerInfo.Instance.PlayerCenterPoint;
            smoothPosition.y += 2;
        }
        cameraTransform.position = new Vector3(smoothPosition.x, smoothPosition.y, cameraTransform.position.z);

        // The caches are taken before DuelPlayerCameraManager applies its modifiers. Because of
        // that, shake offsets and zoom offsets never feed back into the smoothing. The velocities
        // carry across ticks through ref.
        currentCameraPosition = cameraTransform.position;
        currentCameraZoom = camera.orthographicSize;
    }

    /// <summary>
    /// Calculates the center point of the two player positions, as well as their velocities
    /// </summary>
    private Vector3 TransformCenterPoint()
    {
        // The result is the average of the predicted positions of players outside no-follow zones.
        // With one such player, the camera follows that player alone.
        Vector3 sum = Vector3.zero;
        int inNoFollow = 0;
        for(int i = 0; i < 2; i++)
        {
            //Only add a player to the position if they aren't within any noFollowZone
            if(!playerInNoFollow[i])
            {
                PlayerData data = PlayerInfo.Instance.Players[i];
                Vector3 playerTransformPos = data.Transform.position;

                //Using the clamp limits, we scale the velocity so we don't fly too far off. This will also use the clamp velocity as the extent the player can move away from the current clamped position
                Vector3 velocity = data.PhysicsData.Velocity;
                // Velocity is a per-axis look-ahead. For example, a velocity of (10, 0) with
                // prediction (0.3, 0.5) moves the point 3 units along x.
                velocity.x = velocity.x * properties.VelocityPrediction.x;
                velocity.y = velocity.y * properties.VelocityPrediction.y;

                //Use the scaled velocity when calculating our position
                playerTransformPos += velocity;

                //Add the position to our running sum for averaging later
                sum += playerTransformPos;

                // This counter counts only the players that were added to the sum.
                inNoFollow++;
            }
        }

        //If both players are in a noFollowZone, we return our current camera position to stop tracking the position
        if(inNoFollow == 0)
        {
            return camera.transform.position;
        }

        //Return the average of our two positions
        return sum / inNoFollow;
    }

    /// <summary>
    /// Check if neither player is within any noFollowZone
    /// </summary>
    private bool BothPlayersOutsideNoFollowZones()
    {
        return !playerInNoFollow[0] && !playerInNoFollow[1];
    }

    /// <summary>
    /// Determines if either player is outside of the intial ideal camera range (so they can't escape offscreen)
    /// </summary>
    private bool PlayersOutsideIdealRange()
    {
        // This keeps a 5-unit margin inside the manager's range. For example, with the camera at x
        // 0 and a range of 20, players between -15 and 15 are in range.
        float maxRange = DuelPlayerCameraManager.Instance.PlayerMaxXRange - 5f;
        float minRange = DuelPlayerCameraManager.Instance.PlayerMinXRange + 5f;

        return playerOneTransform.position.x < minRange || playerOneTransform.position.x > maxRange || playerTwoTransform.position.x < minRange || playerTwoTransform.position.x > maxRange;
    }

    /// <summary>
    /// Determine if a specified position is within any of the noFollow boxes
    /// </summary>
    private bool PositionWithinNoFollowZone(Vector2 position)
    {
        //Loop through all the boxes the player is currently in, if they are within any then we are currently a part of this list
        List<CameraNoFollowBox> boxes = properties.NoFollowBoxes;
        // With no boxes, this always returns false.
        foreach(CameraNoFollowBox noFollow in boxes)
        {
            if(noFollow.PointWithinBounds(position))
            {
                return true;
            }
        }

        //Otherwise
        return false;
    }

    /// <summary>
    /// Update the camera bounds
    /// </summary>
    private void UpdateBounds()
    {
        Vector2 worldSize = CameraWorldSize;
        // The depth is float.MaxValue, so checks against these bounds only limit x and y. The
        // bounds are centred on the position before modifiers are applied.
        CameraBounds = new Bounds(cameraTransform.position, new Vector3(worldSize.x, worldSize.y, float.MaxValue));
    }
}
