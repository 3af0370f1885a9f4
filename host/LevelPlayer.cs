/*
 * Builds a level's player objects the way the level's player prefab holds them, then fills every
 * MovementParameters group with fixed tuning. CreatePlayer adds MovementParameters first and calls
 * SetMovementParameters at once, because the Rigidbody2D's mass and gravity scale are read back
 * from those values. Private component fields are set by name through Serialized.Set, so each
 * string must match the component's field name exactly. The prefabs loaded here use the Resources
 * paths that LevelPrefabs registers its builders under.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static partial class LevelScene
    {
        /// <summary>
        /// A player object as the level's player prefab holds it: named "PlayerOne" (index 0) or
        /// "PlayerTwo" (index 1), on that layer, with Rigidbody2D, the standard CircleCollider2D,
        /// the trampoline BoxCollider2D, SpriteRenderer, MovementParameters, MovementEvents,
        /// GroundDetectorComponent, ControlMappingComponent (keys of CustomQuality.KeyBindings for
        /// that index), GraphicsParameters, PlayerJellySprite, JellySpriteAnimationController,
        /// PlayerEvents, RespawnPlayerComponent (with its "Respawn Trail" child) and MergeTarget.
        /// The rest (collision handler, command factory, speed limiter...) is added by
        /// PlayerInfo.Start, as in the game. PlayerInfo finds the players by name, so a scene holds
        /// one of each, together with the main camera's PlayerInfoComponent.
        /// </summary>
        public static GameObject CreatePlayer(int playerIndex, Vector2 position)
        {
            bool playerOne = playerIndex == 0;
            // Index 0 is player one; any other index, not just 1, builds player two.
            GameObject go = new GameObject(playerOne ? PlayerInfo.PLAYER_ONE_NAME : PlayerInfo.PLAYER_TWO_NAME);
            go.layer = LayerMask.NameToLayer(playerOne ? "PlayerOne" : "PlayerTwo");
            go.tag = "Player";
            go.transform.position = position;

            MovementParameters parameters = go.AddComponent<MovementParameters>();
            // Must run before the Rigidbody2D is set up below, which reads Mass and GravityScale
            // from these parameters.
            SetMovementParameters(parameters);

            Rigidbody2D body = go.AddComponent<Rigidbody2D>();
            body.mass = parameters.standardMovement.Mass;
            body.gravityScale = parameters.standardMovement.GravityScale;
            // Freezing rotation keeps the body upright however collisions push it.
            body.constraints = RigidbodyConstraints2D.FreezeRotation;

            CircleCollider2D standard = go.AddComponent<CircleCollider2D>();
            standard.radius = 0.5f;
            // With size 0.5 and offset -0.25, the box spans y -0.5 to 0 around the centre, so its
            // bottom lines up with the bottom of the radius-0.5 circle. Its width of 1.6 reaches
            // past the circle's diameter of 1.
            BoxCollider2D trampoline = go.AddComponent<BoxCollider2D>();
            trampoline.size = new Vector2(1.6f, 0.5f);
            trampoline.offset = new Vector2(0f, -0.25f);

            SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
            // Player two's body draws above player one's. The gap of 10 equals
            // PlayerRenderLayerOrder.Player2Offset.
            renderer.sortingOrder = playerOne ? 10 : 20;

            go.AddComponent<MovementEvents>();

            GroundDetectorComponent ground = go.AddComponent<GroundDetectorComponent>();
            Serialized.Set(ground, "DetectorLength", 0.6f);
            Serialized.Set(ground, "ExtendedDetectorLength", 1.5f);
            Serialized.Set(ground, "SideDetectorAngle", 30f);
            Serialized.Set(ground, "SlopeDetectorDistance", 0.3f);
            Serialized.Set(ground, "MaxSlopeDetectorLength", 1f);
            Serialized.Set(ground, "SideDetectorSpread", 0.2f);
            Serialized.Set(ground, "SideDetectorDistance", 0.6f);
            // Each player counts as ground the environment, the other player, its own coloured
            // platforms and neutral platforms. Neutral platforms are listed under both layer
            // spellings.
            Serialized.Set(ground, "GroundLayerName", new List<string>
            {
                "Environment",
                playerOne ? "PlayerTwo" : "PlayerOne",
                playerOne ? "PlayerOnePlatform" : "PlayerTwoPlatform",
                "Neutral Platform",
                "NeutralPlatform",
            });
            Serialized.Set(ground, "DrawDetectorLines", false);

            ControlMappingComponent controls = go.AddComponent<ControlMappingComponent>();
            controls.PlayerIndex = playerIndex;

            GraphicsParameters graphics = go.AddComponent<GraphicsParameters>();
            graphics.TrampolineStretchForce = 2f;
            graphics.JellyFishStretchForce = 2f;
            graphics.JellyFlishJumpBloopSpeed = 1f;

            PlayerJellySprite jelly = go.AddComponent<PlayerJellySprite>();
            // Uses the prefab that BuildJellySprite builds for this path.
            Serialized.Set(jelly, "jellySpritePrefab", Resources.Load<GameObject>(JellySpritePrefab));

            JellySpriteAnimationController jellyAnimation = go.AddComponent<JellySpriteAnimationController>();
            Serialized.Set(jellyAnimation, "walkingSkewStrength", 1f);
            Serialized.Set(jellyAnimation, "jumpStrength", 2f);
            Serialized.Set(jellyAnimation, "jumpTime", 0.1f);
            Serialized.Set(jellyAnimation, "CustomDeformStrength", 1f);
            Serialized.Set(jellyAnimation, "CustomDeformAngleRange", 45f);

            go.AddComponent<PlayerEvents>();

            // The trail and its "Putty Trail" child are built before RespawnPlayerComponent is
            // added, so the reference exists when it is stored in the component.
            GameObject trail = NewChild(go, "Respawn Trail");
            trail.AddComponent<ParticleSystem>();
            NewChild(trail, "Putty Trail").AddComponent<ParticleSystem>();
            RespawnPlayerComponent respawn = go.AddComponent<RespawnPlayerComponent>();
            Serialized.Set(respawn, "respawnTrailParticles", trail);

            go.AddComponent<MergeTarget>();
            return go;
        }

        /// <summary>
        /// Plain working tuning for every group of MovementParameters (the prefab's values are not
        /// known): walk at up to 8 units/s, jump 12 units/s under gravity scale 3 (about 2.4 units
        /// high), a trampoline bounce of 18 units/s (about 5.5 units high), merge arm 5 units long,
        /// a 4-link merge chain 3 units long whose springs hold the players near that distance.
        /// </summary>
        public static void SetMovementParameters(MovementParameters parameters)
        {
            // Each group is a new object assigned whole, so any values already on the component
            // are replaced. PlayerMovementGuides reads JellySpriteVelocity-free values from here:
            // JumpVelocity and GravityScale for its green line, TrampolineBounciness for its cyan
            // one.
            StandardMovementParameters standard = new StandardMovementParameters();
            standard.JumpVelocity = 12f;
            // Under gravity scale 3, with Physics2D's default gravity of 9.81 giving g = 29.43, a
            // quicksand jump rises 8² / (2 × 29.43) ≈ 1.1 units. That is under half the normal
            // jump.
            standard.QuicksandJumpVelocity = 8f;
            standard.FallJumpActiveTime = 0.1f;
            standard.ThumbstickDampending = 1f;
            standard.MaxWalkingSpeed = 8f;
            standard.WalkingAccelerationRate = 40f;
            standard.WalkingDeccelerationRate = 20f;
            standard.MaxQuicksandWalkingSpeed = 3f;
            standard.LedgePushForce = 20f;
            standard.Mass = 1f;
            standard.GravityScale = 3f;
            standard.FlingForce = 20f;
            parameters.standardMovement = standard;

            AirControlParameters air = new AirControlParameters();
            air.AirAccelerationRate = 25f;
            air.AirDeccelerationRate = 5f;
            air.MaxAirMovementSpeed = 20f;
            // Air walking is capped at the same 8 units/s as ground walking. Other air movement
            // may reach up to 20.
            air.MaxAirWalkSpeed = 8f;
            parameters.airControl = air;

            SwingParameters swing = new SwingParameters();
            swing.SwingDeccelerationRate = 1f;
            parameters.swing = swing;

            FloatControlParameters floatControl = new FloatControlParameters();
            floatControl.FloatDeccelerationRate = 5f;
            floatControl.MaxFloatSpeed = 8f;
            parameters.floatControl = floatControl;

            TrampolineParameters trampoline = new TrampolineParameters();
            trampoline.TrampolineBounciness = 18f;
            trampoline.StartHoverSlowSpeed = 2f;
            trampoline.HoverGravityDisableTime = 0.2f;
            trampoline.HoverTime = 0.3f;
            trampoline.HoverGravityActivateTime = 0.2f;
            parameters.trampoline = trampoline;

            // The chain does not go straight onto the parameters. It reaches them through
            // merge.MergeChain below.
            MergeChainParameters chain = new MergeChainParameters();
            chain.LinkCount = 4;
            chain.Mass = 0.2f;
            chain.Frequency = 20f;
            chain.Dampening = 0.5f;
            chain.RotationalDampening = 0.5f;
            chain.ColliderRadius = 0.1f;
            // The duel swing distance of 4 is kept above the resting chain length of 3.
            chain.Distance = 3f;
            chain.DuelSwingDistance = 4f;
            chain.Material = Resources.Load<Material>("Materials/Merge Chain");
            chain.Texture = Resources.Load<Texture>("Textures/Merge Chain");
            chain.OuterWidth = 0.3f;
            chain.InnerWidth = 0.2f;
            chain.Resolution = 20;
            // Charging uses the looping chain particles. The finished-charging, slingshot and
            // merge effects all share the one-shot burst prefab, which removes itself when done.
            chain.ChargingParticles = Resources.Load<GameObject>(ChainParticlesPrefab);
            chain.ChargingParticlesColour = Color.yellow;
            chain.ChargedParticlesColour = Color.red;
            chain.FinishedChargingParticles = Resources.Load<GameObject>(ParticlesPrefab);
            chain.SlingshotParticles = Resources.Load<GameObject>(ParticlesPrefab);

            MergeParamters merge = new MergeParamters();
            merge.MergeArmLength = 5f;
            merge.MergeArmExtendTime = 0.2f;
            merge.MergeParticleEffect = Resources.Load<GameObject>(ParticlesPrefab);
            merge.MergeChain = chain;
            parameters.merge = merge;

            WaterParameters water = new WaterParameters();
            water.WaterJumpHeight = 8f;
            water.WaterHorizontalBounceSpeed = 8f;
            water.WaterTrampolineHorizontalBounceSpeed = 5f;
            water.BounceLostHorizontalVelocity = 1f;
            water.BounceTrampolineLostHorizontalVelocity = 0.5f;
            water.WaterAirAccelerationRate = 15f;
            water.WaterGroundAccelerationRate = 20f;
            // Matches chain.Distance, so the chain length is the same in and out of water.
            water.MergeChainDistance = 3f;
            water.MergeRotationStrength = 1f;
            water.MergedWaterJumpStrength = 10f;
            water.MergedWaterJumpPeriod = 0.5f;
            water.WaterPinDropStrength = 20f;
            parameters.water = water;
        }
    }
}
