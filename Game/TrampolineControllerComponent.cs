/*
 * Holds the player's TrampolineController, creating it on first access, and forwards blob
 * collisions on this GameObject to the controller's bounce handling.
 */
using UnityEngine;

[DocumentationNotRequired]
public class TrampolineControllerComponent : MonoBehaviour
{
	private TrampolineController trampollineController;

	public TrampolineController TramponlineController
	{
		get
		{
			if (trampollineController == null)
			{
				trampollineController = new TrampolineController(PlayerInfo.Instance.GetPlayerData(base.gameObject));
			}
			return trampollineController;
		}
	}

	public void OnBlobCollisionEnter(BlobCollision collision)
	{
		TramponlineController.OnBlobCollisionEnter(collision);
	}
}
