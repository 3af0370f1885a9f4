using UnityEngine;

namespace Host
{
    public static partial class LevelScene
    {
        /// <summary>The hub level's scene name.</summary>
        public const string Puttopolis = "Puttopolis";

        /// <summary>Where the hub's players object starts, by the world the players come from.</summary>
        public static readonly Vector2 LavaWorldStart = new Vector2(0f, 0f);
        public static readonly Vector2 IceWorldStart = new Vector2(-20f, 0f);
        public static readonly Vector2 JungleWorldStart = new Vector2(-10f, 0f);

        /// <summary>
        /// What the hub holds beyond a level: both players under one "Players" object, which
        /// PuttopolisLevelInit moves to the lava, ice or jungle start, and DefaultCharacterData with
        /// the default characters and the world 2 and 3 ones it swaps in (data files under
        /// Resources/Characters), their merge particles and arm textures; its end cup is the
        /// homeworld's.
        /// </summary>
        private static void CreateHub(GameObject playerOne, GameObject playerTwo, GameObject endCup)
        {
            GameObject players = new GameObject("Players");
            playerOne.transform.SetParent(players.transform, true);
            playerTwo.transform.SetParent(players.transform, true);
            Serialized.Set(endCup.GetComponent<EndLevelSlingshotCup>(), "homeworldSlingshotCup", true);

            GameObject hub = new GameObject("Puttopolis Level");
            PuttopolisLevelInit init = hub.AddComponent<PuttopolisLevelInit>();
            Serialized.Set(init, "lavaWorldStartingPosition", NewChild(hub, "Lava World Start", LavaWorldStart).transform);
            Serialized.Set(init, "iceWorldStartingPosition", NewChild(hub, "Ice World Start", IceWorldStart).transform);
            Serialized.Set(init, "jungleWorldStartingPosition", NewChild(hub, "Jungle World Start", JungleWorldStart).transform);
            Serialized.Set(init, "players", players);

            DefaultCharacterData characters = hub.AddComponent<DefaultCharacterData>();
            characters.DefaultPlayerOneCharacter = Resources.Load<CharacterData>("Characters/PlayerOne");
            characters.DefaultPlayerTwoCharacter = Resources.Load<CharacterData>("Characters/PlayerTwo");
            characters.World2PlayerOneCharacter = Resources.Load<CharacterData>("Characters/World2PlayerOne");
            characters.World2PlayerTwoCharacter = Resources.Load<CharacterData>("Characters/World2PlayerTwo");
            characters.World3PlayerOneCharacter = Resources.Load<CharacterData>("Characters/World3PlayerOne");
            characters.World3PlayerTwoCharacter = Resources.Load<CharacterData>("Characters/World3PlayerTwo");
            characters.World2MergeParticles = Resources.Load<GameObject>(ParticlesPrefab);
            characters.World3MergeParticles = Resources.Load<GameObject>(ParticlesPrefab);
            characters.World2MergeArmSprite = Resources.Load<Texture>("Textures/World2 Merge Chain");
            characters.World3MergeArmSprite = Resources.Load<Texture>("Textures/World3 Merge Chain");
        }
    }
}
