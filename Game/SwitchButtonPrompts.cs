/*
 * Shows button-prompt sprites for each configured action and cycles a highlight across them. Start
 * caches each action's renderers and title text, fades everything, then picks sprites once through
 * UpdatePrompt; on Switch, sprites come from the controller style and remapping, and elsewhere
 * from each player's keyboard or gamepad. Update then focuses one action per second in list order.
 * When every action has been focused, it fades them all together and starts again. The children
 * looked up by name ("Text", "Single", "Double", "Sprite1", "Sprite2") must exist under each
 * action's child object.
 */
using nn.hid;
using DaltaFen.Extensions;
using DaltaFen.Helper;
using System.Collections.Generic;
using UnityEngine;

public class SwitchButtonPrompts : MonoBehaviour
{
    [System.Serializable]
    private struct Action
    {
        public string Name;
        public Sprite SinglePlayer;
        public Sprite PlayerOneKeyboard;
        public Sprite PlayerTwoKeyboard;
        public Sprite Xbox;
        public Sprite Playstation;
    }

    private const float TransitionTime = 0.5f;
    
    private const float TransitionWaitTime = 1f;
    
    private const float FadedOpacity = 0.3f;

    [SerializeField]
    private List<Action> actions;

    private float lastUpdateTime;
    
    /// <summary>
    /// Action is a struct used as the dictionary key, so keys compare by field values. Two list
    /// entries with identical fields share one key, and the later entry overwrites the earlier one.
    /// </summary>
    private Dictionary<Action, SpriteRenderer[]> actionSpriteRenderers = new Dictionary<Action, SpriteRenderer[]>();
    
    private Dictionary<Action, TextMesh> actionTextTitles = new Dictionary<Action, TextMesh>();
    
    /// <summary>
    /// Index of the next action to focus. Reaching actions.Count triggers the fade-out and reset in
    /// Update.
    /// </summary>
    private int currentActionIndex;

    private SwitchControlPrompts controlPrompts;

    private const float zoomScale = 1.3f;

    /// <summary>
    /// Re-selects sprites for every action. Start calls it once, so any later input change needs
    /// another call.
    /// </summary>
    public void UpdatePrompt()
    {
        foreach (Action action in actions)
        {
            UpdateAction(action);
        }

        return;
    }
    
    private void UpdateAction(Action action)
    {
        if (Application.platform == RuntimePlatform.Switch)
        {
            UpdateActionSwitch(action);
        }
        else
        {
            UpdateActionStandalone(action);
        }
    }
    
    private void UpdateActionSwitch(Action action)
    {
        Transform actionObj = transform.Find(action.Name);
        {
            if (actionObj == null)
            {
                Debug.LogError("Couldn't find switch button prompt action for '" + action.Name + "'");
                return;
            }
        }
        GameObject buttonSingle = actionObj.Find("Single").gameObject;
        GameObject buttonDouble = actionObj.Find("Double").gameObject;
        
        // In single-player mode, one sprite is shown through the custom prompt shader, which
        // receives both player colours and the sprite's pixel size.
        if (SwitchControllerManager.SinglePlayer)
        {
            buttonDouble.SetActive(false);
            buttonSingle.SetActive(true);
            SpriteRenderer switchRenderer = buttonSingle.GetComponentInChildren<SpriteRenderer>();
            switchRenderer.sprite = action.SinglePlayer;
            // When Start created a new material for this renderer, these sharedMaterial writes
            // land on that per-action material.
            switchRenderer.sharedMaterial.SetColor("_Player1Color", PlayerInfo.Instance.PlayerOneData.GraphicsData.CharacterData.Colour);
            switchRenderer.sharedMaterial.SetColor("_Player2Color", PlayerInfo.Instance.PlayerTwoData.GraphicsData.CharacterData.Colour);
            switchRenderer.sharedMaterial.SetFloat("_Width", switchRenderer.sprite.rect.width);
            switchRenderer.sharedMaterial.SetFloat("_Height", switchRenderer.sprite.rect.height);
        }
        else
        {
            Sprite playerOneSprite;
            Sprite playerTwoSprite;
            GetPlayerSprites(action, out playerOneSprite, out playerTwoSprite);
            
            // If either sprite is missing, each missing one is logged and the method returns,
            // leaving the previous Single/Double state shown.
            if (playerOneSprite == null || playerTwoSprite == null)
            {
                if (playerOneSprite == null)
                {
                    Debug.LogError("Null sprite for player one for action " + action.Name);
                }

                if (playerTwoSprite == null)
                {
                    Debug.LogError("Null sprite for player two for action " + action.Name);
                }

                return;
            }
            
            // Different sprites show a Double pair tinted per player. A shared sprite collapses
            // into one Single prompt with white shader colours.
            if (playerOneSprite != playerTwoSprite)
            {
                buttonSingle.SetActive(false);
                buttonDouble.SetActive(true);

                SpriteRenderer spriteRendererOne = buttonDouble.transform.Find("Sprite1").GetComponent<SpriteRenderer>();
                SpriteRenderer spriteRendererTwo = buttonDouble.transform.Find("Sprite2").GetComponent<SpriteRenderer>();
                spriteRendererOne.sprite = playerOneSprite;
                spriteRendererTwo.sprite = playerTwoSprite;
                spriteRendererOne.color = PlayerInfo.Instance.PlayerOneData.GraphicsData.CharacterData.Colour;
                spriteRendererTwo.color = PlayerInfo.Instance.PlayerTwoData.GraphicsData.CharacterData.Colour;
            }
            else
            {
                buttonSingle.SetActive(true);
                buttonDouble.SetActive(false);

                SpriteRenderer switchRenderer = buttonSingle.GetComponentInChildren<SpriteRenderer>();
                switchRenderer.sprite = playerOneSprite;
                switchRenderer.sharedMaterial.SetColor("_Player1Color", Color.white);
                switchRenderer.sharedMaterial.SetColor("_Player2Color", Color.white);
                switchRenderer.sharedMaterial.SetFloat("_Width", switchRenderer.sprite.rect.width);
                switchRenderer.sharedMaterial.SetFloat("_Height", switchRenderer.sprite.rect.height);
            }
        }
    }

    private void GetPlayerSprites(Action action, out Sprite playerOneSprite, out Sprite playerTwoSprite)
    {
        playerOneSprite = GetPlayerSprite(action, InputHandler.PlayerOneSwitchInputSource);
        playerTwoSprite = GetPlayerSprite(action, InputHandler.PlayerTwoSwitchInputSource);
    }

    private Sprite GetPlayerSprite(Action action, SwitchControllerInputSource controller)
    {
        // Only the JoyRight and JoyLeft styles count as a single Joy-Con. Every other style goes
        // to the full-controller branch.
        bool isJoyCon = controller.Style == NpadStyle.JoyRight || controller.Style == NpadStyle.JoyLeft;
        if (isJoyCon)
        {
            // Normal uses the default set. Any other value selects an alternate scheme keyed by
            // that remapping.
            if (controller.TwoPlayerJoyConRemapping == SwitchRemappingTwoPlayerJoycon.Normal)
            {
                var joyConControlSet = controlPrompts.JoyConControls;
                return joyConControlSet.GetSprite(action.Name);
            }
            else
            {
                var joyConControlSet = controlPrompts.GetAltJoyConScheme(controller.TwoPlayerJoyConRemapping);
                return joyConControlSet.GetSprite(action.Name);
            }
        }
        else //full controller
        {
            // RightStickJump reuses the single-player control set. Every other full remapping asks
            // for an alternate scheme.
            if (controller.TwoPlayerFullRemapping == SwitchRemappingTwoPlayerFull.RightStickJump)
            {
                var fullControlSet = controlPrompts.SinglePlayerOneBlobControls;
                return fullControlSet.GetSprite(action.Name);
            }
            else
            {
                var fullControlSet = controlPrompts.GetAltFullScheme(controller.TwoPlayerFullRemapping);
                return fullControlSet.GetSprite(action.Name);
            }
        }
    }
    
    private void UpdateActionStandalone(Action action)
    {
        Transform actionObj = transform.Find(action.Name);

        if (actionObj == null)
        {
            Debug.LogError("Couldn't find switch button prompt action for '" + action.Name + "'");
            return;
        }

        GameObject buttonSingle = actionObj.Find("Single").gameObject;
        GameObject buttonDouble = actionObj.Find("Double").gameObject;
        
        Sprite playerOneSprite;
        // A keyboard input source, or a source with no device, falls back to that player's
        // keyboard sprite.
        if (PlayerInfo.Instance.PlayerOneData.MovementData.CurrentInputSource == InputSourceType.Keyboard
        || InputHandler.PlayerOneInputSource.InputDevice == null)
        {
            playerOneSprite = action.PlayerOneKeyboard;
        }
        else
        {
            // Gamepads whose lowercased name contains "playstation" get the PlayStation sprite,
            // and all others get the Xbox sprite. For example, two Xbox pads resolve to the same
            // sprite and collapse into the Single prompt below.
            if (InputHandler.PlayerOneInputSource.InputDevice.Name.ToLower().Contains("playstation"))
            {
                playerOneSprite = action.Playstation;
            }
            else
            {
                playerOneSprite = action.Xbox;
            }
        }
        
        Sprite playerTwoSprite;
        if (PlayerInfo.Instance.PlayerTwoData.MovementData.CurrentInputSource == InputSourceType.Keyboard
        || InputHandler.PlayerTwoInputSource.InputDevice == null)
        {
            playerTwoSprite = action.PlayerTwoKeyboard;
        }
        else
        {
            if (InputHandler.PlayerTwoInputSource.InputDevice.Name.ToLower().Contains("playstation"))
            {
                playerTwoSprite = action.Playstation;
            }
            else
            {
                playerTwoSprite = action.Xbox;
            }
        }
        
        // Unlike the Switch path, no player tint is applied here.
        if (playerOneSprite != playerTwoSprite)
        {
            buttonSingle.SetActive(false);
            buttonDouble.SetActive(true);
            
            SpriteRenderer spriteRendererOne = buttonDouble.transform.Find("Sprite1").GetComponent<SpriteRenderer>();
            SpriteRenderer spriteRendererTwo = buttonDouble.transform.Find("Sprite2").GetComponent<SpriteRenderer>();
            spriteRendererOne.sprite = playerOneSprite;
            spriteRendererTwo.sprite = playerTwoSprite;
        }
        else
        {
            buttonSingle.SetActive(true);
            buttonDouble.SetActive(false);
            
            SpriteRenderer singleRenderer = buttonSingle.GetComponentInChildren<SpriteRenderer>();
            singleRenderer.sprite = playerOneSprite;
        }
    }

    // Use this for initialization
    private void Start()
    {
        controlPrompts = SwitchControlPrompts.Instance;

        foreach (Action action in actions)
        {
            // Requires a "Text" child with a TextMesh. A missing action child throws here rather
            // than being logged as in UpdateAction.
            actionTextTitles[action] = transform.Find(action.Name).Find("Text").GetComponent<TextMesh>();

            // A missing Single holder is created with a plain SpriteRenderer at 0.6 scale. An
            // existing one gets a fresh material using the prompt shader.
            if (transform.Find(action.Name).Find("Single") == null)
            {
                GameObject singleController = new GameObject("Single");
                singleController.transform.parent = transform.Find(action.Name);
                singleController.transform.localPosition = Vector3.zero;
                singleController.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);

                SpriteRenderer sr = singleController.AddComponent<SpriteRenderer>();
                sr.sortingLayerName = "UI";
            }
            else
            {
                var switchRenderer = transform.Find(action.Name).Find("Single").GetComponentInChildren<SpriteRenderer>();
                switchRenderer.material = new Material(Shader.Find("Custom/SwitchControllerPrompt"));
            }

            //Store sprite renderers for later when making a transition
            actionSpriteRenderers[action] = transform.Find(action.Name).GetComponentsInChildren<SpriteRenderer>();
        }
        
        // Starts every action faded and unscaled with no animation, before the first timed focus.
        UnfocusAllActions(true);
        
        {
            var cullGameObjectDistance = GetComponent<CullGameobjectDistance>();
            if (cullGameObjectDistance == null)
            {
                gameObject.AddComponent<CullGameobjectDistance>();
            }
            // Picks the initial sprites once the renderers and materials are prepared.
            UpdatePrompt();
        }
    }
    
    private void Update()
    {
        //Logic for automatically transitioning current focus
        if (Time.time - lastUpdateTime > TransitionWaitTime)
        {
            lastUpdateTime = Time.time;
            if (currentActionIndex >= actions.Count)
            {
                currentActionIndex = 0;
                UnfocusAllActions();
            }
            else
            {
                TransitionActionFocus(actions[currentActionIndex++], true);
            }
        }
    }
    
    private void UnfocusAllActions(bool immediate = false)
    {
        foreach (Action action in actions)
        {
            TransitionActionFocus(action, false, immediate);
        }
    }
    
    /// <summary>
    /// Moves an action between faded (alpha 0.3, scale 1) and focused (alpha 1, scale 1.3). Only
    /// alpha changes, so player tints set on renderers are kept.
    /// </summary>
    private void TransitionActionFocus(Action action, bool inFocus, bool immediate = false)
    {
        Transform actionObj = transform.Find(action.Name);
        SpriteRenderer[] spriteRenderers = actionSpriteRenderers[action];
        TextMesh textMesh = actionTextTitles[action];

        if (immediate)
        {
            float endOpacity = !inFocus ? FadedOpacity : 1f;
            for (int i = 0; i < spriteRenderers.Length; i++)
            {
                Color newColour = spriteRenderers[i].color;
                newColour.a = endOpacity;
                spriteRenderers[i].color = newColour;
            }
            
            Color textColour = textMesh.color;
            textColour.a = endOpacity;
            textMesh.color = textColour;

            float startScale = !inFocus ? 1f : 1.3f;
            actionObj.SetScale(startScale);
        }
        else
        {
            // Animates over TransitionTime using the progress value passed to the callback.
            CoroutineUtilities.TransitionCallback(TransitionTime, delegate (float f)
            {
                if (!inFocus)
                {
                    // Reversing progress makes an unfocus run from focused back to faded along the
                    // same curves.
                    f = 1f - f;
                }
                
                // Opacity eases between FadedOpacity and 1, while the scale eases separately
                // between 1 and 1.3.
                float nowOpacity = Mathfx.Hermite(FadedOpacity, 1f, f);
                
                for (int i = 0; i < spriteRenderers.Length; i++)
                {
                    Color newColour = spriteRenderers[i].color;
                    newColour.a = nowOpacity;
                    spriteRenderers[i].color = newColour;
                }

                Color textColour = textMesh.color;
                textColour.a = nowOpacity;
                textMesh.color = textColour;
                
                float nowScale = Mathfx.Sinerp(1f, 1.3f, f);
                actionObj.SetScale(nowScale);
            });
        }
    }

    private void OnDestroy()
    {
    }
}
