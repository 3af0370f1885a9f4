/*
 * Holds scene-scoped pause state, obtained as a LifetimeManager service, so each new scene gets a
 * fresh instance. TogglePause flips IsPaused, freezes or restores all simulated 2D rigidbodies,
 * and broadcasts PauseToggledEvent. Player input is turned off at once on pause and turned back on
 * 0.2 s after unpausing. The constructor subscribes to scene destruction, and the handler
 * unsubscribes itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class PauseControl {

    public readonly EventBroadcaster PauseToggledEvent = new EventBroadcaster();

    private List<PausedRigidBody> pausedRigidBodies = new List<PausedRigidBody>();
    public PauseControl() {
        LifetimeManager.Instance.OnSceneDestroy.AddListener(OnSceneDestroy);
    }

    public static PauseControl Instance {
        get {
            return LifetimeManager.Instance.GetService<PauseControl>(LifetimeManager.Scope.Scene);
        }
    }

    public void TogglePause() {
        // While PauseDisabled is set or the end-level slingshot is active, the call does nothing:
        // no state change and no event.
        if (PauseDisabled == false && EndLevelSlingshotCup.EndLevelSlingshotActivated == false) {

            //Stops players from receiving inputs the frame the unpause is active
            if (IsPaused == false) {
                PlayerInfo.Instance.TogglePlayerReceiveInput(false);
                SwitchVibrationController.Instance.ClearAllEvents();
            } else {
               
                //Delay wind-up after resuming from pause
                LifetimeManager.Instance.DelayedCallback(0.2f, () => {
                    PlayerInfo.Instance.TogglePlayerReceiveInput(true);

                    if (PlayerInfo.Instance.PlayerOneData.State.Trampoline) {
                        PlayerInfo.Instance.PlayerOneData.MovementData.TrampolineController.DeactivateTrampoline();
                    }

                    if (PlayerInfo.Instance.PlayerTwoData.State.Trampoline) {
                        PlayerInfo.Instance.PlayerTwoData.MovementData.TrampolineController.DeactivateTrampoline();
                    }
                });
            }

            // The flip comes after the input handling above, which tested the old value; the
            // rigidbody step below follows the new value.
            IsPaused = !IsPaused;
            if (IsPaused) {
                PauseRigidBody();
            } else {
                UnPauseRigidBody();
            }

            PauseToggledEvent.Broadcast();
        }
    }

    public bool IsPaused { get; private set; }
    public bool PauseDisabled { get; set; }

    private void OnSceneDestroy() {
        //Reset time scale when entering the world map
        if (IsPaused) {
            Time.timeScale = 1f;
        }

        LifetimeManager.Instance.OnSceneDestroy.RemoveListener(OnSceneDestroy);
    }

    /// <summary>
    /// Only bodies that are simulated at pause time are recorded, so bodies already disabled stay
    /// disabled after unpausing. Each body's velocity is stored so it can be written back on
    /// unpause.
    /// </summary>
    private void PauseRigidBody() {
        Rigidbody2D[] rigidBodies = GameObject.FindObjectsOfType<Rigidbody2D>();
        foreach(Rigidbody2D rigidBody in rigidBodies) {
            if(rigidBody.simulated) {
                pausedRigidBodies.Add(new PausedRigidBody { Body = rigidBody, OriginalVelocity = rigidBody.velocity });
                rigidBody.simulated = false;
            }
        }
    }

    private void UnPauseRigidBody() {
        foreach(PausedRigidBody body in pausedRigidBodies) {
            // Bodies destroyed during the pause compare equal to null and are skipped.
            if(body.Body != null) {
                body.Body.simulated = true;
                body.Body.velocity = body.OriginalVelocity;
            }
        }

        pausedRigidBodies.Clear();
    }

    private struct PausedRigidBody {
        public Rigidbody2D Body;
        public Vector2 OriginalVelocity;
    }

}
