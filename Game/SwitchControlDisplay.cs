/*
 * Shows the Switch controls prompt that matches the current controller setup. Start caches the
 * "Single Player Mode" and "Two Player Mode" children and the shared SwitchControlPrompts sprites,
 * tints child renderers with each player's character colour, then calls UpdateControls. OnEnable
 * also calls UpdateControls on each later activation. UpdateControls shows exactly one layout. In
 * single player it sets only the controller picture. In two player it picks a controller picture
 * and a control set for each player, from that player's input style and remapping, and writes them
 * onto the named children of P1 and P2.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Handles the information displayed on controls education prompts.
/// </summary>
public class SwitchControlDisplay : MonoBehaviour
{
    private GameObject singlePlayerMode;
    private GameObject twoPlayerMode;

    /// <summary>
    /// The "Controller" child of single player mode may have a SpriteRenderer, an Image or neither,
    /// so each is null-checked before use.
    /// </summary>
    private SpriteRenderer singlePlayerController;
    private Image singlePlayerControllerImg;

    private SwitchControlPrompts controlPrompts;
    /// <summary>
    /// False until Start runs, so UpdateControls returns early instead of using references that are
    /// still null.
    /// </summary>
    private bool init = false;

    /// <summary>
    /// True if either flag is set, so handheld mode alone shows the single player layout.
    /// </summary>
    public bool SinglePlayer => SwitchControllerManager.SinglePlayer || SwitchControllerManager.HandheldActive;

    /// <summary>
    /// Read fresh on each access, so each refresh sees the current style of both Switch input
    /// sources.
    /// </summary>
    private nn.hid.NpadStyle PlayerOneStyle => InputHandler.PlayerOneSwitchInputSource.Style;
    private nn.hid.NpadStyle PlayerTwoStyle => InputHandler.PlayerTwoSwitchInputSource.Style;

    public void UpdateControls()
    {
        // OnEnable calls this before Start on the first activation; Start calls it again.
        if (!init)
        {
            return;
        }
        singlePlayerMode.SetActive(SinglePlayer);
        twoPlayerMode.SetActive(!SinglePlayer);
        if (SinglePlayer)
        {
            // Player styles are not valid in single player mode (see GetControllerSprite).
            Sprite controller = SwitchControllerManager.HandheldActive ? controlPrompts.Handheld : controlPrompts.DuelJoycon;
            // The sprite is set on whichever component exists, so the prompt works whether the
            // child is drawn as a sprite or as a UI Image.
            if (singlePlayerController != null)
            {
                singlePlayerController.sprite = controller;
            }
            if (singlePlayerControllerImg != null)
            {
                singlePlayerControllerImg.sprite = controller;
            }
        }
        else
        {
            UpdateTwoPlayerControlsSprites();
        }
    }

    private void Start()
    {
        init = true;
        controlPrompts = SwitchControlPrompts.Instance;
        // transform.Find returns null for a missing child, so these lines throw unless the
        // hierarchy has these exact names.
        singlePlayerMode = transform.Find("Single Player Mode").gameObject;
        twoPlayerMode = transform.Find("Two Player Mode").gameObject;
        singlePlayerController = singlePlayerMode.transform.Find("Controller").GetComponent<SpriteRenderer>();
        singlePlayerControllerImg = singlePlayerMode.transform.Find("Controller").GetComponent<Image>();

        // Colouring reads PlayerInfo for both players, so PlayerInfo.Instance must already exist
        // when Start runs.
        InitSinglePlayerSpriteRenderers();
        InitTwoPlayerSpriteRenderers();
        UpdateControls();

        // In French, the trampoline label in both layouts drops to font size 53. A missing child
        // throws NullReferenceException, which is swallowed. If the first path fails, the second
        // assignment is skipped too.
        if (CustomQuality.Instance.Language == Language.French)
        {
            try
            {
                //shrink the size of the trampoline text in French
                transform.GetChild(1).GetChild(0).Find("Trampoline Text").GetComponent<TextMesh>().fontSize = 53;
                transform.GetChild(0).Find("Trampoline Text").GetComponent<TextMesh>().fontSize = 53;
            }
            catch (System.NullReferenceException)
            {

            }
        }
    }

    /// <summary>
    /// On the first enable this returns early because Start has not run yet. Later enables refresh
    /// the prompt.
    /// </summary>
    private void OnEnable()
    {
        UpdateControls();
    }

    private void OnDestroy()
    {
    }

    /// <summary>
    /// Runs once from Start. Later refreshes only swap the Controller sprite, which is excluded
    /// here, so these materials are never rebuilt.
    /// </summary>
    private void InitSinglePlayerSpriteRenderers()
    {
        //give every sprite renderer and image its own copy of the material, which holds its sprite's size.
        Material baseMaterial = new Material(Shader.Find("Custom/SwitchControllerPrompt"));
        // Both colours are set before the material is copied, so every child's copy gets them.
        baseMaterial.SetColor("_Player1Color", PlayerInfo.Instance.PlayerOneData.GraphicsData.CharacterData.Colour);
        baseMaterial.SetColor("_Player2Color", PlayerInfo.Instance.PlayerTwoData.GraphicsData.CharacterData.Colour);

        foreach (var renderer in singlePlayerMode.GetComponentsInChildren<SpriteRenderer>())
        {
            if (renderer.gameObject.name != "Controller")
            {
                // Each renderer needs its own copy because _Width and _Height differ per sprite; a
                // shared material would hold only the last sprite's size. For example, a 64 by 32
                // pixel sprite sets 64 and 32.
                renderer.material = new Material(baseMaterial);
                renderer.material.SetFloat("_Width", renderer.sprite.rect.width);
                renderer.material.SetFloat("_Height", renderer.sprite.rect.height);
            }
        }

        foreach (var image in singlePlayerMode.GetComponentsInChildren<Image>())
        {
            if (image.gameObject.name != "Controller")
            {
                image.material = new Material(baseMaterial);
                image.material.SetFloat("_Width", image.sprite.rect.width);
                image.material.SetFloat("_Height", image.sprite.rect.height);
            }
        }
    }

    /// <summary>
    /// Two player mode uses plain tints rather than per-sprite materials. Children under P1 take
    /// player one's colour and those under P2 take player two's. Children named Controller are
    /// skipped, and images named Button are skipped as well.
    /// </summary>
    private void InitTwoPlayerSpriteRenderers()
    {
        SetSpriteRendererColours(twoPlayerMode.transform.Find("P1").GetComponentsInChildren<SpriteRenderer>(),
            PlayerInfo.Instance.PlayerOneData.GraphicsData.CharacterData.Colour);
        SetSpriteRendererColours(twoPlayerMode.transform.Find("P2").GetComponentsInChildren<SpriteRenderer>(),
            PlayerInfo.Instance.PlayerTwoData.GraphicsData.CharacterData.Colour);

        SetImageRendererColours(twoPlayerMode.transform.Find("P1").GetComponentsInChildren<Image>().Where(i => i.gameObject.name != "Button").ToArray(),
            PlayerInfo.Instance.PlayerOneData.GraphicsData.CharacterData.Colour);
        SetImageRendererColours(twoPlayerMode.transform.Find("P2").GetComponentsInChildren<Image>().Where(i => i.gameObject.name != "Button").ToArray(),
            PlayerInfo.Instance.PlayerTwoData.GraphicsData.CharacterData.Colour);
    }

    private void SetSpriteRendererColours(SpriteRenderer[] renderers, Color colour)
    {
        foreach (var renderer in renderers)
        {
            if (renderer.gameObject.name != "Controller")
            {
                renderer.color = colour;
            }
        }
    }

    private void SetImageRendererColours(Image[] images, Color colour)
    {
        foreach (var image in images)
        {
            if (image.gameObject.name != "Controller")
            {
                image.color = colour;
            }
        }
    }

    /// <summary>
    /// Reached only when SinglePlayer is false. The controller picture comes from
    /// GetControllerSprite, and the Move, Jump, Trampoline and Merge pictures come from
    /// SetControlSet.
    /// </summary>
    private void UpdateTwoPlayerControlsSprites()
    {
        var playeroneImage = GetControllerSprite(PlayerOneStyle);
        var playerTwoImage = GetControllerSprite(PlayerTwoStyle);

        ChangePlayerSprite(true, "Controller", playeroneImage);
        ChangePlayerSprite(false, "Controller", playerTwoImage);

        SetControlSet(true, PlayerOneStyle);
        SetControlSet(false, PlayerTwoStyle);
    }

    private void SetControlSet(bool playerOne, nn.hid.NpadStyle style)
    {
        SwitchControlPrompts.ControlSet controls;

        if (SwitchControllerManager.SinglePlayer)
        {
            controls = controlPrompts.SinglePlayerOneBlobControls;
        }
        else
        {
            var source = playerOne ? InputHandler.PlayerOneSwitchInputSource : InputHandler.PlayerTwoSwitchInputSource;
            // A lone left or right Joy-Con uses a Joy-Con scheme, and any other style, FullKey
            // included, uses a full-controller scheme. In each case one remapping value maps to a
            // fixed set, and every other value asks the prompts for its alternate set.
            if (style == nn.hid.NpadStyle.JoyLeft || style == nn.hid.NpadStyle.JoyRight)
            {
                //if they have instructed us to show joycon pairs do so.
                if (source.TwoPlayerJoyConRemapping == SwitchRemappingTwoPlayerJoycon.Normal)
                {
                    controls = controlPrompts.JoyConControls;
                }
                else
                {
                    controls = controlPrompts.GetAltJoyConScheme(source.TwoPlayerJoyConRemapping);
                }
            }
            else
            {
                if (source.TwoPlayerFullRemapping == SwitchRemappingTwoPlayerFull.RightStickJump)
                {
                    controls = controlPrompts.SinglePlayerOneBlobControls;
                }
                else
                {
                    controls = controlPrompts.GetAltFullScheme(source.TwoPlayerFullRemapping);
                }
            }
        }
        //change sprites
        ChangePlayerSprite(playerOne, "Move", controls.Move);
        ChangePlayerSprite(playerOne, "Jump", controls.Jump);
        ChangePlayerSprite(playerOne, "Trampoline", controls.Trampoline);
        ChangePlayerSprite(playerOne, "Merge", controls.Merge);
    }

    /// <summary>
    /// Style is not valid when in single player mode, so do not use this method under these circumstances.
    /// </summary>
    /// <param name="style"></param>
    /// <returns></returns>
    private Sprite GetControllerSprite(nn.hid.NpadStyle style)
    {
        // Handheld mode takes precedence over the style. After that, JoyLeft, JoyRight and FullKey
        // each get their own picture, and any other style falls back to DuelJoycon.
        if (SwitchControllerManager.HandheldActive)
        {
            return controlPrompts.Handheld;
        }
        else if (style == nn.hid.NpadStyle.JoyLeft)
        {
            return controlPrompts.LeftJoycon;
        }
        else if (style == nn.hid.NpadStyle.JoyRight)
        {
            return controlPrompts.RightJoycon;
        }
        else if (style == nn.hid.NpadStyle.FullKey)
        {
            return controlPrompts.ProController;
        }
        else
        {
            return controlPrompts.DuelJoycon;
        }
    }

    /// <summary>
    /// Changes the player sprtie for the two player mode.
    /// </summary>
    /// <param name="playerOne">true for player one, false for player two.</param>
    /// <param name="name">the name of the child to edit, eg move, jump, trampoline, merge, controller.</param>
    /// <param name="sprite"></param>
    private void ChangePlayerSprite(bool playerOne, string name, Sprite sprite)
    {
        // A missing P1 or P2 child throws here, but a missing named child is ignored. The sprite
        // goes to a SpriteRenderer if one is present, otherwise to an Image, otherwise nowhere.
        var o = twoPlayerMode.transform.Find(playerOne ? "P1" : "P2").Find(name);
        if(o != null)
        {
            var spriteRenderer = o.GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                spriteRenderer.sprite = sprite;
            }
            else
            {
                var image = o.GetComponent<Image>();
                if (image != null)
                {
                    image.sprite = sprite;
                }
            }
        }
    }
}
