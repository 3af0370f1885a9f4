/*
 * Tests the overworld's island select, level select and mini-level map. EnterOverworld sets save
 * progress through a delegate and then loads the Overworld scene, so the scene reads that progress
 * when it starts. The helpers read the island animators' bools, the stats text, the level markers
 * and the selected level. Some state is kept in game statics that outlive EngineLoop.Reset, such
 * as time-trial mode and the world the hub came from. Tests that change it put it back in finally.
 */
using System;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.Flow.MenuFlow;

namespace Game.Tests.Flow
{
    // Island select; Level select; Mini-level map
    public class OverworldTests
    {
        /// <summary>The save as given, then the overworld entered from a scene that is no level.</summary>
        private static void EnterOverworld(Action<SaveSystem> progress)
        {
            TestWorld.Fresh();
            HostScenes.RegisterAll();
            // The save is loaded before progress is applied, so the changes land on the loaded
            // profile.
            SaveSystem.Instance.Load();
            progress(SaveSystem.Instance);
            // A fresh scene record means the overworld is entered as if no level had just been
            // played.
            PersistantSceneData.InitInstance();
            SceneManager.LoadScene("Overworld");
            // Three frames let the scene's start-up read the save.
            EngineLoop.Step(3);
        }

        private static bool Highlighted(int world)
        {
            return Find("World " + world + " Island").GetComponent<Animator>().GetBool("selected");
        }

        private static string Stat(int world, string stat)
        {
            // Reads the TextMesh under the stat child of that world's stats panel, for example
            // "Seeds".
            return Find("World " + world + " Stats").transform.Find(stat).GetComponentInChildren<TextMesh>().text;
        }

        private static OverworldLevelSelector Marker(string level)
        {
            // Passing true also finds selectors on inactive objects; the first one is the level's
            // marker.
            return Find(level).GetComponentsInChildren<OverworldLevelSelector>(true)[0];
        }

        [Fact]
        public void AfterWorldOneTheIslandsOpenOnWorldTwoWithTheStatsAndTheTimeTrialPopupOnce()
        {
            EnterOverworld(save =>
            {
                // Current level 10 is the first level past world one's ten, so the islands open on
                // world two.
                save.UpdateCurrentLevel(10);
                // Level index 0 is 1.1, given three seeds and a time of 50 s.
                save.UpdateLevelData(0, 3, 50f, null);
            });

            Assert.True(Highlighted(2));
            Assert.False(Highlighted(1));
            Assert.Equal("3 / 27", Stat(1, "Seeds"));
            Assert.Equal("0 / 10", Stat(1, "Gold Medals"));
            Assert.Equal("0 / 21", Stat(2, "Seeds"));
            // World two's gold-medal stat stays hidden, and world three's whole stats panel is
            // inactive.
            Assert.False(Find("World 2 Stats").transform.Find("Gold Medals").gameObject.activeSelf);
            Assert.False(Find("World 3 Stats").activeSelf);
            Assert.NotNull(GameObject.Find("Time Trial Unlocked Popup(Clone)"));
            // The popup sets this flag, which the reload at the end of the test depends on.
            Assert.True(SaveSystem.Instance.ShownWorld1TimeTrialUnlock);

            Press(KeyCode.LeftArrow);
            Assert.True(Highlighted(1));
            Assert.False(Highlighted(2));
            // Up prefers world three, which is locked until reached, then world two.
            Assert.True(Find("World 3 Island").GetComponent<Animator>().GetBool("locked"));
            // From world one, Up skips locked world three and lands on world two.
            Press(KeyCode.UpArrow);
            Assert.True(Highlighted(2));

            // Reloading the overworld with the flag already set shows no popup a second time.
            SceneManager.LoadScene("Overworld");
            EngineLoop.Step(3);
            Assert.Null(GameObject.Find("Time Trial Unlocked Popup(Clone)"));
        }

        [Fact]
        public void ALevelOfACompletedWorldOpensItsModesAndLoadsAsATimeTrial()
        {
            EnterOverworld(save => save.UpdateCurrentLevel(10));
            Press(KeyCode.LeftArrow);
            // Return on the world-one island opens its level select, with the putties on the
            // furthest level, 1.10.
            Press(KeyCode.Return);
            Transform putties = Find("World 1 Putties").transform;
            Assert.True(putties.gameObject.activeSelf);
            Assert.Equal(Find("1.10").transform.position, putties.position);

            // Twenty frames let the putties walk one level back, to 1.9.
            Press(KeyCode.LeftArrow, 20);
            Assert.Equal(Find("1.9").transform.position, putties.position);

            // In a completed world, Return opens the modes popup, and Right picks time trial.
            Press(KeyCode.Return);
            Animator modes = Marker("1.9").transform.Find("Timetrial Popup").GetComponent<Animator>();
            Assert.True(modes.GetBool("expand"));
            Press(KeyCode.RightArrow);
            Assert.True(modes.GetBool("timetrialSelected"));
            try
            {
                // Sixty frames let 1.9 load in time-trial mode.
                Press(KeyCode.Return, 60);
                Assert.Equal("1.9", SceneManager.GetActiveScene().name);
                Assert.True(PersistantSceneData.Instance.IsTimeTrial);
            }
            finally
            {
                // The mode is a game static that outlives the engine reset.
                PersistantSceneData.Instance.EnableTimeTrial(false);
            }
        }

        [Fact]
        public void ALevelOfAnUnfinishedWorldLoadsNormallyOnTheFirstReturn()
        {
            // Current level 12 counts on from world two's first level at 10, so the selected level
            // is 2.3.
            EnterOverworld(save => save.UpdateCurrentLevel(12));
            // In an unfinished world, the first Return both opens the level select and selects the
            // current level.
            Press(KeyCode.Return);
            Assert.Equal("2.3", SelectedLevelName());

            // With no modes popup in an unfinished world, the next Return loads the level in
            // normal mode.
            Press(KeyCode.Return, 60);
            Assert.Equal("2.3", SceneManager.GetActiveScene().name);
            Assert.False(PersistantSceneData.Instance.IsTimeTrial);
        }

        private static string SelectedLevelName()
        {
            // SelectedLevel is the selector under the level's marker, and the marker's name is the
            // level's name.
            return UnityEngine.Object.FindObjectOfType<OverworldWorldManager>().SelectedLevel.transform.parent.name;
        }

        [Fact]
        public void BackFromALevelJustCompletedWithItsSeedsThePuttiesWalkOnAndTheMiniLevelUnlockShows()
        {
            TestWorld.Fresh();
            HostScenes.RegisterAll();
            // As the level select records it when 1.3 is entered without its seeds.
            PersistantSceneData.Instance.SetPreviouslyCollectedAllSecrets(false);
            SceneManager.LoadScene("1.3");
            EngineLoop.Step(3);
            // What the end cup records when 1.3 is finished with all three seeds.
            SaveSystem.Instance.UpdateCurrentLevel(3);
            SaveSystem.Instance.UpdateLevelData(2, 3, 40f, null);
            // Marks the level as just completed, so the putties walk on and the unlock popup
            // shows.
            PersistantSceneData.Instance.SetLevelComplete(null);
            SceneManager.LoadScene("Overworld");
            EngineLoop.Step(3);

            Assert.Equal("1.4", SelectedLevelName());
            Assert.NotNull(GameObject.Find("Mini Level Unlocked Popup(Clone)"));
            Assert.NotNull(GameObject.Find("Mini Level Button"));
            Transform putties = Find("World 1 Putties").transform;
            // Three frames in, the putties sit between 1.3 and a point 1 unit before 1.4; after 20
            // more frames they stand on 1.4.
            Assert.InRange(putties.position.x, Find("1.3").transform.position.x, Find("1.4").transform.position.x - 1f);
            EngineLoop.Step(20);
            Assert.Equal(Find("1.4").transform.position, putties.position);
        }

        [Fact]
        public void TheHubMarkerOfWorldTwoStartsTheHubAtTheIceStartWithTheWorldTwoCharacters()
        {
            EnterOverworld(save => save.UpdateCurrentLevel(18));
            try
            {
                // Down selects the hub marker, Return opens it, and Right moves to Puttopolis.
                Press(KeyCode.DownArrow);
                Press(KeyCode.Return, 20);
                Press(KeyCode.RightArrow, 20);
                Assert.Equal("Puttopolis", SelectedLevelName());
                // The 120 frames let the hub load and place the players.
                Press(KeyCode.Return, 120);

                Assert.Equal("Puttopolis", SceneManager.GetActiveScene().name);
                PlayerData one = PlayerInfo.Instance.PlayerOneData;
                // A precision of 1 compares the x positions rounded to one decimal place.
                Assert.Equal(LevelScene.IceWorldStart.x, one.Transform.position.x, 1);
                Assert.Equal("World2PlayerOne", one.GraphicsData.CharacterData.name);
                Assert.Equal("World2PlayerTwo", PlayerInfo.Instance.PlayerTwoData.GraphicsData.CharacterData.name);

                // The pause menu names the hub and shows the W2 mark; the second Escape closes it.
                Press(KeyCode.Escape, 15);
                Assert.Equal("Puttopolis", Find("World Name").GetComponent<UnityEngine.UI.Text>().text);
                Assert.True(Find("W2").activeSelf);
                Press(KeyCode.Escape, 15);

                // The hub's cup is the homeworld's: with world three unfinished, back to the overworld.
                UnityEngine.Object.FindObjectOfType<EndLevelSlingshotCup>().TriggerEndLevelSequence();
                EngineLoop.Step(160);
                Press(KeyCode.Return, 60);
                Assert.Equal("Overworld", SceneManager.GetActiveScene().name);
            }
            finally
            {
                // The world the hub was entered from is a game static that outlives the engine reset.
                PuttopolisLevelInit.CameFromIceWorld = false;
            }
        }

        [Fact]
        public void TheWorldFinalesNeedOneSecretAndTheOtherLevelsThree()
        {
            EnterOverworld(save =>
            {
                // Current level 28 opens world three's later levels. Both 3.9 and 3.10 get one
                // secret each.
                save.UpdateCurrentLevel(28);
                save.UpdateLevelData(save.GetLevelIndex("3.9"), 1, 50f, null);
                save.UpdateLevelData(save.GetLevelIndex("3.10"), 1, 50f, null);
            });

            Assert.True(Marker("3.9").transform.Find("uncomplete level").GetComponent<SpriteRenderer>().enabled);
            // One secret leaves 3.9 marked as incomplete, but it is enough for the finale 3.10.
            Assert.False(Marker("3.10").transform.Find("uncomplete level").GetComponent<SpriteRenderer>().enabled);
        }

        [Fact]
        public void WorldThreesSecretsOpenTheMiniLevelMapWhoseSelectedLevelLoads()
        {
            EnterOverworld(save =>
            {
                save.UpdateCurrentLevel(20);
                // Three secrets on 3.1 and 3.2 unlock their mini levels.
                save.UpdateLevelData(save.GetLevelIndex("3.1"), 3, 50f, null);
                save.UpdateLevelData(save.GetLevelIndex("3.2"), 3, 50f, null);
            });
            Assert.NotNull(GameObject.Find("Mini Level Button"));

            // LeftShift opens the mini-level map, and the first unlocked mini level starts
            // selected.
            Press(KeyCode.LeftShift, 40);
            Assert.Equal("Mini Level Overworld", SceneManager.GetActiveScene().name);
            OverworldMiniLevelManager map = UnityEngine.Object.FindObjectOfType<OverworldMiniLevelManager>();
            Assert.Equal("3.1", map.CurrentlySelected.name);

            // Locked mini levels are passed over.
            Press(KeyCode.UpArrow);
            Assert.Equal("3.1", map.CurrentlySelected.name);
            Press(KeyCode.RightArrow);
            Assert.Equal("3.2", map.CurrentlySelected.name);
            Press(KeyCode.Return, 60);
            // The mini level's scene name is the level name followed by " Mini Level".
            Assert.Equal("3.2 Mini Level", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void WithoutThreeSecretsAnywhereTheMiniLevelButtonIsHidden()
        {
            // Two secrets on level index 0 fall short of three, so the button is hidden and
            // LeftShift does nothing.
            EnterOverworld(save => save.UpdateLevelData(0, 2, 50f, null));
            Assert.Null(GameObject.Find("Mini Level Button"));
            Press(KeyCode.LeftShift, 40);
            Assert.Equal("Overworld", SceneManager.GetActiveScene().name);
        }
    }
}
