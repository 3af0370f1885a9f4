/*
 * A level-end area that stays silent until both blobs are inside its trigger. It then plays the
 * level-complete music and stops the background music through MusicManager.
 */
using UnityEngine;

[LinkedDocumentation("https://docs.example/document/podium")]
[RequireComponent(typeof(AreaTriggerComponent))]
[System.Obsolete]
public class Podium : MonoBehaviour
{
    [Tooltip("The audio source that will be played when the level is complete")]
    [SerializeField]
    private AudioSource LevelCompleteMusic;

    [Tooltip("The time in seconds to wait before the next level loads")]
    [SerializeField]
    private float LoadLevelDelay;

    [Tooltip("The name of the next level to load")]
    [SerializeField]
    private string NextLevelName;

    [Tooltip("The splash screen to show when loading the new scene")]
    [SerializeField]
    private Sprite LoadingSplashScreen;

    [Tooltip("The scale of the loading splash screen")]
    [SerializeField]
    private float LoadingSplashScreenScale = 1.0f;

    void Start()
    {
        // Disabled at start so the source cannot play on its own before both blobs arrive; the
        // listener enables it again before calling Play.
        LevelCompleteMusic.enabled = false;

        // When both blobs are present, start the level complete music and stop the background music
        GetComponent<AreaTriggerComponent>().BothBlobsCollided.AddListener(() =>
        {
            LevelCompleteMusic.enabled = true;
            LevelCompleteMusic.Play();

            MusicManager.Instance.StopMusic();
        });
    }
}
