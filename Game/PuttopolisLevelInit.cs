/*
 * Sets this level's starting spot and default characters from static flags that record which world
 * the players came from. The flags are static, so they keep their values across scene loads.
 * InitSwapCharacters reads the flags, rewrites the DefaultCharacterData on this GameObject and
 * moves the players object.
 */
using UnityEngine;

public class PuttopolisLevelInit : MonoBehaviour
{
    public static bool CameFromIceWorld;
    public static bool CameFromJungleWorld;

    public bool UsingWorld2Characters
    {
        get;
        private set;
    }

    public bool UsingWorld3Characters
    {
        get;
        private set;
    }

    [SerializeField]
    private Transform iceWorldStartingPosition;

    [SerializeField]
    private Transform lavaWorldStartingPosition;

    [SerializeField]
    private Transform jungleWorldStartingPosition;

    [SerializeField]
    private GameObject players;

    public void InitSwapCharacters()
    {
        // Ice takes precedence: when both flags are set, the jungle branch is skipped.
        if (CameFromIceWorld)
        {
            UsingWorld2Characters = true;

            var info = GetComponent<DefaultCharacterData>();
            // The defaults are overwritten in place, so later reads of DefaultPlayerOneCharacter
            // return the world-2 character.
            info.DefaultPlayerOneCharacter = info.World2PlayerOneCharacter;
            info.DefaultPlayerTwoCharacter = info.World2PlayerTwoCharacter;

            players.transform.position = iceWorldStartingPosition.position;
        }
        else if (CameFromJungleWorld)
        {
            UsingWorld3Characters = true;

            var info = GetComponent<DefaultCharacterData>();
            info.DefaultPlayerOneCharacter = info.World3PlayerOneCharacter;
            info.DefaultPlayerTwoCharacter = info.World3PlayerTwoCharacter;

            players.transform.position = jungleWorldStartingPosition.position;
        }
        else
        {
            // With neither flag set, the players start at the lava-world position and the default
            // characters keep their current values.
            players.transform.position = lavaWorldStartingPosition.position;
        }
    }
}
