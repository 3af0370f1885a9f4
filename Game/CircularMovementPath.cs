/*
 * Moves an object around a circle centred on where it stood at Start, at a constant linear speed.
 * The position is kept as a fraction of one turn. Each physics step advances it while the
 * inherited active flag is set and the game is unpaused, and it wraps to the other end when it
 * passes 1 or 0. The transform is moved only when PlayerInfo.MinPlayerXDistancePoint for its x is
 * below 100, but the fraction keeps advancing, so the object stays in phase.
 */
using UnityEngine;


public class CircularMovementPath : ToggledObject
{
    [SerializeField]
    [Tooltip("Whether this platform should move in reverse")]
    private bool Reverse;

    [SerializeField]
    [Tooltip("The radius of the circle")]
    private float Radius = 1;

    [SerializeField]
    [Tooltip("The speed at which the objects move around the circle")]
    private float speed = 1;

    /// <summary>
    /// Setting this recomputes scaledSpeed at once, so a running object picks up the new speed.
    /// </summary>
    public float Speed
    {
        get
        {
            return speed;
        }
        set
        {
            speed = value;
            OnValidate();
        }
    }

    [SerializeField]
    [Tooltip("The starting offset around the circle (value between 0 - 1)")]
    [Range(0, 1)]
    private float startingOffset;

    /// <summary>
    /// Read only in Start, so changing it afterwards does not move a running object.
    /// </summary>
    public float StartingOffset
    {
        get
        {
            return startingOffset;
        }
        set
        {
            startingOffset = value;
        }
    }

    private float currentPosition;
    /// <summary>
    /// Speed converted to turns per second by dividing by the circumference 2πr. Example: radius 1
    /// and speed 1 give about 0.159, one lap in about 6.28 seconds.
    /// </summary>
    private float scaledSpeed;

    private Vector2 centerPoint;

    private PlayerInfo playerInfo;

    private PauseControl pauseControl;

    private void Start()
    {
        pauseControl = PauseControl.Instance;

        playerInfo = PlayerInfo.Instance;

        OnValidate();

        centerPoint = transform.position;

        currentPosition = Mathf.Clamp01(StartingOffset);

        UpdatePosition();
    }

    private void FixedUpdate()
    {
        if(IsActive && !pauseControl.IsPaused)
        {
            if (!Reverse)
            {
                // Wrapping sets the fraction to exactly 0 or 1 instead of subtracting a full turn,
                // so that step's overshoot is dropped.
                this.currentPosition += Time.deltaTime * scaledSpeed;
                if (this.currentPosition > 1)
                {
                    this.currentPosition = 0;
                }
            }
            else
            {
                this.currentPosition -= Time.deltaTime * scaledSpeed;
                if (this.currentPosition < 0)
                {
                    this.currentPosition = 1;
                }
            }

            if (playerInfo.MinPlayerXDistancePoint(transform.position.x) < 100)
            {
                UpdatePosition();
            }
        }
    }

    private void UpdatePosition()
    {
        transform.position = GetPosition(currentPosition);
    }

    /// <summary>
    /// Maps a fraction of a turn to a point on the circle: 0 is right of the centre and 0.25 is
    /// above it, so increasing values run counterclockwise.
    /// </summary>
    private Vector2 GetPosition(float amount)
    {
        return new Vector2(Mathf.Cos(amount * Mathf.PI * 2), Mathf.Sin(amount * Mathf.PI * 2)) * Radius + centerPoint;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, Radius);
    }

    private void OnValidate()
    {
        var circumferance = Mathf.PI * 2 * Radius;
        scaledSpeed = Speed / circumferance;
    }

    /// <summary>
    /// Action to perform when the active state changes
    /// </summary>
    protected override void OnActiveChanged(bool previousActiveState)
    {
    }
}
