/*
 * Deforms the player's jelly sprite each frame by pushing its eight outer reference bodies with
 * per-point forces. The shape depends on state: trampoline stretch, pin drop, or the jellyfish
 * shape in water. Start subscribes listeners that soften the jelly joints while a trampoline is
 * active, restore them afterwards, and push the top points down on a bounce. JellyShapeForceData
 * holds one vector per point, plus uniform and blend helpers.
 */
using UnityEngine;

[DocumentationNotRequired]
public class ShapeEffects : MonoBehaviour
{
    [SerializeField]
    private JellyShapeForceData trampolineShape;

    [SerializeField]
    private JellyShapeForceData jellyfishShape;

    [SerializeField]
    private JellyShapeForceData jellyfishSquash;

    [SerializeField]
    private JellyShapeForceData pinDropShape;

    [SerializeField]
    private float waterExpandStrength;

    [SerializeField]
    private float waterShrinkStrength;

    [SerializeField]
    private float bounceForce;

    private JellyShapeForceData waterExpand;

    private JellyShapeForceData waterShrink;

    private PlayerData playerData;

    private float trampolineActivateTime;

    private void Start()
    {
        waterExpand = JellyShapeForceData.CreateUniform(waterExpandStrength);
        waterShrink = JellyShapeForceData.CreateUniform(-waterShrinkStrength);
        // Looks up the player this component sits on; every method below works on that player's
        // data.
        playerData = PlayerInfo.Instance.GetPlayerData(base.gameObject);
        // On a bounce, impulses push the top point down by bounceForce and the two top corners by
        // two thirds of it.
        playerData.MovementData.MovementEvents.TrampolinedUpon.AddListener(delegate()
        {
            playerData.GraphicsData.JellySprite.JellySpritePoints.Top.Body2D.AddForce(new Vector2(0f, 0f - bounceForce), ForceMode2D.Impulse);
            playerData.GraphicsData.JellySprite.JellySpritePoints.TopLeft.Body2D.AddForce(new Vector2(0f, (0f - bounceForce) / 1.5f), ForceMode2D.Impulse);
            playerData.GraphicsData.JellySprite.JellySpritePoints.TopRight.Body2D.AddForce(new Vector2(0f, (0f - bounceForce) / 1.5f), ForceMode2D.Impulse);
        });
        // Activation drops stiffness from 2.5 to 1.5 and raises damping to 50, and UpdateJoints
        // applies the change. The activation time is kept for the force ramp.
        playerData.MovementData.TrampolineController.TrampolineActivated.AddListener(delegate()
        {
            playerData.GraphicsData.JellySprite.JellySprite.m_Stiffness = 1.5f;
            playerData.GraphicsData.JellySprite.JellySprite.m_DampingRatio = 50f;
            playerData.GraphicsData.JellySprite.JellySprite.UpdateJoints();
            trampolineActivateTime = Time.time;
        });
        playerData.MovementData.TrampolineController.TrampolineDeactivated.AddListener(delegate()
        {
            playerData.GraphicsData.JellySprite.JellySprite.m_Stiffness = 2.5f;
            playerData.GraphicsData.JellySprite.JellySprite.m_DampingRatio = 0f;
            playerData.GraphicsData.JellySprite.JellySprite.UpdateJoints();
        });
    }

    /// <summary>
    /// Only one effect runs per frame, in priority order: trampoline, then pin drop, then water
    /// while alive.
    /// </summary>
    private void Update()
    {
        if (playerData.MovementData.TrampolineController.TrampolineActive)
        {
            ApplyTrampolineForce();
            return;
        }
        if (playerData.State.WaterPinDrop)
        {
            ApplyShapeForce(pinDropShape, 1f);
            return;
        }
        if (playerData.State.InWater && !playerData.State.Dead)
        {
            if (playerData.State.MergedToOtherPlayer)
            {
                ApplyMergedWaterForce();
            }
            else
            {
                ApplyJellyfishForce();
            }
        }
    }

    private void ApplyTrampolineForce()
    {
        float stretchForce = playerData.GraphicsData.GraphicsParameters.TrampolineStretchForce;
        // The force starts at six times the stretch force and falls linearly to normal over 0.1 s,
        // then stays there. At 0.05 s the multiplier is 3.5.
        float rampMultiplier = Mathf.Lerp(6f, 1f, Mathf.InverseLerp(trampolineActivateTime, trampolineActivateTime + 0.1f, Time.time));
        stretchForce *= rampMultiplier;
        ApplyShapeForce(trampolineShape, stretchForce);
    }

    private void ApplyJellyfishForce()
    {
        float stretchForce = playerData.GraphicsData.GraphicsParameters.JellyFishStretchForce;
        float jellyFlishJumpBloopSpeed = playerData.GraphicsData.GraphicsParameters.JellyFlishJumpBloopSpeed;
        float lastJumpTime = playerData.MovementData.JumpController.LastJumpTime;
        // For a short window after a jump, an extra shape is added that starts fully squashed and
        // blends back to the jellyfish shape. With a 0.4 s window, 0.1 s after a jump it is 75%
        // squash.
        if (Time.time - lastJumpTime < jellyFlishJumpBloopSpeed)
        {
            float amount = Mathf.InverseLerp(0f, jellyFlishJumpBloopSpeed, Time.time - lastJumpTime);
            ApplyShapeForce(JellyShapeForceData.Lerp(jellyfishShape, jellyfishSquash, 1f - amount), stretchForce);
        }
        // Applied on every water frame, so during the window the two forces add up.
        ApplyShapeForce(jellyfishShape, stretchForce);
    }

    private void ApplyMergedWaterForce()
    {
    }

    /// <summary>
    /// Each outer point receives its shape vector times force as a continuous world-space force.
    /// </summary>
    private void ApplyShapeForce(JellyShapeForceData shape, float force)
    {
        JellyReferencePointsCache jellySpritePoints = playerData.GraphicsData.JellySprite.JellySpritePoints;
        jellySpritePoints.Top.Body2D.AddForce(shape.top * force);
        jellySpritePoints.TopRight.Body2D.AddForce(shape.topRight * force);
        jellySpritePoints.Right.Body2D.AddForce(shape.right * force);
        jellySpritePoints.BottomRight.Body2D.AddForce(shape.bottomRight * force);
        jellySpritePoints.Bottom.Body2D.AddForce(shape.bottom * force);
        jellySpritePoints.BottomLeft.Body2D.AddForce(shape.bottomLeft * force);
        jellySpritePoints.Left.Body2D.AddForce(shape.left * force);
        jellySpritePoints.TopLeft.Body2D.AddForce(shape.topLeft * force);
    }
}
/// <summary>
/// One force vector for each outer point of the jelly, named by its position; editable in the
/// inspector.
/// </summary>
[System.Serializable]
public struct JellyShapeForceData
{
    [SerializeField]
    public Vector2 top;

    [SerializeField]
    public Vector2 topRight;

    [SerializeField]
    public Vector2 right;

    [SerializeField]
    public Vector2 bottomRight;

    [SerializeField]
    public Vector2 bottom;

    [SerializeField]
    public Vector2 bottomLeft;

    [SerializeField]
    public Vector2 left;

    [SerializeField]
    public Vector2 topLeft;

    /// <summary>
    /// Each vector has length equal to the size of strength. Positive strength points it outward
    /// from the centre and negative strength points it inward; the diagonals are normalized so
    /// corners are no stronger than sides.
    /// </summary>
    public static JellyShapeForceData CreateUniform(float strength)
    {
        JellyShapeForceData result = default(JellyShapeForceData);
        result.top = Vector2.up * strength;
        result.topRight = new Vector2(1f, 1f).normalized * strength;
        result.right = Vector2.right * strength;
        result.bottomRight = new Vector2(1f, -1f).normalized * strength;
        result.bottom = Vector2.down * strength;
        result.bottomLeft = new Vector2(-1f, -1f).normalized * strength;
        result.left = Vector2.left * strength;
        result.topLeft = new Vector2(-1f, 1f).normalized * strength;
        return result;
    }

    /// <summary>
    /// Blends each point separately. Vector2.Lerp clamps amount to 0 to 1.
    /// </summary>
    public static JellyShapeForceData Lerp(JellyShapeForceData start, JellyShapeForceData end, float amount)
    {
        JellyShapeForceData result = default(JellyShapeForceData);
        result.top = Vector2.Lerp(start.top, end.top, amount);
        result.topRight = Vector2.Lerp(start.topRight, end.topRight, amount);
        result.right = Vector2.Lerp(start.right, end.right, amount);
        result.bottomRight = Vector2.Lerp(start.bottomRight, end.bottomRight, amount);
        result.bottom = Vector2.Lerp(start.bottom, end.bottom, amount);
        result.bottomLeft = Vector2.Lerp(start.bottomLeft, end.bottomLeft, amount);
        result.left = Vector2.Lerp(start.left, end.left, amount);
        result.topLeft = Vector2.Lerp(start.topLeft, end.topLeft, amount);
        return result;
    }
}
