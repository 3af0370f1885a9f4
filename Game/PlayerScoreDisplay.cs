using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script used to display players score
/// </summary>
[LinkedDocumentation("https://wiki.example/display/DEV/Player+Score+Display")]
public class PlayerScoreDisplay : MonoBehaviour {
    #region Inspector Variables
    [SerializeField, Tooltip("The text object containing player one's score")]
    Text playerOneScore;
    [SerializeField, Tooltip("The text object containing player two's score")]
    Text playerTwoScore;
    [SerializeField, Tooltip("The ribbon image for player one")]
    Image playerOneRibbon;
    [SerializeField, Tooltip("The ribbon image for player two")]
    Image playerTwoRibbon;
    [SerializeField, Tooltip("UI text of the time display")]
    Text timeDisplay;
    #endregion

    #region Instances
    Color playerOneColour;
    Color playerTwoColour;
    #endregion

    /// <summary>
    /// Propery to get the player one score display
    /// </summary>
    public Text PlayerOneScore
    {
        get
        {
            return playerOneScore;
        }
    }

    /// <summary>
    /// Property to get the player two score display
    /// </summary>
    public Text PlayerTwoScore
    {
        get
        {
            return playerTwoScore;
        }
    }

    /// <summary>
    /// The player score display instance for referencing externaly
    /// </summary>
    public static PlayerScoreDisplay Instance { get; private set; }

    /// <summary>
    /// Called at the start to setup the display
    /// </summary>
    void Start()
    {
        // The same handlers are attached to both players' scores, so a change for either player
        // refreshes the whole display.
        PlayerInfo.Instance.PlayerOneData.GameplayData.Score.ConfettiCollected.AddListener(OnConfettiCollected);
        PlayerInfo.Instance.PlayerTwoData.GameplayData.Score.ConfettiCollected.AddListener(OnConfettiCollected);
        PlayerInfo.Instance.PlayerOneData.GameplayData.Score.ConfettiRemoved.AddListener(OnConfettiRemoved);
        PlayerInfo.Instance.PlayerTwoData.GameplayData.Score.ConfettiRemoved.AddListener(OnConfettiRemoved);

        // Colours are read once here, so later character changes are not picked up.
        playerOneColour = PlayerInfo.Instance.PlayerOneData.GraphicsData.CharacterData.Colour;
        playerTwoColour = PlayerInfo.Instance.PlayerTwoData.GraphicsData.CharacterData.Colour;

        // Player one always uses the left ribbon and player two the right.
        playerOneRibbon.sprite = PlayerInfo.Instance.PlayerOneData.GraphicsData.CharacterData.LeftScoreBoardRibbon;
        playerTwoRibbon.sprite = PlayerInfo.Instance.PlayerTwoData.GraphicsData.CharacterData.RightScoreBoardRibbon;

        UpdateScoreDisplay();

        // Instance stays null until this Start has run.
        Instance = this;
	}

    void Update()
    {
        // Elapsed time is truncated to whole seconds, so 125.7 s shows "2:05" and 3700 s shows
        // "61:40".
        var t = new System.TimeSpan(0, 0, (int)TimeTracker.Instance.TimeElapsed);

        timeDisplay.text = string.Format("{0}:{1}", (int)t.TotalMinutes, t.Seconds.ToString().PadLeft(2, '0'));
    }

    /// <summary>
    /// Called when destroyed to cleanup the instance
    /// </summary>
    private void OnDestroy()
    {
        // Clears the static only if it still points here, so destroying an older display never
        // unsets a newer one.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Called when a piece of confetti is collected to update the score
    /// </summary>
    public void OnConfettiCollected()
    {
        UpdateScoreDisplay();
    }

    /// <summary>
    /// Called when a piece of confetti is removed to update the score
    /// </summary>
    private void OnConfettiRemoved()
    {
        UpdateScoreDisplay();
    }

    /// <summary>
    /// Updates the display of the score on screen
    /// </summary>
    private void UpdateScoreDisplay()
    {
        playerOneScore.text = PlayerInfo.Instance.PlayerOneData.GameplayData.Score.TotalScore.ToString();
        playerOneScore.color = playerOneColour;
        playerTwoScore.text = PlayerInfo.Instance.PlayerTwoData.GameplayData.Score.TotalScore.ToString();
        playerTwoScore.color = playerTwoColour;
    }
}
