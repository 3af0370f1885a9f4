/*
 * Builds a FlingAimer for this object's player with 32 line points and the configured length and
 * thickness, then passes each frame's Update on to it.
 */
using UnityEngine;

[DocumentationNotRequired]
[RequireComponent(typeof(ControlMappingComponent))]
public class FlingAimerComponent : MonoBehaviour {
    [SerializeField, Tooltip("The length of the aimer line to draw")]
    private float LineLength;

    [SerializeField, Tooltip("The thickness of the drawn line")]
    private float LineThickness;

    private FlingAimer aimer;

    // Use this for initialization
    void Start () {
        aimer = new FlingAimer(PlayerInfo.Instance.GetPlayerData(this.gameObject), 32, LineLength, LineThickness);
    }
	
	// Update is called once per frame
	void Update () {
        aimer.Update();
	}
}
