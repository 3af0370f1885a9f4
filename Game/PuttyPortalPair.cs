/*
 * Keeps a forward portal and its reverse portal in the pair's active state and counts net forward
 * passes. When the flag is set, both portals switch off once the count reaches two.
 */
using UnityEngine;

public class PuttyPortalPair : ToggledObject
{
    [SerializeField]
    [Tooltip("The inital portal used by the player")]
    private PuttyPortal BeginPortal;
    [SerializeField]
    [Tooltip("The reverse portal that is used that brings the player back to the start portal")]
    private PuttyPortal ReversePortal;

    [SerializeField]
    [Tooltip("Whether both portals should deactivate when both players pass through")]
    private bool deactivateOnBothPlayersPass = true;

    /// <summary>
    /// Forward passes minus reverse passes. For example, A forward (1), A back (0), A forward (1),
    /// then B forward (2) switches both portals off.
    /// </summary>
    private int transportedCount;

    void Start()
    {
        ReversePortal.IsActive = BeginPortal.IsActive = IsActive;

        BeginPortal.PlayerTransported.AddListener(() =>
        {
            transportedCount++;
            if (transportedCount >= 2 && deactivateOnBothPlayersPass)
            {
                BeginPortal.IsActive = false;
                ReversePortal.IsActive = false;
            }
        });

        ReversePortal.PlayerTransported.AddListener(() =>
        {
            transportedCount--;
        });
    }

    /// <summary>
    /// Each later toggle of the pair overrides both portals' own states.
    /// </summary>
    protected override void OnActiveChanged(bool previousActiveState)
    {
        BeginPortal.IsActive = IsActive;
        ReversePortal.IsActive = IsActive;
    }
}
