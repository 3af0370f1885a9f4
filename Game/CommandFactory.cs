/*
 * Turns one player's input into movement commands. Each physics step, FixedUpdate picks a
 * continuous move command from the player's state, and ControlMapping action events routed to
 * ReceiveInput pick discrete commands on button edges. Every chosen type goes through
 * HandleCommand, which borrows an instance from a recycler, lets CommandHandler check CanExecute
 * before Execute, and hands it back. Both paths are skipped while PlayerInputDisabled is set; the
 * end-of-level thumbs-up is the one command issued only in that state.
 */
using UnityEngine;

public class CommandFactory
{
    private CommandHandler commandHandler;
    private PlayerData playerData;
    /// <summary>
    /// Looked up once at construction; null when the scene has none, which turns off the
    /// end-of-level branch in FixedUpdate.
    /// </summary>
    private EndLevelSlingshotCup endSlingshotCup;

    private ControlMapping controlMapping;

    /// <summary>
    /// Static, so every CommandFactory draws from one recycler; HandleCommand releases each
    /// instance before returning.
    /// </summary>
    private static MovementCommandRecycler commandRecycler = new MovementCommandRecycler();

    public CommandFactory(PlayerData playerData, ControlMapping controlMapping)
    {
        this.playerData = playerData;
        this.controlMapping = controlMapping;
        commandHandler = new CommandHandler(playerData);
        // ReceiveInput is subscribed here, and nothing in this class removes the listener.
        controlMapping.ActionTriggeredEvent.AddListener(ReceiveInput);

        endSlingshotCup = Object.FindObjectOfType<EndLevelSlingshotCup>();
    }

    public void FixedUpdate()
    {
        if (!playerData.MovementData.PlayerInputDisabled)
        {
            // 0.05 is a dead zone on stick magnitude; movement is also suppressed while stuck,
            // when the fling handles input, and while merging is locked for both players.
            if (playerData.MovementData.ThumbDirection.magnitude > 0.05f && !playerData.MovementData.StuckController.CurrentlyStuck 
                    && !PlayerInfo.Instance.MergeData.MergeLocked)
            {
                // The branches form a priority order: swinging first, then the merged water snake,
                // then land states (ground, float, air), then water states; at most one move
                // command runs per step.
                if (playerData.State.Swinging)
                {
                    // DuelSwingCommand derives from SwingCommand but overrides both CanExecute and
                    // Execute, so this choice applies entirely different forces.
                    if (playerData.State.DuelSwinging)
                    {
                        HandleCommand<DuelSwingCommand>();
                    }
                    else
                    {
                        HandleCommand<SwingCommand>();
                    }
                }
                else if (PlayerInfo.Instance.MergedWaterController.WaterSnakeActive)
                {
                    HandleCommand<MergedWaterMoveCommand>();
                }
                else if (!playerData.State.InWater)
                {
                    if (playerData.State.OnGround)
                    {
                        HandleCommand<GroundMoveCommand>();
                    }
                    else if (playerData.State.Floating)
                    {
                        HandleCommand<FloatCommand>();
                    }
                    else
                    {
                        HandleCommand<AirMoveCommand>();
                    }
                }
                else
                {
                    if (playerData.State.OnGround)
                    {
                        HandleCommand<WaterGroundMoveCommand>();
                    }
                    else
                    {
                        HandleCommand<WaterAirMoveCommand>();
                    }
                }
            }
        }
        else if (endSlingshotCup != null && endSlingshotCup.LevelComplete)
        {
            // Reached only while input is disabled; once the cup reports completion, the thumbs-up
            // command is issued every physics step.
            HandleCommand<EndLevelThumbsUpCommand>();
        }
    }


    /// <summary>
    /// The type argument only picks the command; its CanExecute can still refuse it, in which case
    /// nothing happens.
    /// </summary>
    private void HandleCommand<T>() where T : MovementCommand
    {
        var command = commandRecycler.GetNew<T>();
        commandHandler.HandleCommand(command);
        commandRecycler.Release(command);
    }

    /// <summary>
    /// Most actions react to edges, comparing OldValue with NewValue so a held button acts once on
    /// press (0 to 1) and once on release (1 to 0). The cast throws if the event carries any other
    /// payload type.
    /// </summary>
    private void ReceiveInput(object data)
    {
        var eventArgs = (ControlMapping.ActionTriggeredEventArguments)data;

        if (!playerData.MovementData.PlayerInputDisabled)
        {
            switch (eventArgs.ActionTriggered.Name)
            {
                case "Horizontal":
                case "Vertical":
                    // Keyboard fling: pressing a direction key while stuck aims, and a key release
                    // fires only once the combined thumb direction is below 0.1; releasing Left
                    // while Up is still held leaves magnitude about 1, so aiming continues.
                    if (playerData.MovementData.CurrentInputSource == InputSourceType.Keyboard 
                        && playerData.MovementData.StuckController.CurrentlyStuck)
                    {
                        if (eventArgs.NewValue != 0 && eventArgs.OldValue == 0)
                        {
                            HandleCommand<AimFlingCommand>();
                        }
                        else if (eventArgs.NewValue == 0 && eventArgs.OldValue != 0)
                        {
                            if (playerData.MovementData.ThumbDirection.magnitude < 0.1f)
                            {
                                HandleCommand<FireFlingCommand>();
                            }
                        }
                    }
                    break;
                case "Jump":
                    // On a controller, while stuck, the Jump button aims on press and fires on
                    // release instead of jumping; otherwise any event with NewValue 1 counts as a
                    // jump press.
                    if (playerData.MovementData.StuckController.CurrentlyStuck && playerData.MovementData.CurrentInputSource == InputSourceType.Controller)
                    {
                        if (eventArgs.NewValue == 0 && eventArgs.OldValue == 1f)
                        {
                            HandleCommand<FireFlingCommand>();
                        }
                        else if (eventArgs.NewValue == 1 && eventArgs.OldValue == 0)
                        {
                            HandleCommand<AimFlingCommand>();
                        }
                    }
                    else if (eventArgs.NewValue == 1)
                    {
                        // Jump variant priority: merged (water or land), then solo in water or at
                        // the water surface, then quicksand, then a plain solo jump.
                        if (PlayerInfo.Instance.PlayersMerged)
                        {
                            if (playerData.State.InWater)
                            {
                                HandleCommand<MergedWaterJumpCommand>();
                            }
                            else
                            {
                                HandleCommand<MergedJumpCommand>();
                            }
                        }
                        else if (playerData.State.InWater || playerData.MovementData.WaterzoneState.AtSurface)
                        {
                            HandleCommand<SoloWaterJumpCommand>();
                        }
                        else if (playerData.State.SinkingInQuicksand)
                        {
                            HandleCommand<SoloQuicksandJumpCommand>();
                        }
                        else
                        {
                            HandleCommand<SoloJumpCommand>();
                        }
                    }
                    break;
                case "Cancel":
                    if (eventArgs.NewValue == 1 && eventArgs.OldValue == 0)
                    {
                        HandleCommand<CancelFlingCommand>();
                    }
                    break;
                case "Merge":
                    if (eventArgs.OldValue == 0 && eventArgs.NewValue == 1)
                    {
                        // A press toggles: it breaks an existing chain or merge, otherwise it
                        // extends the arm; a release always asks to retract the arm.
                        if (playerData.MovementData.MergeController.ColliderChainActive || MergeController.PlayersCurrentlyMerged)
                        {
                            HandleCommand<BreakMergeChainCommand>();
                        }
                        else
                        {
                            HandleCommand<ExtendMergeArmCommand>();
                        }
                    }
                    else if (eventArgs.OldValue == 1 && eventArgs.NewValue == 0)
                    {
                        HandleCommand<RetractMergeArmCommand>();
                    }
                    break;
                case "Trampoline":
                    if (eventArgs.NewValue == 1)
                    {
                        if (playerData.State.InWater)
                        {
                            HandleCommand<ActivateWaterPinDropCommand>();
                        }
                        else
                        {
                            HandleCommand<ActivateTrampolineCommand>();
                        }
                    }
                    else
                    {
                        // Any value other than 1 is treated as a release, and both deactivate
                        // commands accept unconditionally, so the trampoline and the water pin
                        // drop are both told to deactivate whichever one was active.
                        HandleCommand<DeactivateTrampolineCommand>();
                        HandleCommand<DeactivateWaterPinDropCommand>();
                    }
                    break;
                case "ThumbsUp":
                    if (eventArgs.NewValue == 1 && eventArgs.OldValue == 0)
                    {
                        HandleCommand<ExtendThumbsUpCommand>();
                    }
                    else if (eventArgs.NewValue == 0 && eventArgs.OldValue == 1)
                    {
                        HandleCommand<RetractThumbsUpCommand>();
                    }
                    break;
                case "ThumbsDown":
                    if (eventArgs.NewValue == 1 && eventArgs.OldValue == 0)
                    {
                        HandleCommand<ExtendThumbsDownCommand>();
                    }
                    else if (eventArgs.NewValue == 0 && eventArgs.OldValue == 1)
                    {
                        HandleCommand<RetractThumbsDownCommand>();
                    }
                    break;
                case "ThumbsUpStick":
                    if (playerData.MovementData.CurrentInputSource == InputSourceType.Controller)
                    {
                        // The up stick extends above 0.5; otherwise a retract is issued whenever
                        // OldValue is at least 0, e.g. a move from 0.7 to 0.3 retracts.
                        if (eventArgs.NewValue > 0.5f)
                        {
                            HandleCommand<ExtendThumbsUpCommand>();
                        }
                        else if (eventArgs.OldValue >= 0f)
                        {
                            HandleCommand<RetractThumbsUpCommand>();
                        }
                    }
                    break;
                case "ThumbsDownStick":
                    if (playerData.MovementData.CurrentInputSource == InputSourceType.Controller)
                    {
                        // Negative-side counterpart: below -0.5 extends, otherwise a retract is
                        // issued when OldValue is negative, e.g. -0.8 to -0.2 retracts.
                        if (eventArgs.NewValue < -0.5f)
                        {
                            HandleCommand<ExtendThumbsDownCommand>();
                        }
                        else if (eventArgs.OldValue < 0f)
                        {
                            HandleCommand<RetractThumbsDownCommand>();
                        }
                    }
                    break;
            }
        }
    }
}
