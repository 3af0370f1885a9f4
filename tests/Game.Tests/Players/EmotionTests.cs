using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Players
{
    // Emotions and faces
    public class EmotionTests
    {
        private static PlayerData One
        {
            get { return PlayerLevel.One; }
        }

        /// <summary>An expression asset whose eye and mouth sets share its name (the characters hold them all).</summary>
        private static EmotionData Emotion(string expression, EmotionPriority priority)
        {
            ExpressionData data = ScriptableObject.CreateInstance<ExpressionData>();
            data.name = expression;
            Serialized.Set(data, "eyeName", expression);
            Serialized.Set(data, "mouthName", expression);
            EmotionData emotion = new EmotionData();
            emotion.ExpressionData = data;
            emotion.Priority = priority;
            return emotion;
        }

        /// <summary>The expression the player's face shows: the one whose iris and mouth sprites (blank
        /// placeholders named after it) the face's renderers hold, with its whites, all that player's own.</summary>
        private static string Face(PlayerData player)
        {
            Sprite iris = GameObject.Find(player.GameObject.name + "- eye iris renderer").GetComponent<SpriteRenderer>().sprite;
            Sprite whites = GameObject.Find(player.GameObject.name + "- eye whites renderer").GetComponent<SpriteRenderer>().sprite;
            Sprite mouth = GameObject.Find(player.GameObject.name + "- mouth renderer").GetComponent<SpriteRenderer>().sprite;
            if (iris == null)
            {
                return null;
            }
            string expression = iris.name.Substring(0, iris.name.Length - "Iris".Length);
            Assert.Same(player.GraphicsData.CharacterData.GetEyeData(expression).IrisSprite, iris);
            Assert.Same(player.GraphicsData.CharacterData.GetMouthData(expression).Sprite, mouth);
            // Mid-blink the whites show the blink sprite.
            Assert.Contains(whites, new[] { player.GraphicsData.CharacterData.GetEyeData(expression).WhitesSprite, player.GraphicsData.CharacterData.EyeBlinkSprite });
            return expression;
        }

        [Fact]
        public void InsideAnEmotionZoneThePlayersFaceTakesItsExpression()
        {
            TestWorld.Fresh();
            using PlayerLevel level = PlayerLevel.Load(() =>
            {
                GameObject zone = new GameObject("Scary Zone");
                zone.transform.position = new Vector2(4f, 1f);
                zone.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
                // A scene stores an unset string field as "".
                Serialized.Set(zone.AddComponent<Zone>(), "zoneGroup", string.Empty);
                Serialized.Set(zone.AddComponent<EmotionZone>(), "emotion", Emotion("Squint", EmotionPriority.High));
            });
            Assert.Equal("Idle", Face(One));

            PlayerLevel.Walk(KeyCode.RightArrow, () => One.Transform.position.x > 4f, 90);
            Assert.True(PlayerLevel.StepUntil(() => Face(One) == "Squint", 30));
            PlayerLevel.Walk(KeyCode.LeftArrow, () => One.Transform.position.x < 1f, 90);
            Assert.True(PlayerLevel.StepUntil(() => Face(One) == "Idle", 60));
            Assert.Equal("Idle", Face(PlayerLevel.Two));
            // The face's jelly body stayed on the player all the while (within its ring, radius 0.5).
            Vector3 body = One.GraphicsData.JellySprite.JellySprite.transform.position;
            Assert.True(Vector2.Distance(body, One.Transform.position) < 0.5f, "jelly body at " + body);
            level.AssertNoExceptions();
        }

        [Fact]
        public void AfterWalkingThePlayersJellyBodyStandsUprightAgainWithTheFaceOnIt()
        {
            TestWorld.Fresh();
            using PlayerLevel level = PlayerLevel.Load();
            // Walking pushes the top of the body; half a second after stopping it stands upright again.
            PlayerLevel.Hold(KeyCode.A, 60);
            EngineLoop.Step(30);
            JellySprite jelly = PlayerLevel.Two.GraphicsData.JellySprite.JellySprite;
            Vector3 centre = jelly.CentralPoint.transform.position;
            Assert.True(jelly.ReferencePoints[3].transform.position.y > centre.y, "top point at " + jelly.ReferencePoints[3].transform.position);
            Bounds ring = new Bounds(centre, Vector3.zero);
            foreach (JellySprite.ReferencePoint point in jelly.ReferencePoints)
            {
                ring.Encapsulate(point.transform.position);
            }
            foreach (string part in new[] { "- eye iris renderer", "- eye whites renderer", "- mouth renderer" })
            {
                Vector3 position = GameObject.Find(PlayerLevel.Two.GameObject.name + part).transform.position;
                Assert.True(ring.Contains(new Vector3(position.x, position.y, centre.z)), part + " at " + position + ", ring " + ring);
            }
            level.AssertNoExceptions();
        }

        [Fact]
        public void AStateIdleOfMatchedPriorityOutranksALowerEventWhichThenShowsUntilItTimesOut()
        {
            TestWorld.Fresh();
            ProximityEmotion critter = null;
            using PlayerLevel level = PlayerLevel.Load(() =>
            {
                GameObject go = new GameObject("Critter");
                go.transform.position = new Vector2(10f, 0.5f);
                critter = go.AddComponent<ProximityEmotion>();
                Serialized.Set(critter, "emotion", Emotion("Happy", EmotionPriority.VeryHigh));
                Serialized.Set(critter, "distance", 1.5f);
                Serialized.Set(critter, "fireOnce", true);
                Serialized.Set(critter, "emotionTime", 1f);
            });

            // The level has taught the trampoline (as AddPlayerAbilityEventResponder does).
            One.GameObject.GetComponent<ControlMappingComponent>().UnlockAbility(Ability.Name.Trampoline);

            // Flattened into a trampoline, player one's face shows it.
            EngineLoop.SetKey(KeyCode.DownArrow, true);
            Assert.True(PlayerLevel.StepUntil(() => Face(One) == "Trampoline", 30));

            // A critter comes close: its (lower) happy event does not show over the trampoline.
            critter.transform.position = One.Transform.position + new Vector3(1f, 0f);
            EngineLoop.Step(30);
            Assert.Equal("Trampoline", Face(One));

            // Back in shape, the event shows for the rest of its second, then the face goes idle
            // and the critter, still close, does not fire again.
            EngineLoop.SetKey(KeyCode.DownArrow, false);
            Assert.True(PlayerLevel.StepUntil(() => Face(One) == "Happy", 10));
            Assert.True(PlayerLevel.StepUntil(() => Face(One) == "Idle", 60));
            EngineLoop.Step(60);
            Assert.Equal("Idle", Face(One));
            level.AssertNoExceptions();
        }
    }
}
