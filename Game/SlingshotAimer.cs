/*
 * Draws a Vectrosity line that previews the launch arc while the slingshot is active and allows
 * aiming. Start caches the controller, the point count and the player gravity. Each Update samples
 * p = v t + ½ g t² at fixed timesteps from the podium, using the controller's current aim times
 * its strength as v, and tapers the width to zero at the far end.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

/// <summary>
/// Used to draw a line of the slingshot aim for the slingshot aimer
/// </summary>
[LinkedDocumentation("https://docs.example/slingshot-aimer")]
public class SlingshotAimer : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The timesteps between the aimer vertex points, use a lower value for a higher resolution line")]
    private float aimLineTimesteps;

    [SerializeField]
    [Tooltip("The length of the line to draw (measured in seconds of the jump)")]
    private float aimLineLength;

    [SerializeField]
    [Tooltip("The starting thickness of the aim line")]
    private float aimLineStartingThickness;

    [SerializeField]
    [Tooltip("The material to use for the line")]
    private Material material;

    private SlingshotController controller;
    private VectorLine aimLine;
    private int lineResolution;
    private Vector2 playerGravity;



    void Start()
    {
        controller = PlayerInfo.Instance.SlingshotController;
        // Point count is the length divided by the timestep, truncated; for example, length 2 with
        // step 0.25 gives 8 points, so aimLineTimesteps has to be positive.
        lineResolution = (int)(aimLineLength / aimLineTimesteps);
        aimLine = new VectorLine("slingshot aim line", new List<Vector3>(lineResolution), aimLineStartingThickness, LineType.Continuous);

        aimLine.material = material;
        aimLine.active = false;

        // Gravity is read once here from player one's standard gravity scale, so later changes to
        // it are not reflected in the preview.
        playerGravity = Physics2D.gravity * PlayerInfo.Instance.PlayerOneData.MovementData.MovementParameters.standardMovement.GravityScale;
    }
	
	void Update()
    {
        if(controller.CurrentState != SlingshotController.SlingshotState.Inactive && controller.CurrentSettings.AllowAim)
        {
            float strength = controller.GetCurrentSlingshotStrength();
            if (strength > 0.1f)
            {
                aimLine.active = true;
                Vector2 velocity = controller.GetCurrentAim() * strength;
                float time = 0;
                for(int index = 0; index < lineResolution; index++)
                {
                    Vector2 position = velocity * time + 0.5f * playerGravity * time * time;
                    // Points start 0.8 units above the podium pivot.
                    aimLine.points3[index] = (Vector3)position + controller.PodiumPosition + Vector3.up * 0.8f;
                    // Width falls linearly from the starting thickness at the first point to zero
                    // at the last.
                    aimLine.SetWidth(Mathf.Lerp(aimLineStartingThickness, 0f, Mathf.InverseLerp(0f, lineResolution - 1, index)), index);
                    time += aimLineTimesteps;
                }
                VectorLine.SetCamera3D(Camera.main);
                aimLine.Draw();
            }
        }
        else
        {
            aimLine.active = false;
        }
	}
}
