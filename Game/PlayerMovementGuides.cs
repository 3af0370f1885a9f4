using UnityEngine;

/// <summary>
/// Gizmo guides for tuning movement: a vertical line up to the height a jump reaches, and one up
/// to the height a trampoline bounce reaches, both worked out from the scene's
/// <see cref="MovementParameters"/> and gravity (h = v² / 2g).
/// </summary>
public class PlayerMovementGuides
{
    public PlayerMovementGuides(bool enabled)
    {
        DrawJumpGuide = enabled;
        DrawTrampolineGuide = enabled;
    }

    public bool DrawJumpGuide { get; set; }

    public bool DrawTrampolineGuide { get; set; }

    /// <summary>
    /// Draws the enabled guides upward from position. Call from OnDrawGizmos.
    /// </summary>
    public void DrawGuides(Vector2 position)
    {
        if (!DrawJumpGuide && !DrawTrampolineGuide)
        {
            return;
        }

        MovementParameters parameters = Object.FindObjectOfType<MovementParameters>();
        if (parameters == null)
        {
            return;
        }

        float gravity = Mathf.Abs(Physics2D.gravity.y * parameters.standardMovement.GravityScale);
        if (gravity <= 0f)
        {
            return;
        }

        if (DrawJumpGuide)
        {
            DrawHeightGuide(position, parameters.standardMovement.JumpVelocity, gravity, Color.green);
        }
        if (DrawTrampolineGuide)
        {
            DrawHeightGuide(position, parameters.trampoline.TrampolineBounciness, gravity, Color.cyan);
        }
    }

    // Draws a line from position up to the height reached at the given upward speed, with a bar across the top
    private static void DrawHeightGuide(Vector2 position, float velocity, float gravity, Color colour)
    {
        float height = velocity * velocity / (2f * gravity);
        Vector3 bottom = new Vector3(position.x, position.y);
        Vector3 top = new Vector3(position.x, position.y + height);

        Gizmos.color = colour;
        Gizmos.DrawLine(bottom, top);
        Gizmos.DrawLine(top - Vector3.right * 0.5f, top + Vector3.right * 0.5f);
    }
}
