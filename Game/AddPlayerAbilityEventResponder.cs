/*
 * Event responder that unlocks one configured ability for both players when its event fires, by
 * calling UnlockAbility on each player's ControlMappingComponent.
 */
using System;
using UnityEngine;

[Serializable]
public class AddPlayerAbilityEventResponder : EventResponder {

    [SerializeField]
    [Tooltip ("Ability to be learnt")]
    private Ability.Name abilityName;

    public override string Name {
        get {
            return "Add New Ability";
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        // Both player GameObjects are reached through the PlayerInfo singleton and must carry a
        // ControlMappingComponent, because the lookups are used directly.
        var playerOneControlMap = PlayerInfo.Instance.PlayerOneData.GameObject.GetComponent<ControlMappingComponent> ();
        var playerTwoControlMap = PlayerInfo.Instance.PlayerTwoData.GameObject.GetComponent<ControlMappingComponent> ();

        playerOneControlMap.UnlockAbility (abilityName);
        playerTwoControlMap.UnlockAbility (abilityName);
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }
}
