/*
 * Makes a box region behave as quicksand. A player touching it is flagged as on quicksand, and
 * after startSinkTime a delayed callback makes the player's colliders ignore the box so they sink.
 * Each physics step, every sinking player is released once clear of the box and more than one unit
 * above the surface, killed past killSinkDistance below it, or has their velocity damped. Leaving
 * before the delay elapses cancels the pending sink. Separately, a grid mesh over the box has its
 * top edge jittered with Perlin noise and its texture scrolled.
 */
using System.Collections.Generic;
using UnityEngine;
using DaltaFen.Graphics;
using DaltaFen;
using DaltaFen.Maths;
using LibNoise;

[RequireComponent(typeof(BoxCollider2D), typeof(MeshRenderer), typeof(MeshFilter))]
public class Quicksand : MonoBehaviour
{
    /// <summary>
    /// Top-row columns per unit of half-width; at 1, a box with half-width 8 gets 8 columns.
    /// </summary>
    private const float GridResolution = 1f;

    [SerializeField]
    [Tooltip("The amount of time the player has before they start sinking")]
    private float startSinkTime;

    [SerializeField]
    [Tooltip("The amount the player must go below the surface before they are killed")]
    private float killSinkDistance;

    [SerializeField]
    [Tooltip("The amount of drag the quicksand exterts on the player when they are sinking")]
    [Range(0f, 1f)]
    private float horizontalDrag;

    [SerializeField]
    [Tooltip("The amount of vertical drag when the player falls into quicksand")]
    [Range(0f, 1f)]
    private float verticalDrag;

    [SerializeField]
    [Tooltip("The amount of time the vertical drag eases off when the player jumps")]
    private float verticalDragJumpEaseOffTime = 0.1f;

    [Header("Graphics")]
    [SerializeField]
    [Tooltip("The speed of the turbulance of the sand")]
    private float turbulanceSpeed = 0.1f;

    [SerializeField]
    [Tooltip("The frequency of the turbulance noise")]
    private float turbulanceFrequency = 5f;

    [SerializeField]
    [Tooltip("The scale of the turbulance noise")]
    private float turbulanceScale = 0.5f;

    [SerializeField]
    [Tooltip("The octave count of the turbulance noise")]
    private int turbulanceOctaveCount = 1;

    [SerializeField]
    [Tooltip("The persistance of the turbulance noise")]
    private float turbulancePersistance = 1f;

    [SerializeField]
    [Tooltip("The speed of the scrolling sand texture")]
    private float textureScrollSeed = 0.02f;

    private BoxCollider2D boxCollider;

    private Mesh mesh;

    private int meshTopVertexCount;

    /// <summary>
    /// The resting height of the top row, kept so noise offsets are added to a fixed base instead
    /// of accumulating.
    /// </summary>
    private float meshYBaseLine;

    private Perlin noiseGenerator;

    private Material material;

    /// <summary>
    /// Grows without wrapping and is fed to the shader as _ScrollOffset.
    /// </summary>
    private float scrollAmount;

    // Track players and their sink data
    private Dictionary<PlayerData, PlayerSinkData> playerSinkData = new Dictionary<PlayerData, PlayerSinkData>();

    // Track the currently sinking players
    private List<PlayerData> sinkingPlayers = new List<PlayerData>();

    // Track players to be removed at the end of the frame
    private List<PlayerData> removeList = new List<PlayerData>();
    
    /// <summary>
    /// Top edge of the collider in world y: with a centre at 2 and a y extent of 0.5 it is 2.5.
    /// </summary>
    public float SurfaceY { get { return boxCollider.bounds.center.y + boxCollider.bounds.extents.y; } }

    void Start ()
    {
        boxCollider = GetComponent<BoxCollider2D>();
        
        // Truncated toward zero, so a half-width of 7.6 gives 7 columns.
        meshTopVertexCount = (int)(boxCollider.bounds.extents.x * GridResolution);
        
        mesh = MeshGenerator.CreateGrid(new Point(meshTopVertexCount, 1), boxCollider.bounds.extents, boxCollider.bounds.center - transform.position);
        
        // The first vertex that JitterSandSurface moves, index meshTopVertexCount + 1, supplies
        // the resting height for the whole top row.
        meshYBaseLine = mesh.vertices[meshTopVertexCount + 1].y;

        GetComponent<MeshFilter>().mesh = mesh;

        // Reading renderer.material gives this object its own material instance, so the scroll
        // offset does not spread to other objects sharing the asset.
        material = GetComponent<MeshRenderer>().material;

        noiseGenerator = new Perlin()
        {
            Frequency = turbulanceFrequency,
            OctaveCount = turbulanceOctaveCount,
        };
    }

    void FixedUpdate()
    {
        if(sinkingPlayers.Count > 0)
        {
            foreach(var player in sinkingPlayers)
            {
                // If not touching the collider and is distance far enough below surface
                if(!player.PhysicsData.StandardCollider.bounds.Intersects(boxCollider.bounds) && player.Transform.position.y - SurfaceY > 1f)
                {
                    // Removal is deferred to removeList because sinkingPlayers cannot be modified
                    // while it is being enumerated.
                    removeList.Add(player);
                }
                // Otherwise check for kill
                else if(SurfaceY - player.Transform.position.y > killSinkDistance)
                {
                    // Killing a player while the thumbs-up arm is active also marks an
                    // achievement.
                    if (player.GraphicsData.ThumbsUpArm.ThumbsUpActive)
                    {
                        SteamUtils.Instance.MarkAchievement(Achievement.IllBeBack);
                    }
                    player.GameplayData.KillPlayer();
                    player.MovementData.QuicksandState.SetOnQuicksand(false);
                    removeList.Add(player);
                }
                // Otherwise apply drag
                else
                {
                    // Reached while the player is still inside the box, or is less than one unit
                    // above the surface, and is not yet deep enough to die.
                    ApplyDragForces(player);
                }
            }

            // Remove all players from removeList
            foreach (var player in removeList)
            {
                sinkingPlayers.Remove(player);
                // Restores collisions with both player colliders, so a released player can stand
                // on the surface again.
                Physics2D.IgnoreCollision(boxCollider, player.PhysicsData.StandardCollider, false);
                Physics2D.IgnoreCollision(boxCollider, player.PhysicsData.TrampolineCollider, false);
                player.MovementData.QuicksandState.SetOnQuicksand(false);
            }
            removeList.Clear();
        }

        // Runs every physics step, whether or not anyone is sinking.
        JitterSandSurface();
    }

    void Update()
    {
        // At the default 0.02 the offset grows by 1.2 per minute.
        scrollAmount += textureScrollSeed * Time.deltaTime;

        material.SetFloat("_ScrollOffset", scrollAmount);
    }

    private void JitterSandSurface()
    {
        // Don't need to update every frame
        if(Time.frameCount % 2 == 0)
        {
            // Runs only when Time.frameCount is even; from FixedUpdate this means every physics
            // step in an even rendered frame updates, and none in an odd one. mesh.vertices
            // returns a copy, so the edited array is assigned back at the end.
            var verts = mesh.vertices;
            var scale = turbulanceScale;

            for (int i = 0; i < meshTopVertexCount; i++)
            {
                // Noise x runs from 0 at the first column to 1 at the last, and y advances with
                // time so the waves drift; with 8 columns, column 4 samples x = 4/7.
                var noiseSample = (float)noiseGenerator.GetValue(Mathf.InverseLerp(0f, meshTopVertexCount - 1, i), (Time.time * turbulanceSpeed), 0);

                var yOffset = noiseSample * scale;

                // The top row starts at index meshTopVertexCount + 1, so with 8 columns the loop
                // writes indices 9 through 16.
                verts[i + meshTopVertexCount + 1].y = meshYBaseLine + yOffset;
            }

            mesh.vertices = verts;
        }
    }

    private void ApplyDragForces(PlayerData player)
    {
        // Gives 0 right after a jump and 1 once the ease-off time has passed; 0.05 seconds after a
        // jump with the default 0.1 gives 0.5, halving the vertical drag.
        var easeOffAmount = Mathf.InverseLerp(0f, verticalDragJumpEaseOffTime, Time.time - player.MovementData.JumpController.LastJumpTime);

        var modVerticalDrag  = verticalDrag * easeOffAmount;

        // Removes that fraction of vertical speed: -4 with an effective drag of 0.5 becomes -2.
        player.PhysicsData.SetVerticalVelocity(player.PhysicsData.Velocity.y - player.PhysicsData.Velocity.y * modVerticalDrag);

        // Horizontal drag is always applied at full strength, jump or not.
        player.PhysicsData.SetHorizontalVelocity(player.PhysicsData.Velocity.x - player.PhysicsData.Velocity.x * horizontalDrag);
    }

    private void OnBlobCollisionEnter(BlobCollision collision)
    {
        var player = collision.PlayerData;

        // Flagged on entry; actual sinking waits for the delayed callback below.
        player.MovementData.QuicksandState.SetOnQuicksand(true);

        var sinkData = new PlayerSinkData();
        // This handle is what OnBlobCollisionExit stops, and the callback nulls it once it runs,
        // so a non-null handle means the delay is still pending.
        sinkData.startSinkRoutine = LifetimeManager.Instance.DelayedCallback(startSinkTime, () =>
        {
            // Now sinking so ignore these colliders
            Physics2D.IgnoreCollision(boxCollider, player.PhysicsData.StandardCollider);
            // Ignoring both colliders lets the player pass through the box, which is what makes
            // them sink.
            Physics2D.IgnoreCollision(boxCollider, player.PhysicsData.TrampolineCollider);

            player.MovementData.QuicksandState.SetSinking(true);

            // From here on, FixedUpdate decides whether to release, kill or drag the player.
            sinkingPlayers.Add(player);

            sinkData.startSinkRoutine = null;
        });

        // Overwrites any earlier entry for the same player.
        playerSinkData[player] = sinkData;
    }

    private void OnBlobCollisionExit(BlobCollision collision)
    {
        // If not sinking then the player has not collided with us for long enough to be sinking to the reset of on quicksand isn't set
        if (!sinkingPlayers.Contains(collision.PlayerData))
        {
            collision.PlayerData.MovementData.QuicksandState.SetOnQuicksand(false);

            if (playerSinkData[collision.PlayerData].startSinkRoutine != null)
            {
                // Stopping the pending callback keeps a player who left in time from starting to
                // sink.
                LifetimeManager.Instance.StopCoroutine(playerSinkData[collision.PlayerData].startSinkRoutine);
            }
        }
        // Otherwise the player has been sinking and it flag will already be reset
        
        playerSinkData.Remove(collision.PlayerData);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(1f, 1f, 0f, 0.5f);

        // Fetched here because gizmos also draw in the editor before Start has run.
        boxCollider = GetComponent<BoxCollider2D>();

        Gizmos.DrawCube(boxCollider.bounds.center, boxCollider.bounds.extents * 2);

        var surfaceY = SurfaceY;

        var killYPos = surfaceY - killSinkDistance;

        Gizmos.color = Color.red;

        // The red line marks the depth at which FixedUpdate kills a sinking player.
        Gizmos.DrawLine(new Vector3(boxCollider.bounds.center.x - boxCollider.bounds.extents.x, killYPos), new Vector3(boxCollider.bounds.center.x + boxCollider.bounds.extents.x, killYPos));
    }

    void OnValidate()
    {
        // Pushes inspector edits to the live noise generator; it is null until Start, so edits
        // made outside play mode are skipped.
        if(noiseGenerator != null)
        {
            noiseGenerator.Frequency = turbulanceFrequency;
            noiseGenerator.OctaveCount = turbulanceOctaveCount;
            noiseGenerator.Persistence = turbulancePersistance;
        }
    }

    /// <summary>
    /// Per-player state kept while the player is touching the quicksand; it holds only the pending
    /// sink handle.
    /// </summary>
    private class PlayerSinkData
    {
        public Coroutine startSinkRoutine;
    }
}
