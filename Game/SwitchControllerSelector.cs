/*
 * Drives the Switch screen that assigns physical controllers to player one and two, or to a single
 * player. Activate either shows a one or two player choice, or goes straight to controller
 * selection when there is no "Player Selector" child. It then hands SwitchControllerManager a
 * callback that receives each bumper press. UpdateSelectedController writes the chosen NpadIds
 * into InputHandler and draws them in ControllerDisplayBox panels, and confirmation callbacks mark
 * a panel Ready. CheckSelectionComplete tears everything down once the needed panels are Ready.
 * Deactivate restores the NpadIds saved at Activate if selection never completed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Its state moves through activation, player-count choice, controller listening and completion.
/// The wasActivated and wasCompleted flags decide whether Deactivate has anything to undo.
/// </summary>
public class SwitchControllerSelector : MonoBehaviour {

    [SerializeField] private Sprite leftJoyCon;
    [SerializeField] private Sprite rightJoyCon;
    [SerializeField] private Sprite duelJoyCon;
    [SerializeField] private Sprite duelJoyConMissingRight;
    [SerializeField] private Sprite duelJoyConMissingLeft;
    [SerializeField] private Sprite proController;
    [SerializeField] private Sprite handheld;


    /// <summary>
    /// Objects that take over once selection completes: nextMenu is shown and nextButton gets
    /// focus.
    /// </summary>
    [SerializeField] private GameObject nextMenu;
    [SerializeField] private Button nextButton;
    /// <summary>
    /// Visible only while no panel has a controller selected (see UpdateBackButtonPrompt).
    /// </summary>
    [SerializeField] private GameObject backPrompt;

    [SerializeField] private GameObject singlePlayerControllerPrompt;
    [SerializeField] private GameObject twoPlayerControllerPrompt;


    [SerializeField] private GameObject background;

    /// <summary>
    /// Built in Start from child transforms; the single-player panel and the two player panels are
    /// shown alternately.
    /// </summary>
    private ControllerDisplayBox playerOne;
    private ControllerDisplayBox playerTwo;
    private ControllerDisplayBox singlePlayer;
    private bool singlePlayerMode;

    private GameObject controllerSelector;
    private GameObject playerSelector;

    private Button twoPlayer;
    private Button onePlayer;

    /// <summary>
    /// Each entry records a joycon pair merged for one player through AddConfirmationListener,
    /// tagged with that player. It is used to find conflicts when the other player picks one of
    /// those joycons, and it is cleared on completion.
    /// </summary>
    private List<PendingDuelJoycon> pendingDuelJoycons = new List<PendingDuelJoycon>();

    /// <summary>
    /// Saved in Activate (player-choice path) so Deactivate can undo assignments made during an
    /// unfinished selection.
    /// </summary>
    private nn.hid.NpadId previousPlayerOneId;
    private nn.hid.NpadId previousPlayerTwoId;

    private bool wasActivated;
    private bool wasCompleted;
    private bool initialised;

    /// <summary>
    /// True from ActivateControllerSelector until completion or Deactivate; ReceiveInput acts on
    /// Back only while it is set.
    /// </summary>
    private bool controllerSelectorModeActive;

    public bool ControllerListenerActive {
        get {
            return this.controllerSelectorModeActive;
        }
    }

    /// <summary>
    /// True when Start found no "Player Selector" child. Before Start runs the field is also null,
    /// which is why Activate forces Start first.
    /// </summary>
    private bool DisconnectedControllerMode {
        get {
            return playerSelector == null;
        }
    }

    private ControlMapping controlMapping;

    /// <summary>
    /// Start is guarded by the initialised flag, so calling it here is harmless and makes sure the
    /// child lookups exist even if Unity has not yet run Start on this object.
    /// </summary>
    public void Activate() {
        this.wasActivated = true;
        this.wasCompleted = false;
        this.gameObject.SetActive(true);
        if (this.background != null) {
            this.background.SetActive(true);
        }
        InputHandler.SetAllowSwitchControllerPopup(false);
        if (!initialised) {
            Start();
        }
        if (this.DisconnectedControllerMode) {
            // With no player-count choice available, listening starts straight away in whichever
            // mode SwitchControllerManager.SinglePlayer reports.
            this.ActivateControllerSelector(SwitchControllerManager.SinglePlayer);
        }
        else {
            controllerSelector.SetActive(false);
            playerSelector.SetActive(true);

            var eventSystem = FindObjectOfType<EventSystem>();

            // One Player is selected before Two Player, so Two Player ends up holding focus.
            this.onePlayer.Select();
            eventSystem.SetSelectedGameObject(onePlayer.gameObject);
            this.twoPlayer.Select();
            eventSystem.SetSelectedGameObject(twoPlayer.gameObject);

            // ActivateControllerSelector removes all listeners from both buttons, so a choice
            // cannot fire twice. Calling Activate again without choosing would add a second pair.
            twoPlayer.onClick.AddListener(() => ActivateControllerSelector(false));
            onePlayer.onClick.AddListener(() => ActivateControllerSelector(true));
            this.previousPlayerOneId = InputHandler.PlayerOneSwitchInputSource.NpadId;
            this.previousPlayerTwoId = InputHandler.PlayerTwoSwitchInputSource.NpadId;
        }
    }

    /// <summary>
    /// Does nothing after completion or before any activation. Otherwise it puts both input sources
    /// back on their saved NpadIds, turns remapping back on and stops listening.
    /// </summary>
    public void Deactivate() {
        if (this.wasActivated && !this.wasCompleted) {
            this.wasActivated = false;
            InputHandler.PlayerOneSwitchInputSource.SetNPadId(this.previousPlayerOneId);
            InputHandler.PlayerTwoSwitchInputSource.SetNPadId(this.previousPlayerTwoId);
            InputHandler.ToggleSwitchIgnoreRemapping(false);
            if (singlePlayerControllerPrompt != null) {
                singlePlayerControllerPrompt.SetActive(false);
            }
            if (twoPlayerControllerPrompt != null) {
                twoPlayerControllerPrompt.SetActive(false);
            }
            SwitchControllerManager.DeactivateListeningMode();
            this.gameObject.SetActive(false);
            if (this.background != null) {
                this.background.SetActive(false);
            }
            this.controllerSelectorModeActive = false;
        }
    }

    /// <summary>
    /// The child named "Controller Selector" must exist, or the first lookup throws. In
    /// disconnected mode standard input stays ignored until CheckSelectionComplete turns it back
    /// on.
    /// </summary>
    private void Start() {
        if (!this.initialised) {
            this.initialised = true;

            controllerSelector = transform.Find("Controller Selector").gameObject;
            var playerSelectorTransform = transform.Find("Player Selector");
            if (playerSelectorTransform != null) {
                playerSelector = playerSelectorTransform.gameObject;
            }

            playerOne = new ControllerDisplayBox(controllerSelector.transform.Find("Player One Controller"));
            playerTwo = new ControllerDisplayBox(controllerSelector.transform.Find("Player Two Controller"));
            singlePlayer = new ControllerDisplayBox(controllerSelector.transform.Find("Single Player Controller"));

            if (DisconnectedControllerMode) {
                InputHandler.SetIgnoreStandardInput(true);
            }
            else {
                twoPlayer = playerSelector.transform.Find("Two Player").GetComponent<Button>();
                onePlayer = playerSelector.transform.Find("One Player").GetComponent<Button>();

                // Builds a private mapping where the Y or B button on "Gamepad 0" fires a "Back"
                // action, which ReceiveInput handles.
                this.controlMapping = new ControlMapping(string.Empty);
                this.controlMapping.ActionTriggeredEvent.AddListener(this.ReceiveInput);
                var source = InputHandler.FindInputSource("Gamepad 0");
                var buttonInput = InputHandler.FindInputMethod("Gamepad 0", "Y");
                var input2 = InputHandler.FindInputMethod("Gamepad 0", "B");
                var back = new ControlAction("Back", InputMethodType.Button);
                controlMapping.AddAction(back);
                controlMapping.AddInputAssignment(back, new DirectInputAssignment(source, buttonInput));
                controlMapping.AddInputAssignment(back, new DirectInputAssignment(source, input2));
            }
        }
    }

    /// <summary>
    /// Resets all three panels to empty and not ready, and shows the prompt for the chosen mode. It
    /// then starts bumper listening; this can run again mid-selection when a press forces a mode
    /// switch.
    /// </summary>
    private void ActivateControllerSelector(bool singlePlayerMode) {
        Debug.Log("Controller selector activated");
        this.controllerSelectorModeActive = true;
        InputHandler.ToggleSwitchIgnoreRemapping(true);
        if (!DisconnectedControllerMode) {
            twoPlayer.onClick.RemoveAllListeners();
            onePlayer.onClick.RemoveAllListeners();

            playerSelector.SetActive(false);
        }

        controllerSelector.SetActive(true);
        this.singlePlayerMode = singlePlayerMode;

        SwitchControllerManager.SetSinglePlayerMode(singlePlayerMode);
        playerOne.SetVisible(!singlePlayerMode);
        playerTwo.SetVisible(!singlePlayerMode);
        singlePlayer.SetVisible(singlePlayerMode);
        playerOne.SetControllerImage(null);
        playerTwo.SetControllerImage(null);
        singlePlayer.SetControllerImage(null);

        playerOne.SetReady(false);
        playerTwo.SetReady(false);
        singlePlayer.SetReady(false);

        playerOne.ShowReadyText(false);
        playerTwo.ShowReadyText(false);

        playerOne.ShowErrorCross(false);
        playerTwo.ShowErrorCross(false);
        singlePlayer.ShowReadyText(false);

        UpdateBackButtonPrompt();

        if (singlePlayerMode && this.singlePlayerControllerPrompt != null) {
            this.singlePlayerControllerPrompt.SetActive(true);
            this.singlePlayerControllerPrompt.GetComponent<SwitchControllerPrompt>().SetSinglePlayer(true);
        }
        else if (this.twoPlayerControllerPrompt != null) {
            this.twoPlayerControllerPrompt.SetActive(true);
            this.twoPlayerControllerPrompt.GetComponent<SwitchControllerPrompt>().SetSinglePlayer(false);
        }

        // Each press reports a controller id, a second id when two joycons are used together, and
        // the style. The callback returns whether the whole selection has now completed.
        SwitchControllerManager.ActivateBumperListeningMode((id, id2, style) => {
            UpdateSelectedController(id, id2, style);
            return CheckSelectionComplete();
        });
    }

    private void UpdateSelectedController(nn.hid.NpadId id, nn.hid.NpadId? id2, nn.hid.NpadStyle style) {
        if (Debug.isDebugBuild) {
            Debug.Log("update selected controller called, id: " + id + ", id2: " + (id2.HasValue ? id2.Value.ToString() : "null") + ", style: " + style);
        }
        if (this.singlePlayerMode) {
            UpdateSinglePlayerController(id, id2, style);
        }
        else {
            UpdateMultiPlayerController(id, id2, style);
        }
    }

    /// <summary>
    /// A lone left or right joycon is rejected here. In disconnected mode the screen switches to
    /// two-player layout and the joycon goes to player one instead. Either way the single panel
    /// shows a cross and a dual-joycon image with the other half missing.
    /// </summary>
    private void UpdateSinglePlayerController(nn.hid.NpadId id, nn.hid.NpadId? id2, nn.hid.NpadStyle style) {
        if ((style == nn.hid.NpadStyle.JoyLeft || style == nn.hid.NpadStyle.JoyRight) && !id2.HasValue) { // single player joycon mode select
            if (DisconnectedControllerMode) {
                this.ActivateControllerSelector(false); // switch to two controllers

                SetControllerImage(playerOne, style);
                playerOne.ShowReadyText(true);
                RemovePendingDuelJoycon(true);
                RemovePendingDuelJoycon(false);
                AddConfirmationListener(id, id2, style, playerOne, true);
                InputHandler.PlayerOneSwitchInputSource.SetNPadId(id);
            }

            if (style == nn.hid.NpadStyle.JoyLeft) {
                singlePlayer.ShowErrorCross(true);
                singlePlayer.SetControllerImage(duelJoyConMissingRight);
            }
            else if (style == nn.hid.NpadStyle.JoyRight) {
                singlePlayer.ShowErrorCross(true);
                singlePlayer.SetControllerImage(duelJoyConMissingLeft);
            }
        }
        else {
            // A JoyDual press must carry both joycon ids; otherwise this throws.
            if (style == nn.hid.NpadStyle.JoyDual && !id2.HasValue) {
                throw new System.InvalidOperationException("NpadStyle is JoyDuel but second id is not specified");
            }

            SetControllerImage(singlePlayer, style);
            singlePlayer.SetErrorText(string.Empty);
            singlePlayer.ShowErrorCross(false);
            singlePlayer.ShowReadyText(true);
            AddConfirmationListener(id, id2, style, singlePlayer, true);
            // Both input sources point at the same NpadId, so one controller drives both player
            // slots.
            InputHandler.PlayerOneSwitchInputSource.SetNPadId(id);
            InputHandler.PlayerTwoSwitchInputSource.SetNPadId(id);
            UpdateBackButtonPrompt();
        }
    }

    /// <summary>
    /// Handheld cannot serve two players. In disconnected mode the screen switches to single-player
    /// and the handheld is assigned there. Otherwise the first unselected panel shows the handheld
    /// at half opacity with a cross. At opacity 0.5 Selected stays false, so that panel can still
    /// be filled.
    /// </summary>
    private void UpdateMultiPlayerController(nn.hid.NpadId id, nn.hid.NpadId? id2, nn.hid.NpadStyle style) {
        if (style == nn.hid.NpadStyle.Handheld) {
            if (DisconnectedControllerMode) {
                this.ActivateControllerSelector(true); // switch to single controller

                SetControllerImage(singlePlayer, nn.hid.NpadStyle.Handheld);
                RemovePendingDuelJoycon(true);
                RemovePendingDuelJoycon(false);
                singlePlayer.ShowReadyText(true);
                AddConfirmationListener(id, id2, style, singlePlayer, true);
                InputHandler.PlayerOneSwitchInputSource.SetNPadId(id);
                InputHandler.PlayerTwoSwitchInputSource.SetNPadId(id);
            }
            else {
                if (!this.playerOne.Selected) {
                    playerOne.ShowErrorCross(true);
                    playerOne.SetControllerImage(handheld, 0.5f);
                }
                else {
                    playerTwo.ShowErrorCross(true);
                    playerTwo.SetControllerImage(handheld, 0.5f);
                }
            }
        }
        else if (this.CanSelectPlayerOneMultiController(id, style)) {
            playerOne.SetErrorText(string.Empty);
            playerOne.ShowErrorCross(false);
            SetControllerImage(playerOne, style);
            // Player one's own old pair is dropped first, so any pending entry left afterwards
            // belongs to player two.
            RemovePendingDuelJoycon(true);
            var p2id = InputHandler.PlayerTwoSwitchInputSource.NpadId;
            var p2Style = InputHandler.PlayerTwoSwitchInputSource.Style;
            // If player one takes a joycon pair that overlaps player two's pending pair, or player
            // two's single joycon, player two's selection is cleared. Example: player two holds
            // left joycon 1, and player one presses on joycons 1 and 2, so p2id == id and player
            // two is reset.
            if (playerTwo.Selected && style == nn.hid.NpadStyle.JoyDual) {
                if (PartOfPendingDuelJoycon(id) ||
                    PartOfPendingDuelJoycon(id2.Value) ||
                    ((p2Style == nn.hid.NpadStyle.JoyLeft || p2Style == nn.hid.NpadStyle.JoyRight) && (p2id == id || p2id == id2.Value))) {

                    RemovePendingDuelJoycon(false);
                    playerTwo.SetReady(false);
                    playerTwo.ShowReadyText(false);
                    playerTwo.SetControllerImage(null);
                }
            }
            playerOne.ShowReadyText(true);

            AddConfirmationListener(id, id2, style, playerOne, true);

            InputHandler.PlayerOneSwitchInputSource.SetNPadId(id);

            // A single joycon still listed in a pending pair must be player two's, so player two
            // loses that selection.
            if (style == nn.hid.NpadStyle.JoyLeft || style == nn.hid.NpadStyle.JoyRight) {
                if (PartOfPendingDuelJoycon(id)) {
                    playerTwo.SetReady(false);
                    playerTwo.ShowReadyText(false);
                    playerTwo.SetControllerImage(null);
                }
            }
            UpdateBackButtonPrompt();
        }
        else if (this.CanSelectPlayerTwoMultiController(id, style)) {
            playerTwo.SetErrorText(string.Empty);
            playerTwo.ShowErrorCross(false);
            SetControllerImage(playerTwo, style);
            RemovePendingDuelJoycon(false);
            var p1id = InputHandler.PlayerOneSwitchInputSource.NpadId;
            var p1Style = InputHandler.PlayerOneSwitchInputSource.Style;
            if (playerOne.Selected && style == nn.hid.NpadStyle.JoyDual) {
                if (PartOfPendingDuelJoycon(id) ||
                    PartOfPendingDuelJoycon(id2.Value) ||
                    ((p1Style == nn.hid.NpadStyle.JoyLeft || p1Style == nn.hid.NpadStyle.JoyRight) && (p1id == id || p1id == id2.Value))) {
                    // Debug output listing the pending pairs and the ids tested when player one is
                    // cleared.
                    Debug.Log("player one selection cleared, pending joycons: " + pendingDuelJoycons.Select(p => "player one: " + p.playerOne + ", no1: " + p.no1 + ", no2: " + p.no2 + "\n").Aggregate(string.Empty, (a, b) => a + b) + "\n was testing for ids 1: " + id + ", 2: " + id2.Value);
                    Debug.Log("player one selection cleared, player one style: " + p1Style + ", player one id: " + p1id);
                    RemovePendingDuelJoycon(true);
                    playerOne.SetReady(false);
                    playerOne.ShowReadyText(false);
                    playerOne.SetControllerImage(null);
                }
            }
            playerTwo.ShowReadyText(true);

            AddConfirmationListener(id, id2, style, playerTwo, false);

            InputHandler.PlayerTwoSwitchInputSource.SetNPadId(id);
            if (style == nn.hid.NpadStyle.JoyLeft || style == nn.hid.NpadStyle.JoyRight) {
                if (PartOfPendingDuelJoycon(id)) {
                    playerOne.SetReady(false);
                    playerOne.ShowReadyText(false);
                    playerOne.SetControllerImage(null);
                }
            }
            UpdateBackButtonPrompt();
        }
    }

    /// <summary>
    /// The back prompt is hidden as soon as any relevant panel holds a controller.
    /// </summary>
    private void UpdateBackButtonPrompt() {
        if (backPrompt != null) {
            if (this.singlePlayerMode) {
                this.backPrompt.SetActive(!singlePlayer.Selected);
            }
            else {
                this.backPrompt.SetActive(!this.playerOne.Selected && !this.playerTwo.Selected);
            }
        }
    }

    /// <summary>
    /// Player one must be empty, and then one of three conditions must hold. Player two is empty,
    /// the id differs from player two's NpadId, or player two has no pending pair and this press is
    /// a JoyDual pair that may take over player two's single joycon.
    /// </summary>
    private bool CanSelectPlayerOneMultiController(nn.hid.NpadId id, nn.hid.NpadStyle style) {
        return !this.playerOne.Selected && (
            !this.playerTwo.Selected ||
            id != InputHandler.PlayerTwoSwitchInputSource.NpadId ||
            (this.playerTwo.Selected && !this.PlayerHasPendingDuelJoyCon(false) && style == nn.hid.NpadStyle.JoyDual)
            );
    }
    /// <summary>
    /// Same rule as for player one, with the players swapped.
    /// </summary>
    private bool CanSelectPlayerTwoMultiController(nn.hid.NpadId id, nn.hid.NpadStyle style) {
        return !this.playerTwo.Selected && (
            !this.playerOne.Selected ||
            id != InputHandler.PlayerOneSwitchInputSource.NpadId ||
            (this.playerOne.Selected && !this.PlayerHasPendingDuelJoyCon(true) && style == nn.hid.NpadStyle.JoyDual));
    }

    /// <summary>
    /// Runs after every bumper press and every confirmation. When the needed panels are Ready it
    /// stops listening, clears pending pairs, hides this screen and opens the next menu. It
    /// refreshes any control display and button prompts, and sets wasCompleted so Deactivate
    /// becomes a no-op. UI input is paused for half a second first.
    /// </summary>
    private bool CheckSelectionComplete() {
        if (SelectionComplete()) {
            var uiInputManager = FindObjectOfType<UIInputManager>();
            uiInputManager.TemporarilyDisableInput(0.5f);
            SwitchControllerManager.ClearConfirmationListeners();
            SwitchControllerManager.DeactivateListeningMode();
            this.controllerSelectorModeActive = false;
            MergePendingJoyCons();
            this.gameObject.SetActive(false);
            if (this.background != null) {
                this.background.SetActive(false);
            }
            if (nextMenu != null) {
                nextMenu.SetActive(true);
            }
            if (nextButton != null) {
                nextButton.Select();
                FindObjectOfType<EventSystem>().SetSelectedGameObject(nextButton.gameObject);
            }

            if (singlePlayerControllerPrompt != null) {
                this.singlePlayerControllerPrompt.SetActive(false);
            }
            if (twoPlayerControllerPrompt != null) {
                this.twoPlayerControllerPrompt.SetActive(false);
            }
            var controlDisplay = FindObjectOfType<SwitchControlDisplay>();
            if (controlDisplay != null) {
                controlDisplay.UpdateControls();
            }
            var buttonPromptsManager = FindObjectOfType<ButtonPromptsManager>();
            if (buttonPromptsManager != null) {
                buttonPromptsManager.UpdateButtonPrompts();
            }
            this.wasCompleted = true;
            InputHandler.ToggleSwitchIgnoreRemapping(false);
            InputHandler.SetAllowSwitchControllerPopup(true);
            // In disconnected mode the whole parent object is destroyed once standard input and
            // disconnect broadcasts are restored.
            if (this.DisconnectedControllerMode) {
                InputHandler.SetIgnoreStandardInput(false);
                InputHandler.PlayerOneSwitchInputSource.ResetDisconnectBroadcast();
                InputHandler.PlayerTwoSwitchInputSource.ResetDisconnectBroadcast();
                Destroy(this.transform.parent.gameObject);
            }
            return true;
        }
        else {
            return false;
        }
    }

    /// <summary>
    /// Single mode needs only the single panel Ready; two-player mode needs both player panels
    /// Ready.
    /// </summary>
    private bool SelectionComplete() {
        return (this.singlePlayerMode && this.singlePlayer.Ready) || (!this.singlePlayerMode && this.playerOne.Ready && this.playerTwo.Ready);
    }

    /// <summary>
    /// The pairs were already merged through SwitchControllerManager.MergeJoyCons when recorded, so
    /// only the bookkeeping list is cleared here.
    /// </summary>
    private void MergePendingJoyCons() {
        this.pendingDuelJoycons.Clear();
    }

    /// <summary>
    /// Wraps one player's panel and its child UI objects. Selected is read from the image state and
    /// Ready is tracked separately.
    /// </summary>
    private class ControllerDisplayBox {
        private static readonly Color backgroundColour = new Color(1, 1, 1, 0.5f);
        /// <summary>
        /// Background tint used while Ready; backgroundColour is used otherwise.
        /// </summary>
        private static readonly Color backgroundReadyColour = new Color32(189, 70, 251, 213);
        private GameObject panel;
        private GameObject info;
        private GameObject ready;
        UnityEngine.UI.Image image;
        UnityEngine.UI.Image background;
        UnityEngine.UI.Text error;
        UnityEngine.UI.Image errorCross;

        /// <summary>
        /// Expects children "Controller Panel/Image", "Ready", "Info" and "Error". "Info/Error" is
        /// optional, and the box starts empty and not ready.
        /// </summary>
        public ControllerDisplayBox(Transform parent) {
            this.panel = parent.gameObject;
            this.image = parent.Find("Controller Panel").Find("Image").GetComponent<UnityEngine.UI.Image>();
            this.ready = parent.Find("Ready").gameObject;
            this.info = parent.Find("Info").gameObject;
            this.error = parent.Find("Error").GetComponent<UnityEngine.UI.Text>();
            var errorCrossTransform = parent.Find("Info").Find("Error");
            if (errorCrossTransform != null) {
                this.errorCross = errorCrossTransform.GetComponent<UnityEngine.UI.Image>();
            }
            this.background = parent.Find("Controller Panel").GetComponent<UnityEngine.UI.Image>();
            this.SetControllerImage(null);
            this.SetErrorText(string.Empty);
            this.SetReady(false);
            this.ShowReadyText(false);
            this.ShowErrorCross(false);
        }

        public bool Ready { get; private set; }

        /// <summary>
        /// Derived from the image: it must be enabled, hold a sprite and have alpha exactly 1, so
        /// half-opacity error images do not count.
        /// </summary>
        public bool Selected {
            get {
                return this.image.enabled && this.image.sprite != null && this.image.color.a == 1;
            }
        }

        public void SetVisible(bool visible) {
            this.panel.SetActive(visible);
        }

        /// <summary>
        /// A null sprite hides the image and shows the info object. Any other sprite hides info and
        /// sets the image alpha to opacity.
        /// </summary>
        public void SetControllerImage(Sprite sprite, float opacity = 1) {
            if (sprite == null) {
                this.image.enabled = false;
                this.info.SetActive(true);
            }
            else {
                this.info.SetActive(false);
                this.image.enabled = true;
                this.image.sprite = sprite;
                Color imageColor = this.image.color;
                imageColor.a = opacity;
                this.image.color = imageColor;
            }
        }

        /// <summary>
        /// Setting error text also clears Ready and hides the ready object.
        /// </summary>
        public void SetErrorText(string text) {
            if (this.error != null) {
                this.error.text = text;
            }
            this.SetReady(false);
            this.ShowReadyText(false);
        }

        public void ShowReadyText(bool show) {
            this.ready.SetActive(show);
        }

        /// <summary>
        /// The ready object is shown while not Ready, so callers that want it hidden follow
        /// SetReady(false) with ShowReadyText(false).
        /// </summary>
        public void SetReady(bool ready) {
            this.Ready = ready;
            this.background.color = ready ? backgroundReadyColour : backgroundColour;
            this.ShowReadyText(!ready);
        }

        public void ShowErrorCross(bool show) {
            if (this.errorCross != null) {
                this.errorCross.enabled = show;
            }

        }
    }

    /// <summary>
    /// One merged joycon pair and the player it was recorded for.
    /// </summary>
    private class PendingDuelJoycon {
        public bool playerOne;
        public nn.hid.NpadId no1;
        public nn.hid.NpadId no2;
    }

    /// <summary>
    /// Maps each known Npad style to its sprite; any other style clears the panel.
    /// </summary>
    private void SetControllerImage(ControllerDisplayBox box, nn.hid.NpadStyle style) {
        switch (style) {
            case nn.hid.NpadStyle.Handheld:
                box.SetControllerImage(handheld);
                break;
            case nn.hid.NpadStyle.FullKey:
                box.SetControllerImage(proController);
                break;
            case nn.hid.NpadStyle.JoyDual:
                box.SetControllerImage(duelJoyCon);
                break;
            case nn.hid.NpadStyle.JoyLeft:
                box.SetControllerImage(leftJoyCon);
                break;
            case nn.hid.NpadStyle.JoyRight:
                box.SetControllerImage(rightJoyCon);
                break;
            default:
                box.SetControllerImage(null);
                break;
        }
    }

    /// <summary>
    /// For a pair, it records a pending entry, merges the two joycons and registers the
    /// confirmation as one JoyDual controller under the first id.
    /// </summary>
    private void AddConfirmationListener(nn.hid.NpadId id, nn.hid.NpadId? id2, nn.hid.NpadStyle style, ControllerDisplayBox displaybox, bool playerOne) {
        if (id2.HasValue) {
            this.pendingDuelJoycons.Add(new PendingDuelJoycon() {
                playerOne = playerOne,
                no1 = id,
                no2 = id2.Value
            });
            style = nn.hid.NpadStyle.JoyDual;
            SwitchControllerManager.MergeJoyCons(id, id2.Value);
            id2 = null;
        }

        // The first positive confirmation marks the panel Ready and checks completion. A negative
        // one clears the panel and returns true, and a repeated positive returns false.
        SwitchControllerManager.AddConfirmationListener(id, id2, style, (confirm) => {
            if (!displaybox.Ready && confirm != false) {
                displaybox.SetReady(true);
                CheckSelectionComplete();
                return false;
            }
            else if (!confirm) {
                displaybox.SetReady(false);
                displaybox.ShowReadyText(false);
                displaybox.SetControllerImage(null);
                if (id2.HasValue) {
                    RemovePendingDuelJoycon(playerOne);
                }
                return true;
            }
            else {
                return false;
            }
        }, playerOne);
    }

    /// <summary>
    /// True when id is either joycon of any recorded pair, whichever player it belongs to.
    /// </summary>
    private bool PartOfPendingDuelJoycon(nn.hid.NpadId id) {
        foreach (var pending in this.pendingDuelJoycons) {
            if (pending.no1 == id || pending.no2 == id) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when at least one pending pair is tagged with the given player.
    /// </summary>
    private bool PlayerHasPendingDuelJoyCon(bool playerOne) {
        foreach (var pending in this.pendingDuelJoycons) {
            if (pending.playerOne == playerOne) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Removes only the first matching entry. The break is needed because changing the list inside
    /// foreach would throw on the next step.
    /// </summary>
    private void RemovePendingDuelJoycon(bool playerOne) {
        foreach (var pending in this.pendingDuelJoycons) {
            if (pending.playerOne == playerOne) {
                this.pendingDuelJoycons.Remove(pending);
                break;
            }
        }
    }

    /// <summary>
    /// Reacts only to the press edge of Back (0 to 1) while listening for controllers. Deactivate
    /// restores the saved NpadIds, and Activate then returns to the player-count choice, or
    /// restarts listening in disconnected mode.
    /// </summary>
    private void ReceiveInput(object data) {
        var d = (ControlMapping.ActionTriggeredEventArguments)data;
        if (d.ActionTriggered.Name == "Back" && d.OldValue == 0 && d.NewValue == 1 && this.controllerSelectorModeActive) {
            this.Deactivate();
            this.Activate();
        }
    }

    /// <summary>
    /// Removes the Back mapping created in Start; it exists only outside disconnected mode.
    /// </summary>
    private void OnDestroy() {
        if (this.controlMapping != null) {
            this.controlMapping.Deregister();
        }
    }
}
