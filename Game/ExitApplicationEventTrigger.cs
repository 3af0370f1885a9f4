/*
 * Unpauses the game if it is paused, then starts a white screen fade and quits the application
 * from the fade's completion callback.
 */
using UnityEngine;

public class ExitApplicationEventTrigger : EventTrigger
{
    public override void Action()
    {

        if (PauseControl.Instance.IsPaused)
                        PauseControl.Instance.TogglePause();

 
                        ScreenFade.Instance.StartFade(Color.white, null, 0.0f, 0.5f, true, (System.Action)(() =>
                        {
                            Application.Quit();
                        }));



    }
}
