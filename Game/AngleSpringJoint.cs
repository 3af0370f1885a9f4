/*
 * Holds this Rigidbody2D at a set angle around a connected body: each physics step adds a spring
 * force perpendicular to the line between them, plus a damping force against their relative
 * perpendicular velocity.
 */
using UnityEngine;

[DocumentationNotRequired]
[RequireComponent(typeof(Rigidbody2D))]
public class AngleSpringJoint : MonoBehaviour {
    [SerializeField] [Tooltip("The rigid body this joint is connected to")] private Rigidbody2D connectedBody;
    [SerializeField] [Tooltip("Whether the angle should be automatically set based on the initial positions of the rigid bodies")] private bool autoConfigureAngle = true;
    [SerializeField] [Tooltip("The target angle (in degrees) to keep the bodies at if auto configure isn't used")] [Range(0.0f, 360.0f)] private float targetAngle;
    [SerializeField] [Tooltip("The frequency of the spring force")] private float frequency = 1.0f;
    [SerializeField] [Tooltip("The dampening of the spring force")] private float dampenRatio;
    private Rigidbody2D body;
    private Transform current;
    private Transform connected;

    public Rigidbody2D ConnectedBody {
        get { return connectedBody; }
        set { connectedBody = value; }
    }

    public float TargetAngle {
        get { return targetAngle; }
        set { targetAngle = value; }
    }

    public float Frequency {
        get { return frequency; }
        set { frequency = value; }
    }

    public float DampenRatio {
        get { return dampenRatio; }
        set { dampenRatio = value; }
    }

    /// <summary>
    /// Angle in degrees, from -180 to 180, of the line from this body to the connected one; a
    /// connected body one unit right and one up gives 45. Returns 0 before Start caches the
    /// transforms.
    /// </summary>
    private float BodiesAngle {
        get {
            if (current == null || connected == null) {
                return 0;
            }

            return Mathf.Atan2(connected.position.y - current.position.y, connected.position.x - current.position.x) * Mathf.Rad2Deg;
        }
    }

    /// <summary>
    /// Unit vector turned 90 degrees anticlockwise from that line, the direction this body moves in
    /// to change the angle.
    /// </summary>
    private Vector2 BodiesPerpVec {
        get {
            Vector2 vec = (Vector2)(connected.position - current.position);
            Vector2 norm = new Vector2(-vec.y, vec.x);
            return norm.normalized;
        }
    }
    
    public void ResetTargetAngle() {
        targetAngle = BodiesAngle;
    }

    private void Start() {
        body = GetComponent<Rigidbody2D>();
        current = transform;
        connected = connectedBody.transform;

        if (autoConfigureAngle) {
            ResetTargetAngle();
        }
    }

    private void FixedUpdate() {
        // Unity's overloaded null check is true once the connected object is destroyed, so the
        // joint removes itself instead of acting on a missing body.
        if (connected == null) {
            Destroy(this);
            return;
        }

        // Shortest signed difference, so a target of 10 against a current angle of -10 gives 20
        // rather than wrapping through 340; with the line pointing right, the force pushes this
        // body down, raising the angle toward the target.
        float delta = Mathf.DeltaAngle(BodiesAngle, targetAngle);

        //Spring force
        body.AddForce(BodiesPerpVec * -delta * frequency);

        //Dampening spring force
        Vector2 connectedRelative = body.velocity - connectedBody.velocity;        
        // Only relative motion along the perpendicular is opposed, so the damping slows rotation
        // around the connected body without resisting motion along the line between them.
        float relativeSpeed = Vector2.Dot(connectedRelative, BodiesPerpVec);
        body.AddForce(BodiesPerpVec * -relativeSpeed * dampenRatio);
    }
}
