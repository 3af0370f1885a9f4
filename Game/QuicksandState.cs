/// <summary>
/// Class containing state information about Quicksand ongoing on the input player's Putty
/// </summary>
public class QuicksandState
{
    /// <summary>
    /// The player whose events and vibrations this state drives.
    /// </summary>
    private PlayerData playerData;
    private SwitchVibrationEvent vibrationEvent;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="playerData">The player who's state we are tracking</param>
    public QuicksandState(PlayerData playerData)
    {
        this.playerData = playerData;
    }

    /// <summary>
    /// Should include general pull and slow effects
    /// </summary>
    public bool OnQuicksand { get; private set; }

    /// <summary>
    /// Only when stronger gravity/ sinking effects occur
    /// </summary>
    public bool Sinking { get; private set; }

    /// <summary>
    /// Set the players state of being in quicksand.
    /// Marked as false removes any ongoing sinking state aswell.
    /// </summary>
    /// <param name="onQuicksand">Whether the player is on quick sand</param>
    public void SetOnQuicksand(bool onQuicksand)
    {
        OnQuicksand = onQuicksand;

        // Play an event when exiting the quicksand zone entirely
        if (!OnQuicksand && Sinking)
        {
            playerData.GameplayData.PlayerEvents.OnQuicksandPop();
            SwitchVibrationController.Instance.AddEvent(playerData, SwitchVibrationEventPresets.SingleTapHighFreq);
        }

        // If we are no longer on the quick sand, then we are also no longer sinking
        if (!OnQuicksand)
        {
            // Sinking is cleared only after the pop check above. Clearing it first would stop the
            // pop event and tap vibration from ever firing.
            Sinking = false;

            // Also kill any ongoing vibration events
            if (vibrationEvent != null)
            {
                // The reference is dropped so the next SetSinking(true) creates a fresh vibration
                // instead of reusing a finished one.
                vibrationEvent.MarkFinished();
                vibrationEvent = null;
            }
        }
    }

    /// <summary>
    /// Set the sinking state (stronger downward effect)
    /// </summary>
    /// <param name="sinking">Whether the player is sinking</param>
    public void SetSinking(bool sinking)
    {
        // The previous value is kept so the sink event fires only on a change from not sinking to
        // sinking, not on every call.
        bool wasLastSinking = Sinking;
        // Setting sinking to true also sets OnQuicksand. Setting it to false leaves OnQuicksand as
        // it was.
        Sinking = sinking;

        // If we are sinking, we are on quicksand
        if (sinking)
        {
            // Play a vibration event
            OnQuicksand = true;
            if (vibrationEvent == null)
            {
                // The vibration is created once per sinking spell. Repeated SetSinking(true) calls
                // reuse it instead of stacking more vibrations.
                vibrationEvent = SwitchVibrationEvent.Create(0.3f, 0f, true, null, null);
                SwitchVibrationController.Instance.AddEvent(playerData, vibrationEvent);
            }
        }
        else
        {
            // Clean up any ongoing vibration event
            if (vibrationEvent != null)
            {
                vibrationEvent.MarkFinished();
                vibrationEvent = null;
            }
        }

        // Play an event when first entering the quicksand
        if (!wasLastSinking && Sinking)
        {
            playerData.GameplayData.PlayerEvents.OnQuicksandSink();
        }
    }
}
