/*
 * Wraps a GroundDetector for a player object. It reads the raycast settings and ground layer names
 * from the Inspector, builds the layer mask and detector on first access, and updates the detector
 * every frame in LateUpdate. OnDrawGizmos draws the configured lengths and angles as coloured
 * lines in the editor.
 */
using System.Collections.Generic;
using UnityEngine;

[LinkedDocumentation("https://docs.example/ground-detector")]
public class GroundDetectorComponent : MonoBehaviour {
    [SerializeField] [Tooltip("The length of the raycast from the center of the blob downwawrds to check if a blob is on the ground when a collision is detected, should be slightly longer than half the blobs height")] private float DetectorLength;
    [SerializeField] [Tooltip("The length of the extended detector for detecting if the player is close to the ground")] private float ExtendedDetectorLength;
    [SerializeField] [Tooltip("The angle at which the two side detectors protrude at (relative to down)")] private float SideDetectorAngle;
    [SerializeField] [Tooltip("The distance from the player origin the two slope detectors are placed")] private float SlopeDetectorDistance;
    [SerializeField] [Tooltip("The max distance the slope detector raycasts will travel before they assume the blob isn't touching the ground on that side")] private float MaxSlopeDetectorLength;
    [SerializeField] [Tooltip("The distance from the orign of the player for the slide ground detectors")] private float SideDetectorSpread;
    [SerializeField] [Tooltip("The distance travelled by the side detectors from the player")] private float SideDetectorDistance;
    private GroundDetector groundDetector;
    [SerializeField] [Tooltip("Names of the layers that are ground layers or layers the blob can stand upon")] private List<string> GroundLayerName = new List<string>();
    [SerializeField] [Tooltip("Draw lines for various detectors in editor")] private bool DrawDetectorLines = true;

    /// <summary>
    /// Created lazily, so the detector exists whenever another component asks for it first, even
    /// before this component's own LateUpdate runs.
    /// </summary>
    public GroundDetector GroundDetector {
        get {
            if (groundDetector == null) {
                InitiliseDetector();
            }

            return groundDetector;
        }
    }

    private void InitiliseDetector() {
        // With no layer names the detector stays null, so the getter returns null and tries
        // construction again on every access.
        if (GroundLayerName.Count == 0) {
            Debug.LogError("No layer names have been set in ground detector, you must set atleast one layer name");
            return;
        }

        // Each layer name sets its own bit in the mask, so names on layers 8 and 9 give 256 | 512
        // = 768.
        int layerMask = 0;
        foreach (string name in GroundLayerName) {
            layerMask |= 1 << LayerMask.NameToLayer(name);
        }

        // Needs PlayerInfo to already hold data for this game object.
        groundDetector = new GroundDetector(PlayerInfo.Instance.GetPlayerData(gameObject), DetectorLength, ExtendedDetectorLength, SideDetectorAngle, SlopeDetectorDistance, MaxSlopeDetectorLength, SideDetectorSpread, SideDetectorDistance, layerMask);
    }

    private void LateUpdate() {
        GroundDetector.Update();
    }

    private void OnDrawGizmos() {
        if (DrawDetectorLines) {
            Gizmos.color = Color.cyan;
            Gizmos.DrawLine(transform.position, new Vector3(transform.position.x, transform.position.y - ExtendedDetectorLength, transform.position.z));

            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(transform.position, new Vector3(transform.position.x, transform.position.y - DetectorLength, transform.position.z));

            // 270 degrees points straight down, so the side detector is turned SideDetectorAngle
            // away from down; with an angle of 30 the line runs at 300 degrees, about (0.5, -0.87)
            // times DetectorLength, and the next line mirrors it across the vertical.
            Vector2 vec = new Vector2(Mathf.Cos((270 + SideDetectorAngle) * Mathf.Deg2Rad), Mathf.Sin((270 + SideDetectorAngle) * Mathf.Deg2Rad)) * DetectorLength;
            Gizmos.DrawLine(transform.position, transform.position + (Vector3)vec);
            Gizmos.DrawLine(transform.position, transform.position + new Vector3(-vec.x, vec.y));

            Gizmos.color = Color.blue;
            // Blue lines: two vertical slope detectors, one SlopeDetectorDistance to each side of
            // the origin, each reaching MaxSlopeDetectorLength down.
            Vector3 origin = transform.position;
            origin += new Vector3(-SlopeDetectorDistance, 0);
            Gizmos.DrawLine(origin, origin - new Vector3(0, MaxSlopeDetectorLength));
            origin += new Vector3(SlopeDetectorDistance * 2, 0);
            Gizmos.DrawLine(origin, origin - new Vector3(0, MaxSlopeDetectorLength));

            // Green lines: two horizontal rows, SideDetectorSpread below and above the origin,
            // each reaching SideDetectorDistance to both sides.
            Gizmos.color = Color.green;
            origin = transform.position;
            origin += new Vector3(0, -SideDetectorSpread);
            Gizmos.DrawLine(origin, origin - new Vector3(SideDetectorDistance, 0));
            Gizmos.DrawLine(origin, origin + new Vector3(SideDetectorDistance, 0));
            origin += new Vector3(0, SideDetectorSpread * 2);
            Gizmos.DrawLine(origin, origin - new Vector3(SideDetectorDistance, 0));
            Gizmos.DrawLine(origin, origin + new Vector3(SideDetectorDistance, 0));
        }
    }
}
