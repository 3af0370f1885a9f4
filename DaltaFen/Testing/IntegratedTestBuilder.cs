/*
 * Collects the definition of one integrated test through chained calls from the test method. These
 * cover asserts checked every frame, once at a time, repeatedly at an interval or once at the end,
 * plus timed commands, pass and failure callbacks, tracked objects and fields, and failure output.
 * Each registering method appends to its own list and returns the builder. IntegratedTest reads
 * the lists after the method returns and schedules them, and it listens to the two events so Pass
 * and Fail end the test at once.
 */
namespace DaltaFen.Testing
{
   using System;
   using System.Collections;
   using System.Collections.Generic;
   using UnityEngine;

   using DaltaFen.Helper;

   public class IntegratedTestBuilder
   {
      internal IEnumerable<TimedAssert> TimeAsserts { get { return timeAsserts; } }
      internal IEnumerable<TimedAssert> IntervalAsserst { get { return intervalAsserts; } }
      internal IEnumerable<Assert> FrameAsserts { get { return frameAsserts; } }
      internal IEnumerable<TimedCommands> TimeCommands { get { return timeCommands; } }
      internal IEnumerable<Action> SuccessCallbacks { get { return successCallbacks; } }
      internal IEnumerable<Action> FailureCallbacks { get { return failureCallbacks; } }
      internal IEnumerable<string> FailureOutputMessages { get { return failureOutputMessages; } }
      internal IEnumerable<Func<string>> FailureOutputCallbacks { get { return failureOutputCallbacks; } }
      internal IEnumerable<Func<IEnumerable<string>>> FailureOutputCollectionCallbacks { get { return failureOutputCollectionCallbacks; } }



      /// <summary>
      /// Set at most once by FinalAssert; while it is null, Errors reports the test as invalid.
      /// </summary>
      internal TimedAssert FinalTimedAssert { get; private set; }
      internal IntegratedTestData TestData { get { return testData; } }

      internal event Action<string> TestFailImmediatly;
      internal event Action TestPassImmediatly;


      /// <summary>
      /// The single data object passed to every predicate and command of this test; tracked objects
      /// and fields are added to it.
      /// </summary>
      private IntegratedTestData testData = new IntegratedTestData();

      private List<Assert> frameAsserts = new List<Assert>();
      private List<TimedAssert> timeAsserts = new List<TimedAssert>();
      private List<TimedAssert> intervalAsserts = new List<TimedAssert>();
      private List<TimedCommands> timeCommands = new List<TimedCommands>();
      private List<Action> successCallbacks = new List<Action>();
      private List<Action> failureCallbacks = new List<Action>();
      private List<string> failureOutputMessages = new List<string>();
      private List<Func<string>> failureOutputCallbacks = new List<Func<string>>();
      private List<Func<IEnumerable<string>>> failureOutputCollectionCallbacks = new List<Func<IEnumerable<string>>>();


      /// <summary>
      /// Only code in this assembly can create a builder; test methods receive the one
      /// IntegratedTest makes.
      /// </summary>
      internal IntegratedTestBuilder(){}

      /// <summary>
      /// The predicate is checked on every runner update while the test is running, and the first
      /// false result fails the test under assertName.
      /// </summary>
      public IntegratedTestBuilder FrameAssert(Predicate<IntegratedTestData> predicate, string assertName)
      {
         frameAsserts.Add(new Assert()
            {
               AssertPredicate = predicate,
               Name = assertName
            });

         return this;
      }

      /// <summary>
      /// The predicate is checked once at the given time; false fails the test and true changes
      /// nothing.
      /// </summary>
      public IntegratedTestBuilder TimeAssert(Predicate<IntegratedTestData> predicate, float time, string assertName)
      {
         timeAsserts.Add(new TimedAssert()
            {
               Assert = new Assert()
               {
                  AssertPredicate = predicate,
                  Name = assertName,
               },
               Time = time
            });

         return this;
      }

      /// <summary>
      /// Here time is the interval between repeated checks, which stop after the first failure.
      /// </summary>
      public IntegratedTestBuilder IntervalAssert(Predicate<IntegratedTestData> predicate, float time, string assertName)
      {
         intervalAsserts.Add(new TimedAssert()
            {
               Assert = new Assert()
               {
                  AssertPredicate = predicate, 
                  Name = assertName,
               },
               Time = time
            });

         return this;
      }

      /// <summary>
      /// A second call throws. The final predicate decides pass or fail unless an earlier assert
      /// has already failed.
      /// </summary>
      public IntegratedTestBuilder FinalAssert(Predicate<IntegratedTestData> predicate, float time, string assertName)
      {
         if(FinalTimedAssert != null)
            throw new InvalidOperationException("Attempt to add a second 'Final Assert' to the test builder");

         FinalTimedAssert = new TimedAssert()
            {
               Assert = new Assert()
               {
                  AssertPredicate = predicate, 
                  Name = assertName,
               },
               Time = time
            };

         return this;
      }

      /// <summary>
      /// Run by the runner when the test ends as Passed.
      /// </summary>
      public IntegratedTestBuilder Success(Action callback)
      {
         successCallbacks.Add(callback);

         return this;
      }

      public IntegratedTestBuilder Failure(Action callback)
      {
         failureCallbacks.Add(callback);

         return this;
      }

      /// <summary>
      /// Tracked objects are found later by name through IntegratedTestData.GetGameobject.
      /// </summary>
      public IntegratedTestBuilder TrackGameobject(ObjectBuilder gameobjectBuilder)
      {
         testData.AddGameobject(gameobjectBuilder.GameObject);

         return this;
      }

      public IntegratedTestBuilder TrackGameobject(GameObject gameobject)
      {
         testData.AddGameobject(gameobject);

         return this;
      }

      public IntegratedTestBuilder TimedCommand(Action<IntegratedTestData> command, float time)
      {
         timeCommands.Add(new TimedCommands(){Command = command, Time = time});

         return this;
      }

      /// <summary>
      /// propertyName must name an instance field, not a C# property. If no such field is found, an
      /// error is recorded and the test stops with Error before anything is scheduled.
      /// </summary>
      public IntegratedTestBuilder TrackProperty(MonoBehaviour behaviour, string propertyName, string trackingName)
      {
         testData.AddTrackedProperty(behaviour, propertyName, trackingName);         

         return this;
      }

      public IntegratedTestBuilder FailureOutput(string message)
      {
         failureOutputMessages.Add(message);

         return this;
      }

      /// <summary>
      /// The callback is evaluated when the failure log is saved, not when it is registered.
      /// </summary>
      public IntegratedTestBuilder FailureOutput(Func<string> callback)
      {
         failureOutputCallbacks.Add(callback);

         return this;
      }

      public IntegratedTestBuilder FailureOutput(Func<IEnumerable<string>> callback)
      {
         failureOutputCollectionCallbacks.Add(callback);

         return this;
      }

      /// <summary>
      /// Does nothing if no handler is attached; when run by IntegratedTest, it sets the state to
      /// Passed at once.
      /// </summary>
      public void Pass()
      {
         if(TestPassImmediatly != null)
            TestPassImmediatly();
      }

      public void Fail(string reason = "")
      {
         if(TestFailImmediatly != null)
            TestFailImmediatly(reason);
      }      

      /// <summary>
      /// Lists each missing tracked field, then a missing final assert. The iterator is lazy, so it
      /// reflects the builder each time it is enumerated.
      /// </summary>
      internal IEnumerable<string> Errors()
      {
        foreach( var err in testData.GetTrackedPropertyErrors() )
         {
            yield return err;
         }

        if(FinalTimedAssert == null)
           yield return "This test requires a 'Final Assert'";
      }

      public class Assert
      {
         public Predicate<IntegratedTestData> AssertPredicate;
         public string Name;
      }

      public class TimedAssert
      {
         public Assert Assert;
         public float Time;
      }

      public class TimedCommands
      {
         public Action<IntegratedTestData> Command;
         public float Time;
      }
   }
}
