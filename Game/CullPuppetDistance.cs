using UnityEngine;

/// <summary>
/// Used to disable puppet2d components when they are far away from the player
/// </summary>
public class CullPuppetDistance : MonoBehaviour
{
    /// <summary>
    /// Information on players
    /// </summary>
    private PlayerInfo playerInfo;

    /// <summary>
    /// The puppet2d global control
    /// </summary>
    private Puppet2D_GlobalControl puppet2dControl;

    /// <summary>
    /// The active x position
    /// </summary>
    private float position;

    /// <summary>
    /// Whether we are using Y
    /// </summary>
    private bool useY;

    /// <summary>
    /// Run when component is created
    /// </summary>
    private void Start()
    {
        playerInfo = PlayerInfo.Instance;

        // Only these two scenes are measured along Y; every other scene uses X. The position is
        // cached once, so moving the object later does not move the culling point.
        useY = SceneUtilities.CurrentSceneName == "1.9" || SceneUtilities.CurrentSceneName == "1.10";

        position = useY ? transform.position.y : transform.position.x;

        puppet2dControl = GetComponent<Puppet2D_GlobalControl>();
        // Without the control component, the culler disables and removes itself so Update never
        // touches a null control.
        if (puppet2dControl == null)
        {
            Debug.LogError("Cull puppet distance on object that does not have Puppet2d GlobalControl component");
            enabled = false;
            Destroy(this);
            return;
        }

        // A puppet that is already disabled at start stays disabled, because the culler removes
        // itself and never switches it on.
        if (!puppet2dControl.enabled)
        {
            enabled = false;
            Destroy(this);
        }
    }

    /// <summary>
    /// Run each frame and sees if the player is within the stipulated distance of the object (100 units)
    /// and if they are, the puppet is enabled, if they aren't the puppet is disabled
    /// </summary>
    private void Update()
    {
        // The puppet is active only while the nearest player is within 100 units along the chosen
        // axis. This is rechecked every frame.
        puppet2dControl.enabled = (useY ? playerInfo.MinPlayerYDistancePoint(position) : playerInfo.MinPlayerXDistancePoint(position)) < 100f;
    }
}
