/*
 * Declares three integrated test methods, each tagged with a name and group. The methods build
 * their test through IntegratedTestBuilder: timed commands move a tracked box, frame asserts check
 * every frame, and a final assert gives the verdict at a set time. Run finds a method by its name,
 * sets up an IntegratedTest and a runner the way the test scene does, and steps 90 frames. The
 * test then reads the state, error text, failure output and completion count.
 */
using System.Linq;
using System.Reflection;
using DaltaFen.Helper;
using DaltaFen.Testing;
using UnityEngine;
using Xunit;

namespace Game.Tests.Library
{
    // Integrated tests
    public class IntegratedTestTests
    {
        /// <summary>
        /// Static because the builder callback has no instance. Only the second fact resets it to 0
        /// before use.
        /// </summary>
        static int failureCallbacks;

        [IntegratedTest("Box is pushed", "Library")]
        static void BoxIsPushed(IntegratedTestBuilder builder)
        {
            // The box moves to x=1 at 0.5 s, must never have a negative x on any frame, and must
            // be at x=1 at the 1 s check.
            builder.TrackGameobject(ObjectBuilder.CreateNew("Box", Vector3.zero, Quaternion.identity, null))
                .TimedCommand(data => data.GetGameobject("Box").transform.position = new Vector3(1, 0, 0), 0.5f)
                .FrameAssert(data => data.GetGameobject("Box").transform.position.x >= 0, "Box never moves back")
                .FinalAssert(data => data.GetGameobject("Box").transform.position.x == 1, 1f, "Box was pushed");
        }

        [IntegratedTest("Box is pushed back before it is pushed", "Library")]
        static void BoxIsPushedBackBeforeItIsPushed(IntegratedTestBuilder builder)
        {
            // The push back to x=-1 at 0.25 s breaks the frame assert before the final check, so
            // the error names "Box never moves back".
            builder.TrackGameobject(ObjectBuilder.CreateNew("Box", Vector3.zero, Quaternion.identity, null))
                .TimedCommand(data => data.GetGameobject("Box").transform.position = new Vector3(-1, 0, 0), 0.25f)
                .TimedCommand(data => data.GetGameobject("Box").transform.position = new Vector3(1, 0, 0), 0.5f)
                .FrameAssert(data => data.GetGameobject("Box").transform.position.x >= 0, "Box never moves back")
                .FinalAssert(data => data.GetGameobject("Box").transform.position.x == 1, 1f, "Box was pushed");
        }

        [IntegratedTest("Box is never pushed", "Library")]
        static void BoxIsNeverPushed(IntegratedTestBuilder builder)
        {
            // Nothing moves the box, so the final assert fails at 0.5 s. The failure callback and
            // the output text record that failure.
            builder.TrackGameobject(new GameObject("Box"))
                .Failure(() => failureCallbacks++)
                .FailureOutput("The box stayed at the origin")
                .FinalAssert(data => data.GetGameobject("Box").transform.position.x == 1, 0.5f, "Box was pushed");
        }

        [Fact]
        public void TestMethodsFoundByReflectionRunToTheirVerdict()
        {
            var passed = Run("Box is pushed", out _);
            Assert.Equal(IntegratedTestState.Passed, passed.CurrentState);

            var failed = Run("Box is never pushed", out _);
            Assert.Equal(IntegratedTestState.Failed, failed.CurrentState);
            // The error text has the form "Assert '<name>' failed", using the failing assert's
            // name.
            Assert.Equal("Assert 'Box was pushed' failed", failed.LastTestError);

            var movedBack = Run("Box is pushed back before it is pushed", out _);
            Assert.Equal(IntegratedTestState.Failed, movedBack.CurrentState);
            Assert.Equal("Assert 'Box never moves back' failed", movedBack.LastTestError);
        }

        [Fact]
        public void RunnerEndsAFinishedTestOnlyOnce()
        {
            failureCallbacks = 0;
            var failed = Run("Box is never pushed", out int completions);

            Assert.Equal(IntegratedTestState.Failed, failed.CurrentState);
            // The test ends at 0.5 s but runs to 1.5 s, so a count of 1 shows the runner does not
            // complete it again on later frames.
            Assert.Equal(1, completions);
            Assert.Equal(1, failureCallbacks);
            Assert.Equal(new[] { "The box stayed at the origin" }, failed.FailureOutput);
        }

        /// <summary>
        /// Sets up the named [IntegratedTest] method of this class under a runner, as the test
        /// scene does, and runs 90 frames (1.5 s).
        /// </summary>
        static IntegratedTest Run(string testName, out int completions)
        {
            UnityEngine.EngineLoop.Reset();
            // Single throws unless exactly one method carries the given test name, so duplicate
            // names in this class would break Run.
            var method = typeof(IntegratedTestTests).GetMethods(BindingFlags.Static | BindingFlags.NonPublic)
                .Single(m => m.GetCustomAttribute<IntegratedTestAttribute>()?.TestName == testName);
            var attribute = method.GetCustomAttribute<IntegratedTestAttribute>();

            var test = ScriptableObject.CreateInstance<IntegratedTest>();
            test.InitTest(attribute.TestName, attribute.TestGroup, method);
            // InitTest must accept the method before the runner takes it.
            Assert.True(test.TestMethodValid);
            // The test looks its method up by name in the game's (Main) assembly. These methods
            // live in the test assembly, so the method is handed over as already looked up.
            typeof(IntegratedTest).GetField("_method", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(test, method);

            var runner = new GameObject("Test runner").AddComponent<_IntegratedTestRunner>();
            runner.SetTest(test);
            int completed = 0;
            // The handler is subscribed before any frame is stepped, so no completion is missed.
            runner.TestComplete += () => completed++;

            EngineLoop.Step(90);
            completions = completed;
            return test;
        }
    }
}
