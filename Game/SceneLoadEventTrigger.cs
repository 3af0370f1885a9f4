using UnityEngine;
using UnityEngine.UI;

[LinkedDocumentation("https://docs.example/event-triggers/scene-load")]
public class SceneLoadEventTrigger : EventTrigger
{
    [SerializeField()]
    [Tooltip("The name of the scene to load")]
    private string sceneTitle;

    [SerializeField()]
    [Tooltip("The delay before the new scene is loaded")]
    private float delay;


    /// <summary>
    /// Triggers when a new scene is loading
    /// </summary>
    public readonly EventBroadcaster LoadingNewScene = new EventBroadcaster();



    #region Unity Functions

    public override void Action()
    {
        // Listeners are told before the unpause, the button disabling and the load.
        LoadingNewScene.Broadcast();

        //If we are paused, unpause
        if (PauseControl.Instance.IsPaused)
            PauseControl.Instance.TogglePause();

        //Grab all buttons and disable the interaction at this point
        Button[] allButtons = FindObjectsOfType<Button>();
        // FindObjectsOfType returns active objects only, so buttons under inactive objects stay
        // enabled.
        for (int i = 0; i < allButtons.Length; i++)
        {
            allButtons[i].enabled = false;
        }

        // The configured delay is passed in; the 0.5 second value is fixed here.
        SceneUtilities.LoadNewScene(delay, 0.5f, sceneTitle, true, false);

    }

    #endregion
}
