/*
 * Tests the seed collectables of the level scenes. These are secret seeds with their HUD and
 * end-screen slots, the time-trial seed of a mini level, confetti seeds with their sections, the
 * score display and podium cannon, and the creation indicator's orbs. Helpers build each UI piece
 * or object inside Load's extras. Test prefabs (filled seed, confetti, orb) are registered with
 * EngineLoop before anything loads them by path. Players move by Teleport or held keys, and
 * results are read from singletons such as CollectableSeedManager,
 * CollectableTimeTrialSeedManager, SaveSystem, TimeTracker and Seed.TotalConfetti. Each test
 * begins with TestWorld.Fresh.
 */
using System.Collections.Generic;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Level
{
    // Secret seeds, Time-trial seed, Confetti seeds, score, creatable objects
    public class SeedTests : LevelWorld
    {
        /// <summary>
        /// The filled-seed factory is registered under this path and then loaded with the same
        /// string, both by the seed HUD and by the end-screen test.
        /// </summary>
        private const string FilledSeedPrefab = "Tests/Filled Seed";

        /// <summary>The seed HUD: a canvas holding CollectableSeedUiManager and three placeholder slots.</summary>
        private static CollectableSeedUiManager SeedHud()
        {
            // The factory is registered before the Resources.Load call below, which looks it up.
            RegisterFilledSeed();
            GameObject canvas = new GameObject("Seed Canvas");
            canvas.AddComponent<RectTransform>();
            canvas.AddComponent<Canvas>();
            GameObject panel = new GameObject("Seed Panel");
            panel.AddComponent<RectTransform>();
            panel.transform.SetParent(canvas.transform, false);
            panel.AddComponent<Image>();
            // There are three empty slots, one per secret seed in the level. A collected seed
            // shows up as a child in its slot, which the tests count.
            for (int i = 0; i < 3; i++)
            {
                GameObject slot = new GameObject("Slot " + i);
                slot.AddComponent<RectTransform>();
                slot.AddComponent<Image>();
                slot.transform.SetParent(panel.transform, false);
            }
            // The manager sits on the panel. The panel's Image alpha is what the test reads as the
            // HUD fading in and out.
            CollectableSeedUiManager hud = panel.AddComponent<CollectableSeedUiManager>();
            Serialized.Set(hud, "filledSeedPrefab", Resources.Load<GameObject>(FilledSeedPrefab));
            return hud;
        }

        private static void RegisterFilledSeed()
        {
            // RegisterFilledSeed is called again for each scene build that needs the prefab: once
            // by SeedHud and once in the end-screen test.
            EngineLoop.RegisterPrefab(FilledSeedPrefab, () =>
            {
                GameObject filled = new GameObject("Filled Seed");
                filled.AddComponent<RectTransform>();
                filled.AddComponent<Image>();
                return filled;
            });
        }

        [Fact]
        public void WalkingIntoASecretSeedCollectsItAndTheHudFillsItsSlot()
        {
            TestWorld.Fresh();
            CollectableSeedUiManager hud = null;
            Load(extras: () => hud = SeedHud());
            GameObject first = GameObject.Find("Secret Seed 1");

            // The first secret seed lies to the right of the start. Its object is deactivated when
            // taken, which ends the hold within 120 frames.
            Hold(KeyCode.RightArrow, 120, () => !first.activeSelf);
            Assert.False(first.activeSelf);
            Assert.Equal(1, CollectableSeedManager.Instance.CollectedSeeds);

            // Fifteen frames let the HUD add the filled seed to slot 0 and fade the panel in to
            // full alpha, while slot 1 stays empty.
            EngineLoop.Step(15);
            Transform firstSlot = hud.transform.GetChild(0);
            Assert.Equal(1, firstSlot.childCount);
            Assert.Equal(1f, hud.GetComponent<Image>().color.a);
            Assert.Equal(0, hud.transform.GetChild(1).childCount);
            // After the hover time the panel fades out again.
            EngineLoop.Step(150);
            Assert.Equal(0f, hud.GetComponent<Image>().color.a);
            AssertNoExceptions();
        }

        [Fact]
        public void OnlyTheCollectorsDeathBeforeACheckpointReturnsTheLastSeed()
        {
            TestWorld.Fresh();
            Load();
            // Secret Seed 1 to 3 are part of the level itself, not added by the test.
            CollectableSeed first = GameObject.Find("Secret Seed 1").GetComponent<CollectableSeed>();
            CollectableSeed second = GameObject.Find("Secret Seed 2").GetComponent<CollectableSeed>();
            Vector3 secondStart = second.transform.position;
            int lost = 0;
            // The listener counts SeedLost events, so the test can show that only one of the two
            // deaths raises one.
            CollectableSeedManager.Instance.SeedLost.AddListener(() => lost++);

            // Teleporting onto a seed collects it within three frames. The checkpoint right after
            // ties player one's seed to that checkpoint.
            Teleport(One, first.transform.position.x, 0.7f);
            EngineLoop.Step(3);
            One.GameplayData.PlayerEvents.CheckpointReached();
            // Player two takes the second seed and reaches no checkpoint.
            Teleport(Two, second.transform.position.x, 0.7f);
            EngineLoop.Step(3);
            Assert.Equal(2, CollectableSeedManager.Instance.CollectedSeeds);

            // Player one's seed is kept past the checkpoint; player two's is not.
            One.GameplayData.KillPlayer();
            EngineLoop.Step();
            // Player one's death leaves the count at 2.
            Assert.Equal(2, CollectableSeedManager.Instance.CollectedSeeds);
            Two.GameplayData.KillPlayer();
            EngineLoop.Step();
            // Player two's death raises a single SeedLost and drops the count to 1. The seed
            // leaves the collected list and its object is active again.
            Assert.Equal(1, lost);
            Assert.Equal(1, CollectableSeedManager.Instance.CollectedSeeds);
            Assert.DoesNotContain(second, CollectableSeedManager.Instance.CollectedSeedsList);
            Assert.True(second.gameObject.activeSelf);

            // It glides back to where it lay and can be taken again.
            EngineLoop.Step(70);
            // After 70 frames the seed is back within 0.01 of where it lay, and its collider is on
            // again, so it can be collected.
            AssertNear(secondStart, second.transform.position);
            Assert.True(second.GetComponent<Collider2D>().enabled);
            // Each seed's order follows its name, 1 to 3 giving 0 to 2, and returning a seed does
            // not change it.
            Assert.Equal(new[] { 0, 1, 2 }, new[] { first.SeedOrder, second.SeedOrder, GameObject.Find("Secret Seed 3").GetComponent<CollectableSeed>().SeedOrder });
            AssertNoExceptions();
        }

        [Fact]
        public void TheEndScreenFillsTheSlotsOfTheCollectedSeedsWithRisingPitch()
        {
            TestWorld.Fresh();
            EndLevelCollectablesUI ui = null;
            Load(extras: () =>
            {
                RegisterFilledSeed();
                GameObject go = new GameObject("End Collectables");
                go.AddComponent<RectTransform>();
                for (int i = 0; i < 3; i++)
                {
                    GameObject slot = new GameObject("Slot " + i);
                    slot.AddComponent<RectTransform>();
                    slot.AddComponent<Image>();
                    slot.transform.SetParent(go.transform, false);
                }
                ui = go.AddComponent<EndLevelCollectablesUI>();
                Serialized.Set(ui, "filledSeedPrefab", Resources.Load<GameObject>(FilledSeedPrefab));
                Serialized.Set(ui, "pitchIncrease", 0.1f);
                // With startImmediatly false, the end screen waits for ActivateAnimation instead
                // of starting on its own.
                Serialized.Set(ui, "startImmediatly", false);
            });
            // The third seed is taken first and then the first seed, so the slot order cannot come
            // from the collection order.
            Teleport(One, LevelScene.SeedPositions[2], 0.7f);
            EngineLoop.Step(3);
            Teleport(One, LevelScene.SeedPositions[0], 0.7f);
            EngineLoop.Step(3);
            bool all = false;
            ui.AllCollected.AddListener(() => all = true);

            ui.ActivateAnimation();
            // After ninety frames of animation, slots 0 and 2 hold one filled seed each and slot 1
            // stays empty.
            EngineLoop.Step(60 + 30);
            // Seeds land in their level slots (x order), whatever order they were taken in.
            Assert.Equal(new[] { 1, 0, 1 }, new[] { ui.transform.GetChild(0).childCount, ui.transform.GetChild(1).childCount, ui.transform.GetChild(2).childCount });
            AudioSource[] sounds = ui.GetComponents<AudioSource>();
            // One AudioSource is expected per filled slot. The second is pitched 1 + 0.1 = 1.1 by
            // pitchIncrease.
            Assert.Equal(2, sounds.Length);
            Assert.Equal(1f, sounds[0].pitch, 3);
            Assert.Equal(1.1f, sounds[1].pitch, 3);
            // Only two of three seeds were collected, so AllCollected must not fire.
            Assert.False(all);
            AssertNoExceptions();
        }

        [Fact]
        public void TheTimeTrialSeedReturnsOnItsCarriersDeathAndUnlocksTheMiniLevelsTimeTrial()
        {
            TestWorld.Fresh();
            CollectableTimeTrialSeed seed = null;
            // The time-trial seed is added at x 3 in the mini level, within reach of player one
            // walking right.
            Load("1.2 Mini Level", () =>
            {
                GameObject go = Place("Time Trial Seed", 3f, 0.7f);
                go.AddComponent<CircleCollider2D>().isTrigger = true;
                go.AddComponent<AreaTriggerComponent>();
                seed = go.AddComponent<CollectableTimeTrialSeed>();
            });
            int respawned = 0;
            seed.SeedRespawned.AddListener(() => respawned++);

            // Player one carries the seed once its object is deactivated.
            Hold(KeyCode.RightArrow, 60, () => !seed.gameObject.activeSelf);
            Assert.True(CollectableTimeTrialSeedManager.Instance.SeedCollected);
            // Player two's death leaves the seed alone because player two is not carrying it.
            Two.GameplayData.KillPlayer();
            EngineLoop.Step();
            Assert.Equal(0, respawned);
            // The carrier's death respawns the seed exactly once, reactivates it and clears the
            // collected flag.
            One.GameplayData.KillPlayer();
            EngineLoop.Step();
            Assert.Equal(1, respawned);
            Assert.True(seed.gameObject.activeSelf);
            Assert.False(CollectableTimeTrialSeedManager.Instance.SeedCollected);

            // Taken again and carried past a checkpoint, it stays collected.
            StepUntil(() => !One.State.Dead && !Two.State.Dead, 300);
            // Both players are alive again. Player two now takes the seed and reaches a
            // checkpoint, so the death that follows does not return it.
            Teleport(Two, 3f, 0.7f);
            EngineLoop.Step(3);
            Two.GameplayData.PlayerEvents.CheckpointReached();
            Two.GameplayData.KillPlayer();
            EngineLoop.Step();
            Assert.True(CollectableTimeTrialSeedManager.Instance.SeedCollected);

            // The end sequence is triggered directly instead of walking to the slingshot cup.
            UnityEngine.Object.FindObjectOfType<EndLevelSlingshotCup>().TriggerEndLevelSequence();
            EngineLoop.Step();
            // The unlock is looked up by the mini level's index in the save data. The Medal image
            // then shows the time-trial seed's sprite.
            int mini = SaveSystem.Instance.GetMiniLevelIndex("1.2 Mini Level");
            Assert.True(SaveSystem.Instance.GetMiniLevelData(mini).TimeTrialUnlocked);
            Image medal = GameObject.Find("Medal").GetComponent<Image>();
            Assert.Equal("Time Trial Seed", medal.sprite.name);
            AssertNoExceptions();
        }

        [Fact]
        public void ACollectedConfettiSeedFliesToItsTargetWhichIsThenCreated()
        {
            TestWorld.Fresh();
            Seed seed = null;
            CreatableObject bridge = null;
            LevelSection section = null;
            // The section is at x 5. Its seed lies at (5, 0.7) and its bridge at (9, 4).
            Load(extras: () => section = ConfettiSection(5f, out seed, out bridge));
            bool playerOne = false;
            bool created = false;
            bool confetti = false;
            seed.PlayerOneCollectedSeed.AddListener(() => playerOne = true);
            bridge.ObjectCreated.AddListener(() => created = true);
            One.GameplayData.Score.ConfettiCollected.AddListener(() => confetti = true);
            // Before it is created, the bridge is invisible and kinematic, so it neither shows nor
            // falls.
            Assert.False(bridge.GetComponent<SkinnedMeshRenderer>().enabled);
            Assert.True(bridge.GetComponent<Rigidbody2D>().isKinematic);

            Hold(KeyCode.RightArrow, 60, () => seed.Collected);
            Assert.True(playerOne);
            Assert.True(confetti);
            // The seed is collected but still flying, so the bridge is not created yet.
            Assert.False(created);

            StepUntil(() => created, 60);
            Assert.True(created);
            // The seed ends its flight on the bridge's position and its collider is disabled, so
            // it cannot be taken again.
            AssertNear(bridge.transform.position, seed.transform.position);
            Assert.False(seed.GetComponent<BoxCollider2D>().enabled);
            Assert.True(bridge.GetComponent<SkinnedMeshRenderer>().enabled);
            Assert.False(bridge.GetComponent<Rigidbody2D>().isKinematic);
            // The section is expected to report complete one frame after the bridge is created.
            EngineLoop.Step();
            Assert.True(section.SectionIsComplete);
            AssertNoExceptions();
        }

        [Fact]
        public void ATimedSectionNotFinishedInTimeSendsItsSeedsBack()
        {
            TestWorld.Fresh();
            Seed seed = null;
            CreatableObject bridge = null;
            LevelSection section = null;
            // The section is timed, with resetTime 1, and has two seeds, at x 5 and 11. Player one
            // never reaches the second seed, so the section cannot finish.
            Load(extras: () => section = ConfettiSection(5f, out seed, out bridge, timed: true, seeds: 2));
            bool reset = false;
            bridge.ResetCreation.AddListener(() => reset = true);

            Hold(KeyCode.RightArrow, 60, () => seed.Collected);
            // Player one walks back out of the seed's reach while it flies to the bridge.
            Hold(KeyCode.LeftArrow, 40);
            // The taken seed's collider stays off during its flight.
            Assert.False(seed.GetComponent<BoxCollider2D>().enabled);
            // Twenty more frames are enough for the reset to fire while the section is still
            // incomplete.
            EngineLoop.Step(20);
            Assert.True(reset);
            Assert.False(section.SectionIsComplete);
            // The seed flies home and can be taken again.
            EngineLoop.Step(60);
            // The seed's home is (5, 0.7), where ConfettiSection put the first seed, and its
            // collider is enabled again there.
            AssertNear(new Vector2(5f, 0.7f), seed.transform.position);
            Assert.True(seed.GetComponent<BoxCollider2D>().enabled);
            AssertNoExceptions();
        }

        /// <summary>The score HUD: both players' score texts and ribbons and the time.</summary>
        private static PlayerScoreDisplay ScoreDisplay(out Text time)
        {
            GameObject go = new GameObject("Score Display");
            PlayerScoreDisplay display = go.AddComponent<PlayerScoreDisplay>();
            // The Time text is passed out to the caller, because the time test reads it directly.
            time = Place("Time", 0f, 0f, go).AddComponent<Text>();
            Serialized.Set(display, "timeDisplay", time);
            Serialized.Set(display, "playerOneScore", Place("P1", 0f, 0f, go).AddComponent<Text>());
            Serialized.Set(display, "playerTwoScore", Place("P2", 0f, 0f, go).AddComponent<Text>());
            Serialized.Set(display, "playerOneRibbon", Place("P1 Ribbon", 0f, 0f, go).AddComponent<Image>());
            Serialized.Set(display, "playerTwoRibbon", Place("P2 Ribbon", 0f, 0f, go).AddComponent<Image>());
            return display;
        }

        [Fact]
        public void CollectedConfettiIsShownInThePlayersColoursLostToAResponderAndFiredByTheCannon()
        {
            TestWorld.Fresh();
            PlayerScoreDisplay display = null;
            Load(extras: () =>
            {
                display = ScoreDisplay(out _);
                // Four seeds at x 3, 9, 15 and 21, since each seed is placed 6 further along than
                // the one before.
                ConfettiSection(3f, out _, out _, seeds: 4);
                GameObject one = GameObject.Find(PlayerInfo.PLAYER_ONE_NAME);
                EventResponseManager manager = one.AddComponent<EventResponseManager>();
                // A LoseConfettiEventResponder on player one's PlayerKilled event is what makes a
                // death cost a confetti.
                Serialized.Set(manager, "responses", new List<EventResponseWrapper>
                {
                    new EventResponseWrapper(one.GetComponent<PlayerEvents>(), "PlayerKilled", ScriptableObject.CreateInstance<LoseConfettiEventResponder>()),
                });
                // The cannon stands at x 26, past the last seed at 21.
                ConfettiCannon(26f);
            });
            Assert.Equal("0", display.PlayerOneScore.text);

            // Player one takes the seeds at 3 and 9, player two the one at 15.
            Teleport(One, 3f, 0.7f);
            EngineLoop.Step(3);
            Teleport(One, 9f, 0.7f);
            EngineLoop.Step(3);
            Teleport(Two, 15f, 0.7f);
            EngineLoop.Step(3);
            // Each of player one's two seeds records player one's colour, and the score texts take
            // each player's colour.
            Assert.Equal(new[] { One.GraphicsData.CharacterData.Colour, One.GraphicsData.CharacterData.Colour }, One.GameplayData.Score.CollectedConfettiColours);
            Assert.Equal("2", display.PlayerOneScore.text);
            Assert.Equal("1", display.PlayerTwoScore.text);
            Assert.Equal(One.GraphicsData.CharacterData.Colour, display.PlayerOneScore.color);
            Assert.Equal(Two.GraphicsData.CharacterData.Colour, display.PlayerTwoScore.color);

            // Player one's death takes one away.
            One.GameplayData.KillPlayer();
            EngineLoop.Step();
            Assert.Equal("1", display.PlayerOneScore.text);
            // Player two's score stays at 1, so the death only costs player one.
            Assert.Equal(1, Two.GameplayData.Score.TotalScore);

            // Player one takes the seed at 21 and reaches the cannon: one shot a confetti, then none.
            StepUntil(() => !One.State.Dead, 300);
            Teleport(One, 21f, 0.7f);
            EngineLoop.Step(3);
            Assert.Equal("2", display.PlayerOneScore.text);
            // From x 25, holding the right arrow walks player one into the cannon. The extra 60
            // frames let it fire.
            Teleport(One, 25f, 0.5f);
            Hold(KeyCode.RightArrow, 30);
            EngineLoop.Step(60);
            // Player one's two points give two confetti particles, matched by name prefix so
            // instantiated copies count, and the score falls to zero.
            Assert.Equal(2, System.Array.FindAll(Object.FindObjectsOfType<ParticleSystem>(), p => p.name.StartsWith("Confetti")).Length);
            Assert.Equal(0, One.GameplayData.Score.TotalScore);
            Assert.Equal("0", display.PlayerOneScore.text);
            AssertNoExceptions();
        }

        [Fact]
        public void TheCannonCountsShotsAgainstTheLevelsSeedsCountedAfreshOnEachLoad()
        {
            TestWorld.Fresh();
            System.Action extras = () =>
            {
                // Five seeds at x 3 to 27. The loop gives the three below x 20 to player one and
                // the other two to player two.
                ConfettiSection(3f, out _, out _, seeds: 5);
                // The cannon stands at x 33, between player one at 32 and player two at 34.
                ConfettiCannon(33f);
            };
            Load(extras: extras);
            foreach (float x in new[] { 3f, 9f, 15f, 21f, 27f })
            {
                Teleport(x < 20f ? One : Two, x, 0.7f);
                EngineLoop.Step(3);
            }
            Teleport(One, 32f, 0.5f);
            Hold(KeyCode.RightArrow, 30);
            Teleport(Two, 34f, 0.5f);
            // Player two, on the cannon's right, holds A to walk into it.
            Hold(KeyCode.A, 30);
            EngineLoop.Step(60);
            // All five collected confetti are fired, out of the five seeds the level counted.
            Assert.Equal("5 / 5", GameObject.Find("Final Score").GetComponent<TextMesh>().text);

            // The listener count after the first full load is the baseline that later reloads must
            // return to.
            int listeners = LifetimeManager.Instance.OnSceneDestroy.TotalListeners;
            SceneManager.LoadScene("Overworld");
            EngineLoop.Step(3);
            Load(extras: extras);
            // After reloading through the overworld the total is 5 again, not added to the earlier
            // count.
            Assert.Equal(5, Seed.TotalConfetti);

            // Restarts, level 1.2 and returns through the overworld, as the pause menu's buttons load them:
            // each load counts its own seeds and leaves one pause control listening.
            System.Action threeSeeds = () => ConfettiSection(3f, out _, out _, seeds: 3);
            // Two rounds of restart, load level 1.2 and return through the overworld check that
            // the total and the listener count do not build up over several loads.
            for (int round = 0; round < 2; round++)
            {
                Object.FindObjectOfType<PauseMenuController>().RestartLevel();
                EngineLoop.Step(60);
                Assert.Equal(5, Seed.TotalConfetti);
                Assert.Equal(listeners, LifetimeManager.Instance.OnSceneDestroy.TotalListeners);
                // Level 1.2 with three added seeds counts 3, which shows the total is recounted
                // for each scene.
                Load("1.2", threeSeeds);
                Assert.Equal(3, Seed.TotalConfetti);
                Object.FindObjectOfType<PauseMenuController>().LoadOverworld();
                EngineLoop.Step(60);
                Load(extras: extras);
                Assert.Equal(5, Seed.TotalConfetti);
            }
            AssertNoExceptions();
        }

        /// <summary>
        /// The end podium's confetti cannon (obsolete, so made by name): a solid block that fires
        /// a confetti particle for the player who walks into it.
        /// </summary>
        private static void ConfettiCannon(float x)
        {
            // The confetti prefab is registered before it is loaded into the cannon below.
            EngineLoop.RegisterPrefab("Tests/Confetti", () =>
            {
                GameObject confetti = new GameObject("Confetti");
                confetti.AddComponent<ParticleSystem>();
                return confetti;
            });
            GameObject go = Place("Confetti Cannon", x, 1f);
            go.layer = LayerMask.NameToLayer("Environment");
            Box(go, 1f, 2f);
            // The type is looked up by name in the assembly that defines Seed and then added as a
            // component.
            Component cannon = go.AddComponent(typeof(Seed).Assembly.GetType("ConfettiCannon"));
            Serialized.Set(cannon, "ConfettiParticlePrefab", Resources.Load<GameObject>("Tests/Confetti"));
            Serialized.Set(cannon, "FireTime", 0.2f);
            Serialized.Set(cannon, "PlayerOneCannonPosition", Place("P1 Cannon", x - 1f, 3f, go).transform);
            Serialized.Set(cannon, "PlayerTwoCannonPosition", Place("P2 Cannon", x + 1f, 3f, go).transform);
            // The cannon test finds this TextMesh by its name Final Score to read the result.
            Serialized.Set(cannon, "FinalScoreOutput", Place("Final Score", x, 4f, go).AddComponent<TextMesh>());
            Serialized.Set(cannon, "PodiumGlowTime", 5f);
            Serialized.Set(cannon, "PodiumGlow", Place("Glow", x, 1f, go).AddComponent<SpriteRenderer>());
        }

        [Fact]
        public void TheScoreDisplayShowsTheLevelTimeInTotalMinutes()
        {
            TestWorld.Fresh();
            Text time = null;
            Load(extras: () => ScoreDisplay(out time));
            EngineLoop.Step();
            // On the first frame the time reads 0:00.
            Assert.Equal("0:00", time.text);
            // A level played for an hour and 100 s (the tracker frozen there).
            typeof(TimeTracker).GetField("frozenTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(TimeTracker.Instance, 3700f);
            EngineLoop.Step();
            // 3700 s is 61 min 40 s. The display keeps counting minutes past 60 instead of turning
            // them into hours.
            Assert.Equal("61:40", time.text);
            Assert.NotNull(PlayerScoreDisplay.Instance);
            AssertNoExceptions();
        }

        [Fact]
        public void TheCreationIndicatorsOrbsSpeedUpAsSeedsArriveAndVanishAtTheLast()
        {
            TestWorld.Fresh();
            // Each orb carries a CircularMovementPath and a PuttyCreationSpinningOrbs, so the
            // indicator can read its speed.
            EngineLoop.RegisterPrefab("Tests/Orb", () =>
            {
                GameObject orb = new GameObject("Orb");
                orb.AddComponent<CircularMovementPath>();
                orb.AddComponent<PuttyCreationSpinningOrbs>();
                return orb;
            });
            Load();
            GameObject go = Place("Indicator", 4f, 3f);
            go.AddComponent<SpriteRenderer>();
            PuttyCreationIndicator indicator = go.AddComponent<PuttyCreationIndicator>();
            Serialized.Set(indicator, "seedPrefab", Resources.Load<GameObject>("Tests/Orb"));
            Serialized.Set(indicator, "minSpeed", 1f);
            Serialized.Set(indicator, "maxSpeed", 8f);
            int all = 0;
            indicator.AllSeedsCollected.AddListener(() => all++);
            // Initialise(3) expects three seeds. The step that follows lets the spawned orbs
            // start.
            indicator.Initialise(3);
            EngineLoop.Step();

            indicator.SeedWasCollected();
            indicator.SeedCompletedCollection();
            // After the first of three seeds, the test expects minSpeed plus a third of maxSpeed:
            // 1 + 8/3 ≈ 3.6667.
            Assert.Equal(1f + 8f / 3f, indicator.SpinningOrbs[0].CurrentSpeed, 4);
            indicator.SeedWasCollected();
            indicator.SeedCompletedCollection();
            // Two of three seeds have arrived, so AllSeedsCollected has not fired yet.
            Assert.Equal(0, all);
            indicator.SeedWasCollected();
            indicator.SeedCompletedCollection();
            Assert.Equal(1, all);
            // After the third seed the speed is 1 + 8 = 9 and the event has fired once. The sprite
            // and all orbs are then hidden.
            Assert.Equal(9f, indicator.SpinningOrbs[2].CurrentSpeed, 4);
            Assert.False(go.GetComponent<SpriteRenderer>().enabled);
            Assert.All(indicator.SpinningOrbs, o => Assert.False(o.gameObject.activeSelf));

            // Reset(true) shows the sprite and every orb again.
            indicator.Reset(true);
            Assert.True(go.GetComponent<SpriteRenderer>().enabled);
            Assert.All(indicator.SpinningOrbs, o => Assert.True(o.gameObject.activeSelf));
            AssertNoExceptions();
        }
    }
}
