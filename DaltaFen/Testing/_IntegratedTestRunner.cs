/*
 * Drives one IntegratedTest as a MonoBehaviour. Start runs the test's set-up, so the test must be
 * assigned by SetTest or serialization first. Each Update checks frame asserts while the state is
 * Running. The first Update with any other state runs the matching callbacks, saves the log on
 * failure, disables the runner and raises TestComplete.
 */
namespace DaltaFen.Testing
{
   using System;
   using UnityEngine;

   using Object = UnityEngine.Object;

   public class _IntegratedTestRunner : MonoBehaviour
   {
      [SerializeField] IntegratedTest test;      
      public IntegratedTest Test { get { return test; } }

      public event Action TestComplete;

      public void SetTest(IntegratedTest test)
      {
         this.test = test;
      }

      void Start()
      {         
         test.RunTestStart();
      }

      void Update()
      {
         // Any state other than Running ends the test, including Error from RunTestStart. EndTest
         // runs once: it disables the runner, which stops these updates.
         if(test.CurrentState != IntegratedTestState.Running)
            EndTest();
         else
            test.RunTestUpdate();
      }

      /// <summary>
      /// Passed runs the success callbacks. Failed runs the failure callbacks and then saves the
      /// failure log. Error or any other state runs neither and saves no log.
      /// </summary>
      void EndTest()
      {
         if(test.CurrentState == IntegratedTestState.Passed)
         {
            foreach(var callback in test.TestBuilder.SuccessCallbacks)
               callback();
         }
         else if(test.CurrentState == IntegratedTestState.Failed)
         {
            foreach(var callback in test.TestBuilder.FailureCallbacks)
               callback();

            test.SavFaillog();
         }

         enabled = false;

         if(TestComplete != null)
            TestComplete();
         
      }
      
   }
}
