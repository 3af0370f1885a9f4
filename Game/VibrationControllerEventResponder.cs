/*
 * Vibrates a player's controller, listed under the FX menu path. It picks the player object, looks
 * up that player's data and queues a vibration with the configured motor strengths, duration and
 * dropoff. It accepts any GenericEventArguments and does not read them.
 */
using UnityEngine;
using System;
using GameAnalyticsSDK;

[Serializable]
[LinkedDocumentation("https://docs.example/wiki/display/DEV/Vibrate+Controller")]
public class VibrationControllerEventResponder : EventResponder
{
    [SerializeField]
    [Tooltip("If the player gameobject is the owner of this event. If so, the player gameobject field can be ignored")]
    private bool PlayerGameobjectIsParent;

    [SerializeField]
    [Tooltip("The gameobject of the player whos controller you want to vibrate (not necessary if PlayerGameobjectIsParent is true)")]
    private GameObject PlayerGameobject;

    [SerializeField]
    [Tooltip("The strength of the left motor for the vibration")]
    [Range(0,1)]
    private float LeftMotorStrength;

    [SerializeField]
    [Tooltip("The strength of the right motor for the vibration")]
    [Range(0,1)]
    private float RightMotorStrength;

    [SerializeField]
    [Tooltip("The total time in seconds of the vibration")]
    private float Time;

    [SerializeField]
    [Tooltip("The type of dropoff for the vibration")]
    private VibrationController.VibrationEvent.DropoffType Dropoff;

    #region EventResponder Overrides
    public override string Name
    {
        get { return "Vibrate Controller"; }
    }

    public override string MenuPath
    {
        get { return "FX/"; }
    }

    public override void HandleEvent(object sender, GenericEventArguments args)
    {


        GameObject player;
        // With PlayerGameobjectIsParent set, the responder's own GameObject (its owner) is used
        // and the PlayerGameobject field is ignored.
        if (PlayerGameobjectIsParent)
        {
            player = GameObject;
        }
        else
        {
            player = PlayerGameobject;
        }
        PlayerData data = PlayerInfo.Instance.GetPlayerData(player);
        // When the player has no vibration controller, nothing is queued.
        if (data.GraphicsData.VibrationController != null)
        {
            data.GraphicsData.VibrationController.AddVibrationEvent(new VibrationController.VibrationEvent(LeftMotorStrength, RightMotorStrength, Time, Dropoff));
        }
    }


    public override Type GetHandledType()
    {
        return typeof(GenericEventArguments);
    }
    #endregion
}
