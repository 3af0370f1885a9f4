/*
 * Draws a fading trajectory line while the player aims a fling and is stuck. Update creates the
 * line lazily and destroys it as soon as either condition ends. The power it shows is smoothed
 * toward FlingController.CurrentPowerRatio, starting from the raw value on the first aiming frame.
 * Each frame the points are rebuilt either as a swing arc around the other player or as a
 * projectile parabola under the player's gravity, with the width tapering from thickness to zero
 * along the line.
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class FlingAimer {
    private VectorLine aimLine;
    private Color lineColour;
    private PlayerData player;
    private int lineResolution;
    private float lineTimeStep;
    private float thickness;
    private FlingController flingController;

    /// <summary>
    /// Smoothed power shown by the swing arc; powerRatioVelocity holds SmoothDamp's running state.
    /// </summary>
    private float powerRatio;
    private float powerRatioVelocity;

    /// <summary>
    /// Marks the first aiming frame so that smoothing restarts from the current ratio rather than a
    /// stale one.
    /// </summary>
    private bool previouslyAiming;

    private PlayerData otherPlayer;

    private List<Color32> lineColours;

    public FlingAimer(PlayerData playerData, int lineResolution, float lineLength, float thickness) {
        this.player = playerData;
        this.lineResolution = lineResolution;
        this.lineColour = playerData.GraphicsData.CharacterData.Colour;
        // Time between plotted points, e.g. a length of 2 over 32 points gives 0.0625 per step of
        // the parabola.
        this.lineTimeStep = lineLength / (float)lineResolution;
        this.thickness = thickness;
        this.aimLine = null;
        this.flingController = player.MovementData.FlingController;

        lineColours = new List<Color32>();
        otherPlayer = PlayerInfo.Instance.GetOtherPlayerData(player);
        // Builds lineResolution - 1 colours that fade in from transparent over the first quarter:
        // with 32 points, lineResolution / 4 is 8 by integer division, so index 0 is clear, index
        // 4 is half faded and index 8 onward has the full colour.
        for(int i = 0; i < lineResolution - 1; i++) {
            Color32 col = Color32.Lerp(new Color32(0, 0, 0, 0), lineColour, Mathf.InverseLerp(0, lineResolution / 4, i));
            lineColours.Add(col);
        }
    }

    public void Update() {
        if(flingController.FlingAiming && player.State.Stuck) {
            // The line is created once for each stretch of aiming, with lineResolution points and
            // the colour list fixed at construction.
            if(aimLine == null) {
                VectorLine.SetCamera3D();
                aimLine = VectorLine.SetLine(lineColour, new Vector3[lineResolution]);
                aimLine.layer = 4;
                aimLine.joins = Joins.None;
                aimLine.SetColors(lineColours);
            }

            if(previouslyAiming == false) {
                previouslyAiming = true;
                powerRatio = flingController.CurrentPowerRatio;
            }

            else {
                // Eases toward the live ratio over about 0.05 s, so the arc does not jump when
                // input changes.
                powerRatio = Mathf.SmoothDamp(powerRatio, flingController.CurrentPowerRatio, ref powerRatioVelocity, .05f);
            }

            UpdateAimLinePoints();
            aimLine.Draw();
        }

        else {
            previouslyAiming = false;
            if(aimLine != null) {
                VectorLine.Destroy(ref aimLine);
                aimLine = null;
            }
        }
    }

    void UpdateAimLinePoints() {
        if(flingController.IsSwingFling) {
            UpdateSwingLinePoints();
        }

        else {
            UpdateStandardFlingLinePoints();
        }
    }

    void UpdateSwingLinePoints() {
        Vector2 otherPlayerPosition = (Vector2)otherPlayer.Transform.position;
        Vector2 playerPosition = (Vector2)player.Transform.position;

       
        var minRopeDist = player.MovementData.MovementParameters.swing.SwingChainMinLength;
        var maxRopeDist = player.MovementData.MovementParameters.swing.SwingChainMaxLength;

        // Rope length the fling aims for: power 0 gives the minimum chain length and power 1 the
        // maximum.
        float targetRopeLength = Mathf.Lerp(minRopeDist, maxRopeDist, powerRatio);
        var playerDistance = PlayerInfo.Instance.PlayerDistance;

        var isPositive = flingController.PositiveFlingDirection;
        Vector2 playerDirection = (otherPlayer.Transform.position - player.Transform.position);
        Vector2 normalVector = new Vector2(-playerDirection.y, playerDirection.x);
        // The PositiveFlingDirection value read above is replaced here; the side of the arc
        // depends on whether the perpendicular to the player-to-other vector hits the stuck
        // surface.
        isPositive = flingController.SwingDirectionCollidesSurface(normalVector);
        // Angle in degrees of this player as seen from the other player; the arc sweeps 90 degrees
        // from it one way or the other.
        var startAngle = Mathf.Atan2(playerPosition.y - otherPlayerPosition.y, playerPosition.x - otherPlayerPosition.x) / (Mathf.PI / 180);
        var endAngle = startAngle + (isPositive ? 90 : -90);

        var currentAngle = startAngle;
        // Steps 6 degrees per point, so the 32 points from FlingAimerComponent span 186 degrees;
        // InverseLerp clamps past the 90-degree end, so later points sit on the rope-length
        // circle.
        for(int i = 0; i < lineResolution; i++) {
            float angleInRadians = currentAngle * (Mathf.PI / 180);
            Vector2 angleVector = new Vector2(Mathf.Cos(angleInRadians), Mathf.Sin(angleInRadians));

            var ropeLengthPositionVector = angleVector * targetRopeLength  + otherPlayerPosition;
            var playerLengthPositionVector = angleVector * playerDistance + otherPlayerPosition;

            // Points blend from the current distance to the target rope length as the angle moves
            // on, e.g. halfway to the end angle the Hermite fraction is 0.5.
            aimLine.points3[i] = Mathfx.Hermite(playerLengthPositionVector, ropeLengthPositionVector, Mathf.InverseLerp(startAngle, endAngle, currentAngle));
            aimLine.SetWidth(Mathf.Lerp(thickness, 0, i / (float)lineResolution), i);
			currentAngle += 6f * (isPositive ? 1 : -1);
        }
    }

    void UpdateStandardFlingLinePoints() {
        Vector2 fireDir;
        fireDir = player.MovementData.LastThumbDirection;
        fireDir = fireDir.normalized;
        Vector2 lastPosition = player.Transform.position;
        Vector2 g = player.PhysicsData.Gravity;
        // Launch speed is the magnitude of the fling force taken without the keyboard delay, along
        // the normalized stick direction.
        Vector2 c = fireDir * player.MovementData.FlingController.GetCurrentFlingForce(immediate: true).magnitude;
        float time = 0;

        for(int i = 0; i < lineResolution; i++) {
            // Position relative to the start is p = c t + g t² / 2, e.g. with c = (10, 0), g = (0,
            // -10) and t = 1 the point is (10, -5) from the player.
            Vector2 newPosition = c * time + 0.5f * g * (time * time);
            aimLine.points3[i] = newPosition + lastPosition;
            time += lineTimeStep;
            aimLine.SetWidth(Mathf.Lerp(thickness, 0, i / (float)lineResolution), i);
        }
    }
}
