/*
 * Inspector component holding every movement setting group for a player, from standard walking and
 * jumping to air, swing, float, trampoline, merge and water tuning. In the editor it also draws
 * optional jump and trampoline height guides below the object.
 */
using UnityEngine;

[LinkedDocumentation("https://docs.example/movement-parameters")]
public class MovementParameters : MonoBehaviour {
    [Tooltip("Shows jump movement guide for the predicted height of jump")][SerializeField] private bool showJumpMovementGuide = false;
    [Tooltip("Shows the trampoline guide for predicted height of trampoline")][SerializeField] private bool showTrampolineGuide = false;
    [Tooltip("Standard movement parameters including walking speed, jump height and gravity")] [SerializeField] public StandardMovementParameters standardMovement;
    [Tooltip("Parameters controlling the movement of players when in the air")] [SerializeField] public AirControlParameters airControl;
    [Tooltip("Parameters for controlling swinging movement")] [SerializeField] public SwingParameters swing;
    [Tooltip("Parameters controlling the movement of players when floating in the air")] [SerializeField] public FloatControlParameters floatControl;
    [Tooltip("Parameters for controlling trampoline movement")] [SerializeField] public TrampolineParameters trampoline;
    [Tooltip("Parameters for controlling the merge movement")] [SerializeField] public MergeParamters merge;
    [Tooltip("Parameters for blob movement when under water")] [SerializeField] public WaterParameters water;
    private PlayerMovementGuides movementGuide = new PlayerMovementGuides(false);

    /// <summary>
    /// The guide flags are copied from the serialized toggles on every gizmo pass, so changing them
    /// in the Inspector takes effect at once; the guides start one unit below the object's
    /// position.
    /// </summary>
    private void OnDrawGizmos() {
        movementGuide.DrawJumpGuide = showJumpMovementGuide;
        movementGuide.DrawTrampolineGuide = showTrampolineGuide;
        movementGuide.DrawGuides(new Vector2(transform.position.x, transform.position.y - 1));
    }
}
