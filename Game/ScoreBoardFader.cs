using UnityEngine;

/// <summary>
///     Used to set the opacity of a canvas
///     based on the screen position of
///     both players.
/// </summary>
public class ScoreBoardFader : MonoBehaviour
{
    /// <summary>
    ///     The internal opacity value of the canvase.
    /// </summary>
    private float internalOpacity = 1.0f;

    /// <summary>
    ///     How far offscreen the transform needs to be
    ///     for the fade out to be triggered.
    /// </summary>
    [SerializeField, Tooltip("How low the boundary is from top of the screen in pixels.")]
    private float yOffset = 135;

    /// <summary>
    ///     The lowest allowed opacity.
    /// </summary>
    [SerializeField, Tooltip("The lowest the opacity can be set.")]
    private float lowestOpacity = 0.25f;

    /// <summary>
    ///     How fast the opacity shifts.
    /// </summary>
    [SerializeField, Tooltip("How fast the opacity changes.")]
    private float opacityShiftRate = 5;

    /// <summary>
    ///     The Y position of the containing
    ///     transforms upper bounds.
    /// </summary>
    private float triggerBoundary;

    /// <summary>
    ///     The value the opacity was last set to.
    /// </summary>
    private float lastOpacity;

    /// <summary>
    ///     The target canvas to fade.
    /// </summary>
    [SerializeField, Tooltip("You should assign 'ScorePanel' to this.")]
    private CanvasRenderer targetCanvas;

    /// <summary>
    ///     The canvas targeted.
    /// </summary>
    private CanvasRenderer[] canvasSet;

    /// <summary>
    ///     Sets the opacity of the targeted canvase.
    /// </summary>
    /// <param name="opacity">The value to set the opacity to.</param>
    private void SetOpacity(float opacity)
    {
        // Null until Start runs, so calls made before then do nothing.
        if (canvasSet != null)
        {
            for (int i = 0; i < canvasSet.Length; i++)
            {
                canvasSet[i].SetAlpha(opacity);
            }
        }
    }

    /// <summary>
    ///     Setups the target references.
    /// </summary>
    private void Start()
    {
        // GetComponentsInChildren includes targetCanvas itself and its active children. Renderers
        // added later are not faded.
        canvasSet = targetCanvas.GetComponentsInChildren<CanvasRenderer>();
    }

    /// <summary>
    ///     Every frame the screen position of both players
    ///     is checked, and if either of them
    ///     are in the set 'triggerBoundary' canvase
    ///     opacity is lowered to the set 'lowestOpacity'.
    /// </summary>
    private void Update()
    {
        // Screen y counts up from the bottom, so the boundary sits yOffset pixels below the top.
        // For example, 1080 - 135 = 945. It is recomputed each frame to follow resolution changes.
        triggerBoundary = Camera.main.pixelHeight - yOffset;
        Vector3 screenPos = Camera.main.WorldToScreenPoint(PlayerInfo.Instance.PlayerOneData.Transform.position);
        Vector3 screenPos2 = Camera.main.WorldToScreenPoint(PlayerInfo.Instance.PlayerTwoData.Transform.position);
        // Either player above the boundary is enough to fade.
        if (screenPos.y > triggerBoundary || screenPos2.y > triggerBoundary)
        {
            // Fade Out.
            if (internalOpacity > lowestOpacity)
                internalOpacity -= Time.deltaTime * opacityShiftRate;
            // Clamped after the step so overshoot never goes below lowestOpacity. At rate 5, going
            // from 1 to 0.25 takes 0.15 s.
            if (internalOpacity < lowestOpacity) 
                internalOpacity = lowestOpacity;
        }
        else
        {
            // Fade in.
            if (internalOpacity < 1)
                internalOpacity += Time.deltaTime * opacityShiftRate;
            // Same clamp on the way up, capping at fully opaque.
            if (internalOpacity > 1) 
                internalOpacity = 1;
        }

        if (lastOpacity != internalOpacity)
        {
            SetOpacity(internalOpacity);
        }
    }
}
