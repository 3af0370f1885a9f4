/*
 * If the previous scene left a non-clear fade colour, fades the screen from that opaque colour and
 * texture to clear as the scene starts.
 */
using UnityEngine;

public class SceneIntroFade : MonoBehaviour {

    void Awake()
	{
		if (SceneUtilities.LastFadeColour != Color.clear)
			ScreenFade.Instance.StartFade(SceneUtilities.LastFadeColour, SceneUtilities.LastTexture, PlayerInfo.PlayerScene ? 0.1f : 0.5f, PlayerInfo.PlayerScene ? 0.5f : 0.25f, false, null);
	}
}
