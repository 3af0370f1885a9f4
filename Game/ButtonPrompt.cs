/*
 * Picks a controller-specific icon for a prompt and shows it on whichever of a SpriteRenderer or
 * UI Image the object has. Start caches those components; in game levels it also builds a hidden
 * child renderer and a Switch material from both players' colours. UpdatePrompt is then called by
 * ButtonPromptsManager with the current prompt type and swaps sprites, materials and colours. When
 * two Switch players hold different controller styles, the child shows player two's icon and the
 * object shifts left. Update keeps the child's alpha matched to the main sprite so fades apply to
 * both.
 */
using UnityEngine;
using DaltaFen;
using DaltaFen.Helper;
using UnityEngine.UI;

public class ButtonPrompt : MonoBehaviour
{
    [SerializeField]
	private Sprite keyboard;
    [SerializeField]
    private Sprite xbox;
    [SerializeField]
    private Sprite playstation;
    [SerializeField]
    private Sprite SwitchFullKey;
    [SerializeField]
    private Sprite SwitchJoyCon;
    [SerializeField]
    private Sprite Switch1Player;
	[SerializeField]
	private bool playerOneOnly;
	public bool PlayerOneOnly
	{
		get
		{
			return playerOneOnly;
		}
	}
	[SerializeField]
	private bool playerTwoOnly;
	public bool PlayerTwoOnly
	{
		get
		{
			return playerTwoOnly;
		}
	}
	private SpriteRenderer sprite;
    private SpriteRenderer switchAltSprite;
    private Image image;
    private Material defaultSpriteMaterial;
    private Material switchSinglePlayerMaterial;
    private Vector2 startPos;

    /// <summary>
    /// The child sits at local x +5, and the parent is moved left by a quarter of this; with
    /// startPos.x = 10 the parent goes to 10 - 5/4 = 8.75.
    /// </summary>
    private const float SwitchAltButtonOffset = 5f;

	public void UpdatePrompt(ButtonPromptType type)
	{
        Sprite s;
        Sprite backupSprite = null;
		if (type == ButtonPromptType.Keyboard)
		{
			s = keyboard;
		}
		else if (type == ButtonPromptType.Playstation)
		{
			s = playstation;
		}
        else if (type == ButtonPromptType.Switch1Player)
        {
            s = Switch1Player;
        }
        else if(type == ButtonPromptType.Switch2Player)
        {
            // A single left or right Joy-Con counts as JoyCon; every other style is shown with the
            // full-key icon.
            nn.hid.NpadStyle p1Style = InputHandler.PlayerOneSwitchInputSource.Style;
            nn.hid.NpadStyle p2Style = InputHandler.PlayerTwoSwitchInputSource.Style;

            bool p1IsJoyCon = p1Style == nn.hid.NpadStyle.JoyRight || p1Style == nn.hid.NpadStyle.JoyLeft;
            bool p2IsJoyCon = p2Style == nn.hid.NpadStyle.JoyRight || p2Style == nn.hid.NpadStyle.JoyLeft;

            s = p1IsJoyCon ? SwitchJoyCon : SwitchFullKey;

            // A second icon is needed only when exactly one player uses a single Joy-Con; if both
            // match, s alone stands for both and backupSprite stays null.
            if(p1IsJoyCon != p2IsJoyCon)
            {
                backupSprite = p2IsJoyCon ? SwitchJoyCon : SwitchFullKey;
            }
        }
		else
		{
			s = xbox;
		}

		if (sprite != null)
		{
            sprite.sprite = s;

            //if we're playing with one player and in the game, use the proper shaders
            if (type == ButtonPromptType.Switch1Player && GameManager.IsGameLevel)
            {
                sprite.material = switchSinglePlayerMaterial;
                // The shader gets the pixel size of the sprite that was just assigned, so it
                // matches the new icon.
                sprite.sharedMaterial.SetFloat("_Width", sprite.sprite.rect.width);
                sprite.sharedMaterial.SetFloat("_Height", sprite.sprite.rect.height);
            }
            else
            {
                sprite.material = defaultSpriteMaterial;
            }

            // The colour is replaced wholesale below, so alpha is saved first and restored
            // afterwards to keep any fade value set elsewhere.
            float alpha = sprite.color.a;
            if (type == ButtonPromptType.Switch2Player && backupSprite != null)
            {
                // With mismatched Switch controllers the main icon takes player one's colour,
                // pairing with the player-two tint given to the child in Start.
                sprite.color = PlayerInfo.Instance.PlayerOneData.GraphicsData.CharacterData.Colour;
            }
            else
            {
                sprite.color = Color.white;
            }
            Color c = sprite.color;
            c.a = alpha;
            sprite.color = c;
		}

        if(switchAltSprite != null)
        {
            if(backupSprite != null)
            {
                switchAltSprite.sprite = backupSprite;
                switchAltSprite.enabled = true;
                transform.position = new Vector2(startPos.x - SwitchAltButtonOffset / 4f, startPos.y);
            }
            else
            {
                switchAltSprite.enabled = false;
                // Returns to the position captured in Start, so repeated calls never accumulate
                // the offset.
                transform.position = startPos;
            }
        }

        if (image != null)
        {
            image.sprite = s;
        }
	}

	private void Start()
    {
        //get the start position
        startPos = transform.position;

        sprite = GetComponent<SpriteRenderer>();
        image = GetComponent<Image>();
        // Kept so the renderer can go back to its original material whenever the Switch
        // single-player material is not wanted.
        defaultSpriteMaterial = sprite != null ? sprite.sharedMaterial : null;

        // The child renderer and custom material exist only in game levels; elsewhere
        // switchAltSprite stays null and the alt-sprite branches in UpdatePrompt and Update do
        // nothing.
        if (GameManager.IsGameLevel)
        {
            //create child if needed
            switchAltSprite = ObjectBuilder.CreateNew("Switch player 2 control", new Vector3(SwitchAltButtonOffset, 0f), Quaternion.identity, transform).SetScale(Vector3.one).AddComponent<SpriteRenderer>(s =>
            {
                // Copies sorting from the main renderer so the child draws in the same layer; this
                // reads sprite, so a prompt in a game level needs a SpriteRenderer.
                s.sortingLayerID = sprite.sortingLayerID;
                s.sortingOrder = sprite.sortingOrder;
                s.color = PlayerInfo.Instance.PlayerTwoData.GraphicsData.CharacterData.Colour;
            }).GameObject.GetComponent<SpriteRenderer>();

            //disable 
            switchAltSprite.enabled = false;
            switchAltSprite.sprite = SwitchFullKey;

            // Both players' colours are written into the material once here; later colour changes
            // are not picked up.
            switchSinglePlayerMaterial = new Material(Shader.Find("Custom/SwitchControllerPrompt"));
            switchSinglePlayerMaterial.SetColor("_Player1Color", PlayerInfo.Instance.PlayerOneData.GraphicsData.CharacterData.Colour);
            switchSinglePlayerMaterial.SetColor("_Player2Color", PlayerInfo.Instance.PlayerTwoData.GraphicsData.CharacterData.Colour);
        }
	}

	/// <summary>
	/// The main sprite's alpha can change from outside, so each frame the enabled child copies it
	/// while the main sprite is visible.
	/// </summary>
	private void Update()
    {
        //if alt sprite is used, update fade
        if(switchAltSprite != null && switchAltSprite.enabled)
        {
            //if main sprite doesn't exist or is visible
            if(sprite == null || sprite.isVisible)
            {
                Color c = switchAltSprite.color;
                c.a = sprite.color.a;
                switchAltSprite.color = c;
            }
        }
    }
}
