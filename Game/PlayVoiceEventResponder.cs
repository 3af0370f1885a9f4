/*
 * Event responder under the sounds editor menu that plays a named voice clip, taken from the
 * character data of the player it is attached to, at the main camera's position.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayVoiceEventResponder : EventResponder {

    [SerializeField]
    [Tooltip ("The name of the voice sound to play")]
    private string voice;

    public override string Name {
        get {
            return "Play A Voice Sound";
        }
    }

    public override string MenuPath {
        get {
            return EventEditorPaths.SOUNDS;
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        // A null result means the responder is not on a player object, and only a warning is
        // logged. If the player has no CharacterData, the event does nothing.
        var player = PlayerInfo.Instance.GetPlayerData (this.GameObject);

        if (player == null) {
            Debug.LogWarning ("Attempt to use 'play voice' event responder on a gameobject that is not the player");
        } else {
            if (player.GraphicsData.CharacterData != null) {
                var clip = player.GraphicsData.CharacterData.GetSound (voice);

                // A missing clip is reported by name only when the game is running inside the
                // editor.
                if (clip == null && Application.isEditor) {
                    Debug.LogWarning ("No voice sound with name: " + voice);
                } else {
                    AudioUtilities.PlayClipAtPoint (clip, Camera.main.transform.position);
                }
            }
        }
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }
}
