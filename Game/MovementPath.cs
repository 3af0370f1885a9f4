/*
 * Moves an object back and forth along a Bezier path, or round and round when the path is closed,
 * stopping at rest points given as fractions of the path's length. Start caches the path's points
 * and length, adds rest points at 0 and 1, and sorts them. OnEnable restarts from the first
 * segment. Each MoveToPathPoint coroutine ends by calling CurrentSegmentComplete, which picks the
 * next pair of points and starts the next coroutine. Movement waits while the active flag is off
 * or the game is paused, and PlatformMoving is broadcast at most once per fireMovingEventInterval.
 */
using UnityEngine;
using DaltaFen.Extensions;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[LinkedDocumentation("https://docs.example/movement-path")]
public class MovementPath : ToggledObject
{
    /// <summary>
    /// Measured in path fractions per second, not world units, so longer paths move faster in world
    /// space.
    /// </summary>
    [SerializeField]
    [Tooltip("The speed at which the object moves along the path")]
    [Range(0.01f, 1f)]
    private float speed = 1f;

    /// <summary>
    /// Applied only to the rest points added at the ends of an open path; a closed path gets 0
    /// there.
    /// </summary>
    [SerializeField]
    [Tooltip("The time the object pauses at the ends of the path before moving back")]
    private float waitTime = 1f;

    [SerializeField]
    [HideInInspector]
    private BezierShape path;

    /// <summary>
    /// Start adds end points to this list and replaces it with a sorted copy, so after Start it
    /// always includes positions 0 and 1.
    /// </summary>
    [SerializeField]
    [Tooltip("The collection of waittimes throughout this path")]
    private List<RestPoint> restPoints = new List<RestPoint>();

    [SerializeField]
    [Tooltip("The sprite to place along the path")]
    private Sprite pathIndicatorSprite;
    [SerializeField]
    [Tooltip("The spacing to place the indicator sprite along")]
    private float pathIndicatorSpacing = 1f;
    [SerializeField]
    [Tooltip("The min interval at which it can fire a second moving event")]
    private float fireMovingEventInterval = 1f;
    [SerializeField]
    [Tooltip("Whether to rotate this object to the angle on the path")]
    private bool rotate;
    [SerializeField]
    [Tooltip("The smoothness of the rotation if enabled")]
    private float rotationSmoothness = 0.1f;

    [System.Serializable]
    public class RestPoint
    {
        /// <summary>
        /// The position on the path
        /// </summary>
        [Range(0.01f, 0.99f)]
        public float PathPosition;

        public float WaitTime;
    }

    public BezierShape Path
    {
        get
        {
            return path;
        }
        set
        {
            path = value;
        }
    }

    public List<RestPoint> RestPoints
    {
        get
        {
            return restPoints;
        }
    }
    public Sprite PathIndicatorSprite
    {
        get
        {
            return pathIndicatorSprite;
        }
        set
        {
            pathIndicatorSprite = value;
        }
    }

    public float PathIndicatorSpacing
    {
        get
        {
            return pathIndicatorSpacing;
        }
        set
        {
            pathIndicatorSpacing = value;
        }
    }

    /// <summary>
    /// Computed from the path on every read rather than taken from the cached length.
    /// </summary>
    public float PathDistance
    {
        get
        {
            return path.Perimeter();
        }
    }

    private float pathLength;
    /// <summary>
    /// Cached points along the path; on a closed path the first point is appended again so the last
    /// segment closes the loop.
    /// </summary>
    private Vector2[] pathPoints;

    /// <summary>
    /// Index into the sorted restPoints of the point the current segment starts from.
    /// </summary>
    private int currentPathPoint;

    private UnityJellySprite jellySprite;

    public readonly EventBroadcaster PlatformMoving = new EventBroadcaster();

    /// <summary>
    /// Only becomes false on open paths, where travel reverses at each end.
    /// </summary>
    private bool forward = true;

    private float lastMovementFireTime;

    private float angularVelocity;

    private PauseControl pauseControl;

    /// <summary>
    /// Finds the point at a fraction of the path's length by walking the point list and
    /// interpolating inside the segment that contains it. Before Start has cached the points, it
    /// builds them from the path directly. Example: segments of length 2 and 3 with amount 0.6 give
    /// a target of 3, which lands one third of the way along the second segment. Amounts at or past
    /// the end return the last point.
    /// </summary>
    public Vector2 GetPosition(float amount)
    {
        Vector2[] points = pathPoints;
        float length = pathLength;
        if (points == null || points.Length == 0)
        {
            points = path.GetShapePoints().ToArray();
            if (path.Closed)
                points = points.Concat(new Vector2[] { points[0] }).ToArray();
            length = path.Perimeter();
        }

        amount = Mathf.Clamp01(amount);

        var currentLength = amount * length;
        var traveledLength = 0f;
        Vector2 previousPoint = points[0];

        for (int i = 1; i < points.Length; i++)
        {
            var segmentLength = Vector2.Distance(previousPoint, points[i]);

            if (segmentLength + traveledLength > currentLength)
            {
                return Vector2.Lerp(previousPoint, points[i], Mathf.InverseLerp(traveledLength, segmentLength + traveledLength, currentLength));
            }

            traveledLength += segmentLength;
            previousPoint = points[i];
        }

        return points[points.Length - 1];
    }

    /// <summary>
    /// Lets OnEnable call Start without repeating the setup, so rest points are added only once.
    /// </summary>
    bool initialised;

    Coroutine moveRoutine;

    void Start()
    {
        if (!initialised)
        {
            initialised = true;
            pauseControl = PauseControl.Instance;
            // Detaching the indicators child keeps the indicators in place while this object
            // moves.
            var pathParent = transform.Find("path indicators");

            if (pathParent != null)
            {
                pathParent.transform.parent = null;
            }



            jellySprite = GetComponent<UnityJellySprite>();

            pathLength = path.Perimeter();
            pathPoints = path.GetShapePoints().ToArray();

            if (path.Closed)
                pathPoints = pathPoints.Concat(new Vector2[] { pathPoints[0] }).ToArray();

            // On an open path both ends are always added, even if a rest point already sits at 0
            // or 1; on a closed path they are added only when missing.
            if (!path.Closed || !restPoints.Any(r => r.PathPosition == 0))
            {
                restPoints.Add(new RestPoint()
                {
                    PathPosition = 0,
                    WaitTime = path.Closed ? 0 : waitTime
                });
            }

            if (!path.Closed || !restPoints.Any(r => r.PathPosition == 1))
            {
                restPoints.Add(new RestPoint()
                {
                    PathPosition = 1,
                    WaitTime = path.Closed ? 0 : waitTime
                });
            }

            // OrderBy is stable, so points with equal positions keep their list order.
            restPoints = restPoints.OrderBy(r => r.PathPosition).ToList();
        }
    }

    /// <summary>
    /// Restarts from the first rest point whenever the object is enabled. OnEnable runs before
    /// Start, so it calls Start itself to have the rest points ready; the list then always has at
    /// least two entries.
    /// </summary>
    void OnEnable()
    {
        Start();
        currentPathPoint = 0;
        forward = true;
        StartMoveRoutine(restPoints[0], restPoints[1], CurrentSegmentComplete);
    }

    /// <summary>
    /// Stops any running segment first, so only one movement coroutine is active at a time.
    /// </summary>
    void StartMoveRoutine(RestPoint startPoint, RestPoint endPoint, Action OnComplete)
    {
        if (moveRoutine != null)
            StopCoroutine(moveRoutine);

        moveRoutine = StartCoroutine(MoveToPathPoint(startPoint, endPoint, OnComplete));
    }

    void OnDisable()
    {
        if (moveRoutine != null)
        {
            StopCoroutine(moveRoutine);
            moveRoutine = null;
        }
    }

    /// <summary>
    /// Advances the index one step in the current direction. On reaching the last point going
    /// forward or the first point going back, a closed path wraps to index 0 and an open path
    /// reverses from that end. Example with rest points at 0, 0.5 and 1 on an open path: the
    /// segments run 0 to 0.5, 0.5 to 1, 1 to 0.5, 0.5 to 0, and then repeat.
    /// </summary>
    private void CurrentSegmentComplete()
    {
        currentPathPoint += !forward ? -1 : 1;
        if ((forward && currentPathPoint == restPoints.Count - 1) || (!forward && currentPathPoint == 0))
        {
            if (path.Closed)
            {
                currentPathPoint = 0;
            }
            else
            {
                if (forward)
                {
                    forward = false;
                    currentPathPoint = restPoints.Count - 1;
                }
                else
                {
                    forward = true;
                    currentPathPoint = 0;
                }
            }
        }

        var nextPoint = restPoints[currentPathPoint + (!forward ? -1 : 1)];
        StartMoveRoutine(restPoints[currentPathPoint], nextPoint, CurrentSegmentComplete);
    }

    /// <summary>
    /// Moves the object from the start position to the end position using a normalized value to determine position along path
    /// </summary>
    private IEnumerator MoveToPathPoint(RestPoint startPoint, RestPoint endPoint, Action OnComplete)
    {
        // If the end lies before the start while moving forward, the move is split into start to 1
        // and then 0 to end, with no wait at the seam, so travel continues forward across the
        // closing point.
        if (startPoint.PathPosition > endPoint.PathPosition && forward)
        {
            StartMoveRoutine(startPoint, new RestPoint()
            {
                PathPosition = 1,
                WaitTime = 0
            },
                () =>
                {
                    StartMoveRoutine(new RestPoint()
                    {
                        PathPosition = 0,
                        WaitTime = 0
                    }, endPoint, OnComplete);
                });
        }
        else
        {
            var dist = Mathf.Abs(endPoint.PathPosition - startPoint.PathPosition);
            // Example: moving from 0.25 to 0.75 at speed 0.5 takes 1 second.
            var time = dist / speed;
            float currentTime = 0;

            // The interpolation curve is chosen from whether each end of the segment has a wait,
            // giving the four cases below.
            var smoothIn = startPoint.WaitTime > 0;
            var smoothOut = endPoint.WaitTime > 0;

            while (currentTime < time)
            {
                // Time does not advance while the object is inactive, disabled or paused, so the
                // move resumes where it stopped.
                while (!IsActive  || !enabled || pauseControl.IsPaused)
                {
                    yield return null;
                }
                var amount = Mathf.InverseLerp(0, time, currentTime);

                var pathAmount = 0f;
                if (smoothIn && smoothOut)
                {
                    pathAmount = Mathfx.Hermite(startPoint.PathPosition, endPoint.PathPosition, amount);
                }
                else if (!smoothIn && !smoothOut)
                {
                    pathAmount = Mathfx.Lerp(startPoint.PathPosition, endPoint.PathPosition, amount);
                }
                else if (!smoothIn && smoothOut)
                {
                    pathAmount = Mathfx.Sinerp(startPoint.PathPosition, endPoint.PathPosition, amount);
                }
                else if (smoothIn && !smoothOut)
                {
                    pathAmount = Mathfx.Coserp(startPoint.PathPosition, endPoint.PathPosition, amount);
                }
            
                UpdatePositionOnPath(pathAmount);

                // Time advances after positioning, so the first step uses amount 0 and the last
                // may stop just short of the end; the update after the loop places the object
                // exactly on the end point.
                currentTime += Time.deltaTime;

                if (PlatformMoving != null && Time.time - lastMovementFireTime > fireMovingEventInterval)
                {
                    lastMovementFireTime = Time.time;
                    PlatformMoving.Broadcast(null);
                }

                yield return null;
            }

            UpdatePositionOnPath(endPoint.PathPosition);

            // The rest wait runs as a callback on LifetimeManager outside this coroutine, which
            // ends here.
            if (endPoint.WaitTime > 0)
            {
                LifetimeManager.Instance.DelayedCallback(endPoint.WaitTime, () => { OnComplete(); });
            }
            else
            {
                OnComplete();
            }
        }
    }

    /// <summary>
    /// With rotate set, the heading comes from the step between the current and the new position,
    /// eased with SmoothDampAngle. When a UnityJellySprite is present it moves the object and no
    /// rotation is applied.
    /// </summary>
    private void UpdatePositionOnPath(float amount)
    {
        var pos = GetPosition(amount);

        Vector3 newPosition = new Vector3(pos.x, pos.y, transform.position.z);

        if (jellySprite == null)
        {
            if (rotate)
            {
                var angle = Mathf.Atan2(newPosition.y - transform.position.y, newPosition.x - transform.position.x) * Mathf.Rad2Deg;
                angle = Mathf.SmoothDampAngle(transform.eulerAngles.z, angle, ref angularVelocity, rotationSmoothness);
                transform.SetRotation(angle);
            }
            transform.position = newPosition;
        }
        else
        {
            jellySprite.SetPosition(newPosition, true);
        }
    }

    /// <summary>
    /// Action to perform when the active state changes
    /// </summary>
    protected override void OnActiveChanged(bool previousActiveState)
    {
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        if (path != null)
        {
            foreach (var line in path.GetLineSegments())
            {
                Gizmos.DrawLine(line.Key, line.Value);
            }
        }
    }
}
