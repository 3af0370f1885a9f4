/*
 * Each frame works out which kind of input each player is using and pushes matching icons to every
 * ButtonPrompt in the scene. Start gathers the prompts once and splits them into shared,
 * player-one and player-two groups. The shared prompts and the pause menu follow player one. The
 * per-player groups and the SwitchButtonPrompts are refreshed through UpdateDuelButtonPrompts. The
 * last types applied are cached, so prompts are only touched when a type changes.
 */
using System.Linq;
using UnityEngine;

public class ButtonPromptsManager : MonoBehaviour
{
    [SerializeField]
    private bool isMenuScene;
    private PlayerData playerOne;
    private PlayerData playerTwo;
    private GamepadInputSource playerOneGamepad;
    private GamepadInputSource playerTwoGamepad;
    private ButtonPrompt[] prompts;
    private ButtonPrompt[] playerOneButtonPrompts;
    private ButtonPrompt[] playerTwoButtonPrompts;
    private SwitchButtonPrompts[] duelPrompts;
    /// <summary>
    /// Update never produces None, so the first frame always differs from this and triggers the
    /// initial refresh.
    /// </summary>
    private ButtonPromptType currentPromptType = ButtonPromptType.None;
    private ButtonPromptType duelPromptTypePlayer1 = ButtonPromptType.None;
    private ButtonPromptType duelPromptTypePlayer2 = ButtonPromptType.None;
    private PauseMenuControls pauseControls;

    public void UpdateButtonPrompts()
    {
        // force bypasses the unchanged-type check so shared prompts redraw even when the type is
        // the same.
        UpdateButtonPrompts(currentPromptType, true);
        for (int i = 0; i < duelPrompts.Length; i++)
        {
            duelPrompts[i].UpdatePrompt();
        }
    }

    private void Start()
    {
        pauseControls = FindObjectOfType<PauseMenuControls>();
        // Menu scenes have no player data, so playerOne and playerTwo stay null and only the
        // gamepad checks decide the type.
        if (!isMenuScene)
            playerOne = PlayerInfo.Instance.PlayerOneData;
        if (!isMenuScene)
            playerTwo = PlayerInfo.Instance.PlayerTwoData;
        playerOneGamepad = InputHandler.PlayerOneInputSource;
        playerTwoGamepad = InputHandler.PlayerTwoInputSource;
        var allPrompts = FindObjectsOfType<ButtonPrompt>();
        // A prompt flagged for both players lands in both per-player groups and not in the shared
        // group.
        prompts = allPrompts.Where(p => !p.PlayerOneOnly && !p.PlayerTwoOnly).ToArray();
        playerOneButtonPrompts = allPrompts.Where(p => p.PlayerOneOnly).ToArray();
        playerTwoButtonPrompts = allPrompts.Where(p => p.PlayerTwoOnly).ToArray();
        duelPrompts = FindObjectsOfType<SwitchButtonPrompts>();
    }

    private void Update()
	{
		//determine player one's input source
		ButtonPromptType player1 = ButtonPromptType.None;
        ButtonPromptType player2 = ButtonPromptType.None;

        // Keyboard is chosen when movement reports keyboard or no gamepad or device exists.
        // Otherwise a device name containing "playstation" in any case maps to PlayStation, and
        // every other device maps to Xbox.
        if ((!isMenuScene && playerOne.MovementData.CurrentInputSource == InputSourceType.Keyboard) || 
            playerOneGamepad == null || playerOneGamepad.InputDevice == null)
		{
			// Only player one's type drives the shared prompts and the pause menu.
			UpdateButtonPrompts(ButtonPromptType.Keyboard);
			player1 = ButtonPromptType.Keyboard;
        }
        else if (playerOneGamepad.InputDevice.Name.ToLower().Contains("playstation"))
        {
            UpdateButtonPrompts(ButtonPromptType.Playstation);
            player1 = ButtonPromptType.Playstation;
        }
        else
        {
			UpdateButtonPrompts(ButtonPromptType.Xbox);
			player1 = ButtonPromptType.Xbox;
        }

        //determine player two's input source
        if ((!isMenuScene && playerTwo.MovementData.CurrentInputSource == InputSourceType.Keyboard) ||
            playerTwoGamepad == null || playerTwoGamepad.InputDevice == null)
        {
            player2 = ButtonPromptType.Keyboard;
        }
        else if (playerTwoGamepad.InputDevice.Name.ToLower().Contains("playstation"))
        {
            player2 = ButtonPromptType.Playstation;
        }
        else
        {
            player2 = ButtonPromptType.Xbox;
        }

        // Player two's type is used only for the per-player and duel prompts.
        UpdateDuelButtonPrompts(player1, player2);

    }

    private void UpdateButtonPrompts(ButtonPromptType type, bool force = false)
	{
		// Nothing is redrawn when the type is unchanged, unless force is set.
		if (currentPromptType != type || force)
		{
			currentPromptType = type;
			for (int i = 0; i < prompts.Length; i++)
			{
				ButtonPrompt p = prompts[i];
				p.UpdatePrompt(type);
			}

            if (pauseControls != null)
                pauseControls.UpdateControls(type);
		}
	}

    private void UpdateDuelButtonPrompts(ButtonPromptType player1, ButtonPromptType player2)
    {
        //We don't show individual prompt icons on Switch, so no need to do this there
        if(Application.platform != RuntimePlatform.Switch && (duelPromptTypePlayer1 != player1 || duelPromptTypePlayer2 != player2))
        {
            duelPromptTypePlayer1 = player1;
            duelPromptTypePlayer2 = player2;

            for (int i = 0; i < duelPrompts.Length; i++)
            {
                duelPrompts[i].UpdatePrompt();
            }

            for (int i = 0; i < playerOneButtonPrompts.Length; i++)
            {
                playerOneButtonPrompts[i].UpdatePrompt(player1);
            }

            for (int i = 0; i < playerTwoButtonPrompts.Length; i++)
            {
                playerTwoButtonPrompts[i].UpdatePrompt(player2);
            }
        }

        


    }
}
