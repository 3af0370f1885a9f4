using UnityEngine;

/// <summary>
/// Class containing state information about the water zone the player is currently in
/// </summary>
public class WaterzoneState
{
    private PlayerData player;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="player">The player this waterzone state corresponds to</param>
    public WaterzoneState(PlayerData player)
    {
        this.player = player;
    }

    /// <summary>
    /// Gets the last water zone the player was in (Null if none)
    /// </summary>
    public WaterZone LastWaterZone { get; private set; }

    /// <summary>
    /// Whether the player is currently at the surface of the water (without jumping)
    /// </summary>
    public bool AtSurface
    {
        get
        {
            // All three tests must pass. With the surface at y = 10 and the player at 11.2, the
            // gap is 1.2 < 1.5, so the height test passes. If the player left the water at 5.0 s
            // and it is now 5.5 s, 0.5 is not < 0.4, so the result is false.
            return (LastWaterZone != null &&
                    (Mathf.Abs(player.Transform.position.y - LastWaterZone.WaterSurfaceY) < 1.5f &&
                    Time.time - LastInWaterTime < 0.4) &&
                    WithinHorizontalBounds);
        }
    }

    /// <summary>
    /// Whether the player is closeish to the surface of the water (within five units)
    /// </summary>
    public bool CloseToSurface
    {
        get
        {
            // Only the vertical distance is checked here. Horizontal bounds and time since leaving
            // the water are ignored.
            return (LastWaterZone != null && Mathf.Abs(player.Transform.position.y - LastWaterZone.WaterSurfaceY) < 5.0f);
        }
    }

    /// <summary>
    /// Whether the player is within the horizontal (x) bounds of the water zone
    /// </summary>
    public bool WithinHorizontalBounds
    {
        get
        {
            // The comparisons are strict, so a player exactly on the left or right edge counts as
            // outside.
            return (LastWaterZone != null) && 
                   (player.Transform.position.x > LastWaterZone.Bounds.center.x - LastWaterZone.Bounds.extents.x &&
                   player.Transform.position.x < LastWaterZone.Bounds.center.x + LastWaterZone.Bounds.extents.x);
        }
    }

    /// <summary>
    /// Gets the last time the player was in the water zone
    /// </summary>
    public float LastInWaterTime { get; private set; }

    /// <summary>
    /// Gets the time that the player last jumped from the water
    /// </summary>
    public float LastWaterJumpTime { get; private set; }

    /// <summary>
    /// Set the last water zone the player entered/was in.
    /// </summary>
    /// <param name="zone">The zone the player is in, or Null for none</param>
    public void SetLastWaterZone(WaterZone zone)
    {
        // Passing null makes AtSurface, CloseToSurface and WithinHorizontalBounds all return
        // false.
        LastWaterZone  = zone;
    }

    /// <summary>
    /// Tell the system we just left the water zone
    /// </summary>
    public void SetLeftWater()
    {
        // This is the only place LastInWaterTime is written. Until the first call it keeps its
        // default of 0.
        LastInWaterTime = Time.time;
    }

    /// <summary>
    /// Tell the system the player jumped from the water zone
    /// </summary>
    public void SetWaterJump()
    {
        // This is recorded for callers; nothing in this class reads it.
        LastWaterJumpTime = Time.time;
    }
}
