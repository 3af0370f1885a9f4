using UnityEngine;

/// <summary>
/// Class which applies a constant angular force to the attached rigid body
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class AngularVelocityMotor : MonoBehaviour
{
    /// <summary>
    /// Angular force to continuously apply
    /// </summary>
    [SerializeField]
    private float motorForce;

    // Cached body
    private Rigidbody2D body;

    /// <summary>
    /// Start is called the first frame that the script is alive
    /// </summary>
    void Start ()
    {
        // The body is cached in Start. FixedUpdate adds the same torque every physics step, so the
        // spin keeps accelerating unless drag or other forces balance it.
        body = GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Update is called at fixed intervals
    /// </summary>
    private void FixedUpdate()
    {
        // Simply apply our motor angular force
        body.AddTorque(motorForce);
    }
}
