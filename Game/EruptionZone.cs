/*
 * When its LevelSection completes, unsticks both players, turns off the two sticky surfaces and
 * switches on the sibling ForcePushZone, which stays inactive until then. It then broadcasts
 * EruptionTriggered.
 */
using UnityEngine;

public class EruptionZone : MonoBehaviour {

    [SerializeField] private LevelSection levelSection;
    [SerializeField] private Collider2D stickySurfaceA;
    [SerializeField] private Collider2D stickySurfaceB;

    private ForcePushZone forcePushZone;

    public readonly EventBroadcaster EruptionTriggered = new EventBroadcaster();

    private void Start() {
        forcePushZone = GetComponent<ForcePushZone>();
        forcePushZone.IsActive = false;
        levelSection.SectionComplete.AddListener(() => {
            PlayerInfo.Instance.PlayerOneData.MovementData.StuckController.UnStickPlayer();
            PlayerInfo.Instance.PlayerTwoData.MovementData.StuckController.UnStickPlayer();
            stickySurfaceA.enabled = false;
            stickySurfaceB.enabled = false;
            forcePushZone.IsActive = true;
            EruptionTriggered.Broadcast(null);
        });
    }
}
