using UnityEngine;

/// <summary>
/// The characters the two players play. A scene's <see cref="DefaultCharacterData"/> decides
/// them, read on every access so that a swap made by <see cref="PuttopolisLevelInit"/> is seen.
/// Where the scene supplies none, the default characters come from the data files
/// Resources/Characters/PlayerOne and PlayerTwo.
/// </summary>
public class CharacterSelection
{
    private const string PlayerOnePath = "Characters/PlayerOne";
    private const string PlayerTwoPath = "Characters/PlayerTwo";

    public static CharacterSelection Instance
    {
        get
        {
            return LifetimeManager.Instance.GetService<CharacterSelection>(LifetimeManager.Scope.Persistent);
        }
    }

    public CharacterData PlayerOneCharacter
    {
        get
        {
            DefaultCharacterData sceneData = Object.FindObjectOfType<DefaultCharacterData>();
            if (sceneData != null && sceneData.DefaultPlayerOneCharacter != null)
            {
                return sceneData.DefaultPlayerOneCharacter;
            }
            return LoadCharacter(PlayerOnePath);
        }
    }

    public CharacterData PlayerTwoCharacter
    {
        get
        {
            DefaultCharacterData sceneData = Object.FindObjectOfType<DefaultCharacterData>();
            if (sceneData != null && sceneData.DefaultPlayerTwoCharacter != null)
            {
                return sceneData.DefaultPlayerTwoCharacter;
            }
            return LoadCharacter(PlayerTwoPath);
        }
    }

    /// <summary>
    /// The character data file at the given Resources path, or null (with a warning) when it is
    /// missing.
    /// </summary>
    private static CharacterData LoadCharacter(string path)
    {
        CharacterData character = Resources.Load<CharacterData>(path);
        if (character == null)
        {
            Debug.LogWarning("No character data found at Resources/" + path);
        }
        return character;
    }
}
