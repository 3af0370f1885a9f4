using UnityEngine;

/// <summary>
/// The scene's characters: the defaults that <see cref="CharacterSelection"/> hands to the
/// players, and the World 2 and World 3 variants with their merge visuals, which
/// <see cref="PuttopolisLevelInit"/> swaps in on Puttopolis.
/// </summary>
public class DefaultCharacterData : MonoBehaviour
{
    [Tooltip("The character player one plays in this scene")]
    public CharacterData DefaultPlayerOneCharacter;

    [Tooltip("The character player two plays in this scene")]
    public CharacterData DefaultPlayerTwoCharacter;

    [Tooltip("Player one's character after coming from World 2")]
    public CharacterData World2PlayerOneCharacter;

    [Tooltip("Player two's character after coming from World 2")]
    public CharacterData World2PlayerTwoCharacter;

    [Tooltip("Player one's character after coming from World 3")]
    public CharacterData World3PlayerOneCharacter;

    [Tooltip("Player two's character after coming from World 3")]
    public CharacterData World3PlayerTwoCharacter;

    [Tooltip("The merge particle effect of the World 2 characters")]
    public GameObject World2MergeParticles;

    [Tooltip("The merge particle effect of the World 3 characters")]
    public GameObject World3MergeParticles;

    [Tooltip("The merge arm texture of the World 2 characters")]
    public Texture World2MergeArmSprite;

    [Tooltip("The merge arm texture of the World 3 characters")]
    public Texture World3MergeArmSprite;
}
