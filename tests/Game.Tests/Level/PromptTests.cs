/*
 * Adds help boxes, button prompts and a swing-box tutorial to level 1.1 through Load's extras. It
 * then checks what they show as frames pass and as player one walks or the players merge. HelpBox
 * builds a solid box on the Environment layer with HelpText and PromptText children, and Shown
 * reads those children by their active state. Prompt builds a ButtonPrompt given keyboard, Xbox
 * and PlayStation sprites from resources, optionally for player two only.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Level
{
    // Button prompts, help boxes, tutorials
    public class PromptTests : LevelWorld
    {
        private static GameObject HelpBox(float x)
        {
            GameObject box = Place("Help Box", x, 1f);
            // The box is on the Environment layer and is not a trigger, so the walking player
            // bumps into it.
            box.layer = LayerMask.NameToLayer("Environment");
            box.AddComponent<SpriteRenderer>();
            Box(box, 1f, 2f);
            box.AddComponent<AreaTriggerComponent>();
            // Shown looks these two children up by name, so the names here must match.
            Place("HelpText", x, 3f, box);
            Place("PromptText", x, 3f, box);
            HelpBox help = box.AddComponent<HelpBox>();
            // Set to 3. The first test expects the prompt still hidden after 150 frames and shown
            // after 190.
            Serialized.Set(help, "prompTextTriggerTime", 3f);
            return box;
        }

        private static bool Shown(GameObject box, string child)
        {
            // A wrong child name makes Find return null, and .gameObject then throws.
            return box.transform.Find(child).gameObject.activeSelf;
        }

        [Fact]
        public void AnUntouchedHelpBoxPromptsAndTouchingItShowsItsHelp()
        {
            TestWorld.Fresh();
            GameObject box = null;
            // The box stands at x 4, to the right of player one's start, so holding the right
            // arrow reaches it.
            Load(extras: () => box = HelpBox(4f));
            EngineLoop.Step(150);
            Assert.False(Shown(box, "PromptText"));
            EngineLoop.Step(40);
            Assert.True(Shown(box, "PromptText"));
            Assert.False(Shown(box, "HelpText"));

            // The hold ends as soon as the help appears, at most 60 frames.
            Hold(KeyCode.RightArrow, 60, () => Shown(box, "HelpText"));
            Assert.True(Shown(box, "HelpText"));
            Assert.False(Shown(box, "PromptText"));
            // After the help is shown, the box's sprite is hidden and its collider is turned off.
            Assert.False(box.GetComponent<SpriteRenderer>().enabled);
            Assert.False(box.GetComponent<BoxCollider2D>().enabled);
            AssertNoExceptions();
        }

        [Fact]
        public void AHelpBoxTouchedBeforeItPromptsShowsOnlyItsHelp()
        {
            TestWorld.Fresh();
            GameObject box = null;
            Load(extras: () => box = HelpBox(4f));
            // The player touches the box before the prompt time has passed.
            Hold(KeyCode.RightArrow, 60, () => Shown(box, "HelpText"));
            Assert.True(Shown(box, "HelpText"));
            // Two hundred frames is well past the prompt time, yet the prompt must stay hidden
            // because the help was already shown.
            EngineLoop.Step(200);
            Assert.True(Shown(box, "HelpText"));
            Assert.False(Shown(box, "PromptText"));
            AssertNoExceptions();
        }

        [Fact]
        public void ButtonPromptsShowTheKeyboardForKeyboardPlayers()
        {
            TestWorld.Fresh();
            SpriteRenderer shared = null;
            SpriteRenderer playerTwo = null;
            Load(extras: () =>
            {
                // The manager is created in the same scene build as the prompts, so all of them
                // wake together.
                new GameObject("Button Prompts").AddComponent<ButtonPromptsManager>();
                shared = Prompt("Jump Prompt", false);
                playerTwo = Prompt("Player Two Merge Prompt", true);
            });
            // One frame is enough for both prompts to pick their sprite.
            EngineLoop.Step();
            Assert.Equal("Keyboard", shared.sprite.name);
            // A prompt set for player two only also gets the keyboard sprite here.
            Assert.Equal("Keyboard", playerTwo.sprite.name);
            Assert.Equal(Color.white, shared.color);
            AssertNoExceptions();
        }

        private static SpriteRenderer Prompt(string name, bool playerTwoOnly)
        {
            GameObject go = Place(name, 2f, 3f);
            SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
            ButtonPrompt prompt = go.AddComponent<ButtonPrompt>();
            // All three sprite slots are filled, so the chosen name shows which one the prompt
            // picked.
            Serialized.Set(prompt, "keyboard", Resources.Load<Sprite>("Prompts/Keyboard"));
            Serialized.Set(prompt, "xbox", Resources.Load<Sprite>("Prompts/Xbox"));
            Serialized.Set(prompt, "playstation", Resources.Load<Sprite>("Prompts/Playstation"));
            Serialized.Set(prompt, "playerTwoOnly", playerTwoOnly);
            return renderer;
        }

        [Fact]
        public void TheSwingBoxTutorialShowsTheMergeHintUntilThePlayersAreMerged()
        {
            TestWorld.Fresh();
            SpriteRenderer merge = null;
            SpriteRenderer swing = null;
            Load(extras: () =>
            {
                GameObject go = Place("Swing Tutorial", -1f, 1f);
                // A solid 8 by 4 box around the start area, with a zone over it.
                Box(go, 8f, 4f);
                NewZone(go);
                merge = Place("R Bumper", -1f, 4f, go).AddComponent<SpriteRenderer>();
                swing = Place("Left Arrow", -1f, 4f, go).AddComponent<SpriteRenderer>();
                SwingBoxTutorial tutorial = go.AddComponent<SwingBoxTutorial>();
                Serialized.Set(tutorial, "rBumper", merge);
                Serialized.Set(tutorial, "leftArrow", swing);
            });
            // Before the players merge, the merge hint is fully opaque and the swing hint is
            // invisible.
            EngineLoop.Step(30);
            Assert.Equal(1f, merge.color.a);
            Assert.Equal(0f, swing.color.a);

            // Space merges the players, as the next check confirms, and the two hints swap alpha.
            EngineLoop.Press(KeyCode.Space);
            EngineLoop.Step(40);
            Assert.True(PlayerInfo.Instance.PlayersMerged);
            Assert.Equal(0f, merge.color.a);
            Assert.Equal(1f, swing.color.a);
            AssertNoExceptions();
        }
    }
}
