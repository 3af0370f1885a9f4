/*
 * Holds the player's StuckController and creates it lazily from this GameObject's PlayerData when
 * the property is first read, so access does not depend on Start having run.
 */
using UnityEngine;

[DocumentationNotRequired]
public class StuckControllerComponent : MonoBehaviour
{
	private StuckController stuckController;

	private PlayerData playerData;

	public StuckController StuckController
	{
		get
		{
			if (stuckController == null)
			{
				stuckController = new StuckController(PlayerInfo.Instance.GetPlayerData(base.gameObject));
			}
			return stuckController;
		}
	}

	private void Start()
	{
		playerData = PlayerInfo.Instance.GetPlayerData(base.gameObject);
	}
}
