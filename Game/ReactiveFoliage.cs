/*
 * Bends a foliage mesh when a player passes through it and then lets it spring back. The trigger
 * callbacks follow one player at a time. Entering records which side the player came from. Staying
 * bends one edge toward the player once they cross the centre. Leaving hands the bend to a damped
 * one-axis Spring. Update then steps that spring, or feeds it random wind pushes while idle, and
 * writes the result into two mesh vertices. Particles and the sound group are supplied from
 * outside through the Init methods.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(Collider2D))]
public class ReactiveFoliage : MonoBehaviour
{
    /// <summary>
    /// Damped spring on one axis with its rest position at zero and its position held within plus
    /// or minus one.
    /// </summary>
    private class Spring
    {
        public const float MaxOffset = 1f;

        private float currentPosition;

        private float currentVelocity;

        private float springCoeff;

        private float dampening;

        public float CurrentVelocity
        {
            get
            {
                return currentVelocity;
            }
            set
            {
                currentVelocity = value;
            }
        }

        public float CurrentPosition
        {
            get
            {
                return currentPosition;
            }
            set
            {
                currentPosition = value;
            }
        }

        public Spring(float coeff, float dampening)
        {
            springCoeff = coeff;
            this.dampening = dampening;
        }

        /// <summary>
        /// Adds force along the current direction of travel, and zero velocity counts as positive.
        /// With velocity -2 and force 3 the result is -5, so a positive force always speeds the
        /// spring up.
        /// </summary>
        public void AddForce(float force)
        {
            if (CurrentVelocity < 0f)
            {
                CurrentVelocity += 0f - force;
            }
            else
            {
                CurrentVelocity += force;
            }
        }

        public void Simulate()
        {
            // The pull toward zero grows with distance. A coefficient of 2, a position of 0.5 and
            // a 0.02 s frame add -0.02 to velocity.
            currentVelocity += springCoeff * (0f - currentPosition) * Time.deltaTime;
            // Removes a fixed fraction of velocity per call, not per second. A dampening of 0.2
            // keeps 80%.
            currentVelocity -= currentVelocity * dampening;
            currentPosition += currentVelocity * Time.deltaTime;
            if (currentPosition < -1f)
            {
                currentPosition = -1f;
            }
            else if (currentPosition > 1f)
            {
                currentPosition = 1f;
            }
        }
    }

    private const float WIND_MULTIPLIER = 16f;

    private const float VIBRATION_CHANCE = 0.2f;

    [SerializeField]
    private bool upsideDown;

    private Mesh mesh;

    private float enterOffset;

    private float exitOffset;

    private bool isBending;

    private bool isRebounding;

    private float halfWidth;

    private Spring spring;

    [SerializeField]
    private float bendFactor = 1f;

    [SerializeField]
    private float forceOnExit = 1f;

    [SerializeField]
    private float jumpForce = 1f;

    [SerializeField]
    private float springCoefficient = 1f;

    [SerializeField]
    private float springDampening = 0.1f;

    private ParticleSystem particleSystem;

    private int particleSpawnCount;

    private WindZone wind;

    private float windOffset;

    [SerializeField]
    private bool disableOnSwitch;

    private ReactiveFoliageGroup foliageGroup;

    private Vector3[] verticies;

    private Transform foliageTransform;

    private static string[] DisabledSceneNames = new string[15]
    {
        "3.9", "3.10", "3.8", "2.7", "1.5", "1.6", "1.7", "1.8", "1.9", "1.10",
        "1.5 Mini Level", "1.6 Mini Level", "1.7 Mini Level", "1.8 Mini Level", "1.9 Mini level"
    };

    private Renderer renderer;

    private GameObject currentlyCollidingPlayer;

    private static int updateFrameCount = 1;

    private int updateFrame;

    public float BendFactor
    {
        get
        {
            return bendFactor;
        }
        set
        {
            bendFactor = value;
        }
    }

    public float ForceOnExit
    {
        get
        {
            return forceOnExit;
        }
        set
        {
            forceOnExit = value;
        }
    }

    public float JumpForce
    {
        get
        {
            return jumpForce;
        }
        set
        {
            jumpForce = value;
        }
    }

    public float SpringCoefficent
    {
        get
        {
            return springCoefficient;
        }
        set
        {
            springCoefficient = value;
        }
    }

    public float SpringDampening
    {
        get
        {
            return springDampening;
        }
        set
        {
            springDampening = value;
        }
    }

    public bool UpsideDown
    {
        get
        {
            return upsideDown;
        }
        set
        {
            upsideDown = value;
        }
    }

    public void InitParticleSystem(ParticleSystem particleSystem, int particleSpawnCount)
    {
        this.particleSystem = particleSystem;
        this.particleSpawnCount = particleSpawnCount;
    }

    public void InitFoliageGroup(ReactiveFoliageGroup group)
    {
        foliageGroup = group;
    }

    private void Start()
    {
        mesh = GetComponent<MeshFilter>().mesh;
        renderer = GetComponent<Renderer>();
        verticies = mesh.vertices;
        wind = GameManager.Instance.WindZone;
        // Half the mesh's local width; OnTriggerStay2D adds the player's half width to it to set
        // how far the bend reaches.
        halfWidth = mesh.bounds.size.x / 2f;
        // Built once here, so later changes through the SpringCoefficent and SpringDampening
        // properties do not reach the running spring.
        spring = new Spring(springCoefficient * 2f, springDampening * 2f);
        windOffset = Random.Range(0, 10);
        foliageTransform = base.transform;
        // Instances receive 1, 2 or 3 in turn, and the fourth gets 1 again. Update runs only on
        // frames divisible by this value, so an instance updates every frame, every second frame
        // or every third frame.
        updateFrame = updateFrameCount++;
        if (updateFrameCount > 3)
        {
            updateFrameCount = 1;
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (IsPlayerGameobject(col.gameObject))
        {
            if (foliageGroup != null)
            {
                foliageGroup.PlayCollisionSound(PlayerInfo.Instance.GetPlayerData(col.gameObject));
            }
            // Only the sign is used: OnTriggerStay2D compares it with the current offset to detect
            // crossing the centre. Mathf.Sign treats 0 as positive.
            enterOffset = col.transform.position.x - base.transform.position.x;
            if (particleSystem != null)
            {
                particleSystem.transform.position = base.transform.position;
                particleSystem.Emit(particleSpawnCount);
            }
            PlayerData playerData = PlayerInfo.Instance.GetPlayerData(col.gameObject);
            // A player falling faster than 3 units per second kicks the spring and starts a
            // rebound at once, before any bend.
            if (playerData.PhysicsData.Velocity.y < -3f)
            {
                if (playerData.Transform.position.x < base.transform.position.x)
                {
                    spring.AddForce(jumpForce);
                }
                else
                {
                    spring.AddForce(0f - jumpForce);
                }
                isRebounding = true;
            }
            if (Random.value < 0.2f)
            {
                SwitchVibrationController.Instance.AddEvent(SwitchVibrationEvent.Create(0.2f, 0f, 0.2f, SwitchVibrationEvent.DropoffType.Linear));
            }
            // Each entering player replaces the tracked one, and Stay and Exit react only to the
            // tracked player.
            currentlyCollidingPlayer = col.gameObject;
        }
    }

    private void OnTriggerStay2D(Collider2D col)
    {
        if (!(currentlyCollidingPlayer != col.gameObject))
        {
            float horizontalOffset = col.transform.position.x - base.transform.position.x;
            // Bending starts once the player is on the opposite side from where they entered. It
            // then continues on either side until Exit.
            if (isBending || Mathf.Sign(enterOffset) != Mathf.Sign(horizontalOffset))
            {
                isRebounding = false;
                isBending = true;
                // Example: a half width of 1 and a player width of 1 give a range of 1.5. An
                // offset of 0.75 maps to 0.5, and anything beyond 1.5 clamps to plus or minus 1.
                float bendRange = halfWidth + col.bounds.size.x * 0.5f;
                exitOffset = Map(horizontalOffset, -bendRange, bendRange, -1f, 1f);
                SetVertHorizontalOffset(exitOffset);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (!LifetimeManager.ApplicationQuiting && !(currentlyCollidingPlayer != col.gameObject))
        {
            if (isBending)
            {
                // Releases the bend into the spring at its last offset, with velocity aimed back
                // toward the centre. An exit offset of 0.5 gives a velocity of -forceOnExit.
                spring.CurrentPosition = exitOffset;
                spring.CurrentVelocity = forceOnExit * (0f - Mathf.Sign(exitOffset));
            }
            isBending = false;
            // Set even when there was no bend, so a spring kicked in Enter keeps running.
            isRebounding = true;
            currentlyCollidingPlayer = null;
        }
    }

    private void Update()
    {
        // Skipped at low particle quality, on frames that are not this instance's, and while no
        // camera sees the renderer, so the spring only advances on frames that pass this check.
        if (CustomQuality.Instance.ParticlesQuality != CustomQuality.QualityLevel.Low && Time.frameCount % updateFrame == 0 && renderer.isVisible)
        {
            if (isRebounding)
            {
                spring.Simulate();
                // Once velocity is nearly zero, the foliage snaps straight and the rebound ends;
                // position is not checked.
                if (Mathf.Abs(spring.CurrentVelocity) < 5E-05f)
                {
                    SetVertHorizontalOffset(0f);
                    isRebounding = false;
                }
                else
                {
                    SetVertHorizontalOffset(spring.CurrentPosition / 1f);
                }
            }
            else if (wind != null && !isBending)
            {
                // Idle sway: a random push between 0 and windMain times 16, scaled by frame time,
                // is added straight to velocity.
                float windForce = Random.Range(0f, wind.windMain * 16f) * Time.deltaTime;
                spring.CurrentVelocity += windForce;
                if (!isRebounding)
                {
                    spring.Simulate();
                    SetVertHorizontalOffset(spring.CurrentPosition / 1f);
                }
            }
        }
    }

    private void SetVertHorizontalOffset(float offset)
    {
        if (upsideDown)
        {
            offset = 0f - offset;
        }
        // Vertices 1 and 3 are set from base x values of 0.5 and -0.5, so offsets never build up.
        // Dividing by the local x scale keeps the world shift at offset times bendFactor. For
        // example, offset 0.5 at scale 2 gives a local shift of 0.25.
        verticies[1].x = 0.5f + offset * bendFactor / foliageTransform.localScale.x;
        verticies[3].x = -0.5f + offset * bendFactor / foliageTransform.localScale.x;
        mesh.vertices = verticies;
    }

    private bool IsPlayerGameobject(GameObject obj)
    {
        if (!(obj == PlayerInfo.Instance.PlayerOneData.GameObject))
        {
            return obj == PlayerInfo.Instance.PlayerTwoData.GameObject;
        }
        return true;
    }

    /// <summary>
    /// Remaps value linearly from the first range to the second. InverseLerp clamps, so the result
    /// stays inside the second range.
    /// </summary>
    private float Map(float value, float to, float from, float to2, float from2)
    {
        return Mathf.Lerp(to2, from2, Mathf.InverseLerp(to, from, value));
    }
}
