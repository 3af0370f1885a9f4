/*
 * When the player is flung while merged to the other player, animates the chain between them to a
 * new length over half a second. The target length is interpolated between the swing minimum and
 * maximum by the fling's power ratio. A new fling stops any chain animation still running, so only
 * one of them sets the distance.
 */
using System.Collections;
using UnityEngine;

[DocumentationNotRequired]
public class SwingController : MonoBehaviour
{
	private PlayerData player;

	private PlayerData otherPlayerData;

	private SwingParameters parameters;

	private bool coroutineRunning;

	private Coroutine chainLengthCoroutine;

	private void Start()
	{
		player = PlayerInfo.Instance.GetPlayerData(base.gameObject);
		otherPlayerData = PlayerInfo.Instance.GetOtherPlayerData(player);
		parameters = player.MovementData.MovementParameters.swing;
		player.MovementData.FlingController.PlayerFlung.AddListener(delegate()
		{
			if (player.State.MergedToOtherPlayer)
			{
				float length = Mathf.Lerp(parameters.SwingChainMinLength, parameters.SwingChainMaxLength, player.MovementData.FlingController.CurrentPowerRatio);
				if (chainLengthCoroutine != null)
				{
					StopCoroutine(chainLengthCoroutine);
				}
				chainLengthCoroutine = StartCoroutine(ChangeChainLength(0.5f, length));
			}
		});
	}

	/// <summary>
	/// Eases from the current player distance to newLength with a Hermite curve over time seconds,
	/// then sets the exact final value. For example, a power ratio of 0.5 with lengths 2 and 6
	/// targets 4.
	/// </summary>
	private IEnumerator ChangeChainLength(float time, float newLength)
	{
		float startLength = PlayerInfo.Instance.PlayerDistance;
		float currentTime = 0f;
		while (currentTime < time)
		{
			currentTime += Time.deltaTime;
			PlayerInfo.Instance.MergeData.SetChainDistance(Mathfx.Hermite(startLength, newLength, Mathf.InverseLerp(0f, time, currentTime)));
			yield return null;
		}
		PlayerInfo.Instance.MergeData.SetChainDistance(newLength);
		chainLengthCoroutine = null;
	}
}
