/*
 * Runs a podium finish. The first time each player's blob touches the podium, a coroutine fires
 * confetti from that player's cannon position every FireTime seconds while their TotalScore is
 * positive, adding each shot to the on-screen total. While exactly one player has arrived, the
 * glow is tinted with the missing player's colour. If only one player is still there after
 * PodiumGlowTime, Update pulses the glow's alpha. Once both have arrived, the glow is hidden and
 * victory music plays if an AudioSource is attached.
 */
using System.Collections;
using UnityEngine;

[LinkedDocumentation("https://wiki.example/display/DEV/Confetti+Cannon")]
[System.Obsolete("We are using putty seeds now, this is no longer needed", true)]
public class ConfettiCannon : MonoBehaviour
{
    public readonly EventBroadcaster CannonFired = new EventBroadcaster();

    [Tooltip("The particle effect for the confetti. One will be spawned for each point the player has accquird so keep the limit low")]
    [SerializeField]
    private GameObject ConfettiParticlePrefab;

    [Tooltip("The time between each cannon burst in seconds")]
    [SerializeField]
    private float FireTime;

    [Tooltip("Position to fire cannon shots for player one")]
    [SerializeField]
    private Transform PlayerOneCannonPosition;

    [Tooltip("Position to fire cannot shots for player two")]
    [SerializeField]
    private Transform PlayerTwoCannonPosition;

    [Tooltip("The text mesh object to output the final score to")]
    [SerializeField]
    private TextMesh FinalScoreOutput;

    [Tooltip("The time after the first player hits the podium until the podium starts glowing")]
    [SerializeField]
    private float PodiumGlowTime;

    [Tooltip("The podium glow sprite renderer that will be activated if the second player is taking there time")]
    [SerializeField]
    private SpriteRenderer PodiumGlow;

    [Tooltip("The frequency at which the podium glow pulsates")]
    [SerializeField]
    private float PodiumGlowSpeed;

    private bool playerOneTriggered;

    private bool playerTwoTriggered;

    private int finalScore;

    /// <summary>
    /// True when exactly one of the two players has arrived, an exclusive or of the two flags.
    /// </summary>
    private bool OnePlayerReachedPodium { get { return (playerOneTriggered && !playerTwoTriggered) || (playerTwoTriggered && !playerOneTriggered); } }

    /// <summary>
    /// Set when the glow delay starts and never reset, so the delay runs at most once.
    /// </summary>
    private bool glowTimerActive;

    private bool pulseGlow;

    /// <summary>
    /// Seconds of pulsing so far. It is reset to zero when pulsing starts and feeds the sine in
    /// Update.
    /// </summary>
    private float glowPosition;

    private AudioSource victoryMusic;

    private const float CONFETTI_MIN_BRIGHTNESS = 0.2f;
    private const float CONFETTI_MAX_BRIGHTNESS = 0.8f;

    void Start()
    {


        FinalScoreOutput.text = string.Empty;
        // Fully transparent, so the glow stays hidden until a pulse starts.
        PodiumGlow.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        victoryMusic = GetComponent<AudioSource>();
    }

    /// <summary>
    /// PodiumReached is raised on every entry, while TriggerCannonShot starts the shots of each
    /// player once.
    /// </summary>
    void OnBlobCollisionEnter(BlobCollision collision)
    {
        TriggerCannonShot(collision.PlayerData);
        collision.PlayerData.GameplayData.PlayerEvents.PodiumReached();

        // If we're waiting to activate the glow effect and a player is still not at the podium, start the glow timer
        if (!glowTimerActive && !pulseGlow && OnePlayerReachedPodium)
        {
            glowTimerActive = true;

            Color glowColour;
            // The glow takes the colour of the player who has not arrived yet.
            if (!playerOneTriggered)
                glowColour = PlayerInfo.Instance.PlayerOneData.GraphicsData.CharacterData.Colour;
            else
                glowColour = PlayerInfo.Instance.PlayerTwoData.GraphicsData.CharacterData.Colour;

            // Alpha starts at zero, so the colour is stored but nothing shows before the pulse.
            glowColour.a = 0.0f;
            PodiumGlow.color = glowColour;

            LifetimeManager.Instance.DelayedCallback(PodiumGlowTime, () =>
            {
                // Checked again after the delay: if the second player arrived in the meantime, no
                // pulse starts.
                if (OnePlayerReachedPodium)
                {
                    pulseGlow = true;
                    glowPosition = 0;
                }
            });
        }

        // If both players are on the podium, stop the glow and play the nice victory music
        if (!OnePlayerReachedPodium)
        {
            pulseGlow = false;
            PodiumGlow.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

            if (victoryMusic != null)
                victoryMusic.Play();
        }
    }

    void Update()
    {
        if (pulseGlow)
        {
            Color glowColour = PodiumGlow.color;
            // Alpha swings between 0 and 0.5: a sine of 1 gives (1 + 1) / 4 = 0.5, and a sine of
            // -1 gives 0.
            glowColour.a = (Mathf.Sin(glowPosition * PodiumGlowSpeed) + 1) / 4;
            PodiumGlow.color = glowColour;

            glowPosition += Time.deltaTime;
        }
    }

    void TriggerCannonShot(PlayerData playerData)
    {
        Vector3 shotPosition;
        // Any player other than player one is treated as player two. The triggered flags make
        // repeat entries return early, so each player gets one coroutine.
        if (playerData == PlayerInfo.Instance.PlayerOneData)
        {
            if (playerOneTriggered)
                return;

            shotPosition = PlayerOneCannonPosition.position;
            playerOneTriggered = true;
        }
        else
        {
            if (playerTwoTriggered)
                return;

            shotPosition = PlayerTwoCannonPosition.position;
            playerTwoTriggered = true;
        }

        StartCoroutine(fireNextShot(playerData, playerData.GameplayData.Score, shotPosition));
    }

    private IEnumerator fireNextShot(PlayerData player, Score playerScore, Vector3 cannonPosition)
    {
        // TotalScore is checked again before each shot. The loop stops once it is no longer
        // positive, so a score of zero or less fires nothing.
        while (playerScore.TotalScore > 0)
        {
            fireShotForPlayer(player, playerScore, cannonPosition);
            yield return new WaitForSeconds(FireTime);
        }
    }

    private void fireShotForPlayer(PlayerData player, Score playerScore, Vector3 shotPosition)
    {
        HSBColor playerHue = new HSBColor(player.GraphicsData.CharacterData.Colour);
        // The s component is drawn between 0.2 and 0.8, so each burst varies around the player's
        // own colour.
        playerHue.s = Random.Range(CONFETTI_MIN_BRIGHTNESS, CONFETTI_MAX_BRIGHTNESS);
        Color finalColour = playerHue.ToColor();

        playerScore.RemoveCollectedConfetti(0);

        shotPosition.z = -100;
        GameObject confetti = (GameObject)Instantiate(ConfettiParticlePrefab, shotPosition, Quaternion.Euler(new Vector3(-90, 0, 0)));
        ((ParticleSystem)confetti.GetComponent<ParticleSystem>()).startColor = finalColour;

        // finalScore counts shots from both players and is shown against Seed.TotalConfetti.
        finalScore++;
        FinalScoreOutput.text = finalScore.ToString() + " / " + Seed.TotalConfetti;
    }
}
