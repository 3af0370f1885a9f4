/*
 * Stores one integrated test as a ScriptableObject: its name, group, target static method, state,
 * last run time, last error and saved failure output. InitTest records the method by
 * declaring-type name and method name and checks its signature. RunTestStart calls that method
 * with a fresh builder, then either marks the test as Error or schedules the final assert, the
 * timed and interval asserts and the timed commands. RunTestUpdate checks the frame asserts on
 * each call. The builder's Pass and Fail events, and every failed assert, write the state
 * directly, and the runner ends the test once the state leaves Running.
 */
namespace DaltaFen.Testing
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using System.Reflection;
   using UnityEngine;

   using DaltaFen.Helper;

   public class IntegratedTest : ScriptableObject
   {   
      [HideInInspector][SerializeField]string testName;
      [HideInInspector][SerializeField]string testGroup;
      [HideInInspector][SerializeField]IntegratedTestState currentState;
      /// <summary>
      /// DateTime ticks of the latest RunTestStart; 0 means never run, which HasRun and LastRun
      /// rely on.
      /// </summary>
      [HideInInspector][SerializeField]long lastRun;
      /// <summary>
      /// The method is stored as two name strings rather than a MethodInfo, and the method property
      /// resolves it again from them.
      /// </summary>
      [HideInInspector][SerializeField]string testMethodDeclaringTypeName;
      [HideInInspector][SerializeField]string testMethod;
      [HideInInspector][SerializeField]string lastTestError;
      [HideInInspector][SerializeField]IntegratedTest nextText;
      [HideInInspector][SerializeField]string[] scenePaths;

      [SerializeField]List<string> failureOutput;

      /// <summary>
      /// Cache for the method property. It is not serialized, so after a reload the method is
      /// looked up again by name.
      /// </summary>
      MethodInfo _method;
      /// <summary>
      /// Created anew by each RunTestStart and null before the first run, which FinalAssertTime and
      /// TestData guard against.
      /// </summary>
      IntegratedTestBuilder testBuilder;

      public string TestName{ get { return testName; } }
      public string TestGroup { get { return testGroup; } }
      public IntegratedTestState CurrentState { get { return currentState; } }
      public DateTime LastRun { get { return new DateTime(lastRun); } }

      /// <summary>
      /// Returns 0 when there is no builder yet or the builder has no final assert, because either
      /// case throws the null reference that is caught here.
      /// </summary>
      public float FinalAssertTime
      {
         get
         {
            try
            {
               return testBuilder.FinalTimedAssert.Time;
            }
            catch( NullReferenceException e)
            {
               return 0f;
            }
         }
      }

      public bool HasRun { get { return lastRun > 0; }}

      public string TestMethodDeclaryingTypeName { get { return testMethodDeclaringTypeName; } }
      public string TestMethod { get { return testMethod; } }
      public string LastTestError { get { return lastTestError; } }

      public IntegratedTest NextText { get { return nextText; } set { nextText = value; } }
      public string[] ScenePaths{ get { return scenePaths; } set{ scenePaths = value; } }

      /// <summary>
      /// Set only by InitTest and not serialized, so after a reload it is null and TestMethodValid
      /// reports true.
      /// </summary>
      public string TestMethodError { get; private set; }
      public bool TestMethodValid { get { return string.IsNullOrEmpty(TestMethodError); } }

      /// <summary>
      /// Before any run this returns a fresh, empty IntegratedTestData rather than null.
      /// </summary>
      public IntegratedTestData TestData
      {
         get
         {
            try
            {
               return testBuilder.TestData;
            }
            catch(NullReferenceException e)
            {
               return new IntegratedTestData();
            }
         }
      }
      
      public IEnumerable<string> FailureOutput { get { return failureOutput; } }

      internal IntegratedTestBuilder TestBuilder { get { return testBuilder; } }

      /// <summary>
      /// Searches only the assembly that ReflectionUtilities returns for UnityAssemblies.Main,
      /// matching static or instance methods of any visibility.
      /// </summary>
      MethodInfo method
      { 
         get 
         {
            if(_method == null)
            {              
               _method = ReflectionUtilities.GetUnityAssembly(UnityAssemblies.Main)
                    .GetType(testMethodDeclaringTypeName)
                    .GetMethod(testMethod, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            }

            return _method;
         } 
      }

      /// <summary>
      /// Resets the test to Pending and unrun, stores the method's identity, and records in
      /// TestMethodError why the method cannot run; an empty string means it is valid.
      /// </summary>
      public void InitTest(string testName, string testGroup, MethodInfo method)
      {
         currentState = IntegratedTestState.Pending;
         this.testName = testName;
         this.testGroup = testGroup;
         lastRun = 0;
         GetMethodName(method, out testMethodDeclaringTypeName, out testMethod);

         if(method == null)
            TestMethodError = "Could not load given method";
         else
         {
            // The method must take exactly one IntegratedTestBuilder and be static, because
            // RunTestStart invokes it with a null target and the builder as its only argument.
            if(method.GetParameters().Length != 1 || method.GetParameters()[0].ParameterType != typeof(IntegratedTestBuilder))
            {
               TestMethodError = "Method must have a single parameter of type 'IntegratedTestBuilder'";
            }
            else if(!method.IsStatic)
               TestMethodError = "Method must be static";
            else
               TestMethodError = string.Empty;
         }
      }

      #region Test running

      public void RunTestStart()
      {
         currentState = IntegratedTestState.Running;
         lastRun = DateTime.Now.Ticks;
         testBuilder = new IntegratedTestBuilder();
         // These handlers are attached before the invoke, so Pass or Fail called during the test
         // method or later change the state.
         testBuilder.TestFailImmediatly += FailImmediatly;
         testBuilder.TestPassImmediatly += PassImmediatly;
         method.Invoke(null, new object[]{ testBuilder });


         // Errors come from tracked fields that could not be found or from a missing final assert.
         // In either case nothing is scheduled, and the errors are joined by newlines, so "a" and
         // "b" become "a\nb".
         if(testBuilder.Errors().Any())
         {
            currentState = IntegratedTestState.Error;
            lastTestError = testBuilder.Errors().Aggregate((a,b) => (a+"\n"+b));
         }
         else
         {
            // Every callback is scheduled here, after the test method has returned, with the final
            // assert first.
            CoroutineUtilities.DelayedCallback(testBuilder.FinalTimedAssert.Time, Assert);

            foreach(var timed in testBuilder.TimeAsserts)
               SetupTimedAssert(timed);

            foreach(var interval in testBuilder.IntervalAsserst)
               SetupIntervalAssert(interval);

            foreach(var command in testBuilder.TimeCommands)
               SetupTimedCommand(command);
         }

      }

      /// <summary>
      /// Builds the saved output in this order: fixed messages, then one entry per string callback
      /// (a null callback adds a null entry), then every line from each collection callback. The
      /// callbacks run now, so they report the state at the end of the test.
      /// </summary>
      public void SavFaillog()
      {
         var failureMessages = testBuilder.FailureOutputMessages;
         var failureCallbacks = testBuilder.FailureOutputCallbacks.Select(callback => ((callback != null) ? callback() : null));
         var failureCollectionCallbacks = testBuilder.FailureOutputCollectionCallbacks.SelectMany(callback => ((callback != null) ? callback() : null));

         failureOutput = failureMessages.Concat(failureCallbacks).Concat(failureCollectionCallbacks).ToList();
      }


      /// <summary>
      /// Handler for the builder's Pass; leaving Running is the signal the runner's Update waits
      /// for.
      /// </summary>
      void PassImmediatly()
      {
         currentState = IntegratedTestState.Passed;
      }

      void FailImmediatly(string reason)
      {
         lastTestError = reason;
         currentState = IntegratedTestState.Failed;
      }

      /// <summary>
      /// The callback returns false once it has recorded a failure and true while the predicate
      /// holds.
      /// </summary>
      void SetupIntervalAssert(IntegratedTestBuilder.TimedAssert assert)
      {
         CoroutineUtilities.IntervalCallback(assert.Time, ()=>
            {

               if(!assert.Assert.AssertPredicate(testBuilder.TestData))
               {
                  lastTestError = string.Format("Assert '{0}' failed", assert.Assert.Name);
                  currentState = IntegratedTestState.Failed;

                  return false;
               }

               return true;
            });
      }

      /// <summary>
      /// If an earlier assert has already failed, the final check is skipped so that failure's
      /// reason is kept; otherwise the final predicate alone decides Passed or Failed.
      /// </summary>
      void Assert()
      {
         if(currentState == IntegratedTestState.Failed)
            return;

         if(testBuilder.FinalTimedAssert.Assert.AssertPredicate(testBuilder.TestData))
         {
            currentState = IntegratedTestState.Passed;
         }
         else
         {
            lastTestError = string.Format("Assert '{0}' failed", testBuilder.FinalTimedAssert.Assert.Name);
            currentState = IntegratedTestState.Failed;
         }
      }

      /// <summary>
      /// A timed assert can only fail the test; when its predicate holds, nothing changes.
      /// </summary>
      void SetupTimedAssert(IntegratedTestBuilder.TimedAssert assert)
      {
         CoroutineUtilities.DelayedCallback(assert.Time, ()=>
            {
               if(!assert.Assert.AssertPredicate(testBuilder.TestData))
               {
                  lastTestError = string.Format("Assert '{0}' failed", assert.Assert.Name);
                  currentState = IntegratedTestState.Failed;
               }
            });
      }

      /// <summary>
      /// Commands run against the shared test data at their scheduled time and do not change the
      /// test state.
      /// </summary>
      void SetupTimedCommand(IntegratedTestBuilder.TimedCommands command)
      {
         CoroutineUtilities.DelayedCallback(command.Time, ()=>command.Command(testBuilder.TestData));
      }

      /// <summary>
      /// Checks the frame asserts in the order they were added and stops at the first failure, so
      /// only that assert's name is reported.
      /// </summary>
      public void RunTestUpdate()
      {
         foreach(var assert in testBuilder.FrameAsserts)
         {
            if(!assert.AssertPredicate(testBuilder.TestData))
            {
               lastTestError = string.Format("Assert '{0}' failed", assert.Name);
               currentState = IntegratedTestState.Failed;
               return;
            }
         }
      }

      #endregion

      /// <summary>
      /// Matches on declaring type full name and method name only, so overloads with the same name
      /// match the same test.
      /// </summary>
      public bool IsMatch(MethodInfo method)
      {
         string methodTypeName, methodName;
         GetMethodName( method, out methodTypeName, out methodName);

         return methodTypeName == testMethodDeclaringTypeName && methodName == testMethod;
      }

      private void GetMethodName(MethodInfo method, out string declaringTypeName, out string methodName)
      {
         declaringTypeName = method.DeclaringType.FullName;
         methodName        = method.Name;
      }
   }
}
