/*
 * Broadcasts GateTriggered once both players have gone from the child "entry" trigger to the child
 * "exit" trigger. Touching entry clears that player's exited flag and touching exit sets it, so a
 * player who walks back through entry must cross exit again. Only an exit touch runs the check.
 * With fireOnce the event fires at most once; without it, every exit touch fires it again while
 * both flags stay set.
 */
using UnityEngine;

public class GateTrigger : MonoBehaviour
{
	public readonly EventBroadcaster GateTriggered = new EventBroadcaster();

	[SerializeField]
	private bool fireOnce = true;

	private AreaTriggerComponent exit;

	private AreaTriggerComponent entry;

	private bool playerOneExited;

	private bool playerTwoExited;

	private bool triggered;

	private void Start()
	{
		exit = base.transform.Find("exit").GetComponent<AreaTriggerComponent>();
		entry = base.transform.Find("entry").GetComponent<AreaTriggerComponent>();
		entry.TriggerEnterEvent.AddListener(EntryTrigger);
		exit.TriggerEnterEvent.AddListener(ExitTrigger);
	}

	private void ExitTrigger(object data)
	{
		CollisionHandler.TriggerEventArguments triggerEventArguments = (CollisionHandler.TriggerEventArguments)data;
		setExited(triggerEventArguments.BlobCollision.PlayerData, true);
		CheckTrigger();
	}

	private void EntryTrigger(object data)
	{
		CollisionHandler.TriggerEventArguments triggerEventArguments = (CollisionHandler.TriggerEventArguments)data;
		setExited(triggerEventArguments.BlobCollision.PlayerData, false);
	}

	private void CheckTrigger()
	{
		if (!triggered && playerOneExited && playerTwoExited)
		{
			// With fireOnce false, triggered stays false and later checks can pass again.
			triggered = fireOnce;
			GateTriggered.Broadcast();
		}
	}

	private void setExited(PlayerData player, bool exited)
	{
		// Any PlayerData that is not player one is counted as player two.
		if (PlayerInfo.Instance.PlayerOneData == player)
		{
			playerOneExited = exited;
		}
		else
		{
			playerTwoExited = exited;
		}
	}

	/// <summary>
	/// Draws a blue line from entry to exit and a sphere at the exit, so the gate can be seen in
	/// the editor.
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
		Transform transform = base.transform.Find("entry");
		Transform transform2 = base.transform.Find("exit");
		Gizmos.DrawLine(transform.position, transform2.position);
		Gizmos.DrawSphere(transform2.position, 1f);
	}
}
