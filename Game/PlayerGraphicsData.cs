/*
 * Gathers one player's rendering and feedback objects. Character data is picked in the
 * constructor, so it exists as soon as PlayerData is built; everything else is fetched, added or
 * created in Initialise, which must run before LateUpdate. LateUpdate then drives the emotion,
 * face and swing vibration controllers each frame.
 */
using UnityEngine;

public class PlayerGraphicsData
{
    private PlayerData playerData;

    public PlayerGraphicsData(PlayerData playerData)
    {
        this.playerData = playerData;
        // SetCharacterData reads playerData.MovementData, so it depends on PlayerData having
        // created MovementData before this object.
        SetCharacterData();
    }

    public VibrationController VibrationController { get; private set; }
    public CharacterData CharacterData { get; private set; }
    public SpriteRenderer Renderer { get; private set; }
    public PlayerJellySprite JellySprite { get; private set; }
    public JellySpriteAnimationController JellyAnimationController { get; private set; }
    public GraphicsParameters GraphicsParameters { get; private set; }
    public CharacterFaceController CharacterFaceController { get; private set; }
    public EmotionController EmotionController { get; private set; }
    public SnowStormPushParticles SnowParticles { get; private set; }
    public ThumbsUpArm ThumbsUpArm { get; private set; }
    public SwingSwitchVibrationController SwingVibration { get; private set; }

    public void Initialise()
    {
        GraphicsParameters = playerData.GameObject.GetComponent<GraphicsParameters>();
        Renderer = playerData.GameObject.GetComponent<SpriteRenderer>();

        // These three components are added rather than looked up, so each call to Initialise adds
        // another instance to the player.
        VibrationController = playerData.GameObject.AddComponent<VibrationControllerComponent>().VibrationController;
        playerData.GameObject.AddComponent<PlayerMirrorComponent>();
        JellySprite = playerData.GameObject.GetComponent<PlayerJellySprite>();
        JellyAnimationController = playerData.GameObject.GetComponent<JellySpriteAnimationController>();
        ThumbsUpArm = playerData.GameObject.AddComponent<ThumbsUpArm>();

        CharacterFaceController = new CharacterFaceController(playerData);

        SnowParticles = playerData.GameObject.GetComponentInChildren<SnowStormPushParticles>();

        // Idle emotions come from a scene-wide search: with none found a warning is logged and an
        // empty array is used; with several, a warning is logged and the first one returned is
        // used.
        var idlersComponents = Object.FindObjectsOfType<IdleEmotionData>();
        if(idlersComponents.Length == 0)
            Debug.LogWarning("Idle emotions component not found in scene");

        if(idlersComponents.Length > 1)
            Debug.LogWarning("More then 1 idle emotion components detected in scene");

        EmotionController = new EmotionController(playerData, idlersComponents.Length == 0 ? new IdleEmotion[0] : idlersComponents[0].IdleEmotions);
        SwingVibration = new SwingSwitchVibrationController(playerData);
    }

    public void LateUpdate()
    {
        // All three controllers are created in Initialise; calling LateUpdate before it would
        // dereference null.
        EmotionController.Update();
        CharacterFaceController.Update();
        SwingVibration.Update();
    }

    private void SetCharacterData()
    {
        //On puttopolis, World2 and World3 levels we want to use the world2/3 character model
        var puttopolisInit = Object.FindObjectOfType<PuttopolisLevelInit>();
        if (puttopolisInit != null)
        {
            // InitSwapCharacters runs before the world flags are read. If both flags are set, the
            // World2 branch wins because it is checked first; with neither, the merge particles
            // and arm sprite are left as configured.
            puttopolisInit.InitSwapCharacters();
            if (puttopolisInit.UsingWorld2Characters)
            {
                var defaultData = Object.FindObjectOfType<DefaultCharacterData>();
                playerData.MovementData.MovementParameters.merge.MergeParticleEffect = defaultData.World2MergeParticles;
                playerData.MovementData.MovementParameters.merge.MergeChain.Texture = defaultData.World2MergeArmSprite;
            }
            else if (puttopolisInit.UsingWorld3Characters)
            {
                var defaultData = Object.FindObjectOfType<DefaultCharacterData>();
                playerData.MovementData.MovementParameters.merge.MergeParticleEffect = defaultData.World3MergeParticles;
                playerData.MovementData.MovementParameters.merge.MergeChain.Texture = defaultData.World3MergeArmSprite;
            }
        }

        // Only a name equal to PLAYER_ONE_NAME gets player one's selection; any other name,
        // including a renamed player one, gets player two's.
        CharacterData = playerData.GameObject.name == PlayerInfo.PLAYER_ONE_NAME ? CharacterSelection.Instance.PlayerOneCharacter : CharacterSelection.Instance.PlayerTwoCharacter;
        // With no character selected, a fresh default CharacterData instance is created so later
        // reads of CharacterData do not see null.
        if (CharacterData == null)
        {
            CharacterData = ScriptableObject.CreateInstance<CharacterData>();
        }
    }
}
