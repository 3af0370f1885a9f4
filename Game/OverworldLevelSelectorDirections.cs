/*
 * Scene-set neighbour objects that OverworldLevelSelector.Init reads for directional navigation.
 */
using UnityEngine;

public class OverworldLevelSelectorDirections : MonoBehaviour
{
	public GameObject UpSelection;
	public GameObject DownSelection;
	public GameObject LeftSelection;
	public GameObject RightSelection;
}
