/*
 * Checks that a JobScheduler with two workers runs a job on a thread other than the test's and
 * runs the job's callback back on the test's thread. The callback only runs when the JobPump
 * component calls ProcessCompleteMainThread from Update, and that happens on each engine step.
 */
using System;
using DaltaFen.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests.Library
{
    // JobScheduler and BackgroundJob
    public class JobSchedulerTests
    {
        [Fact]
        public void JobRunsOnAWorkerAndItsCallbackOnTheMainThread()
        {
            UnityEngine.EngineLoop.Reset();
            int mainThread = Environment.CurrentManagedThreadId;
            int jobThread = 0;
            int callbackThread = 0;

            using (var scheduler = new JobScheduler(2))
            {
                var pump = new GameObject("Jobs").AddComponent<JobPump>();
                // The pump has to get its scheduler before the first Step, because its Update
                // reads Scheduler without a null check.
                pump.Scheduler = scheduler;
                scheduler.AddJobMain(() => jobThread = Environment.CurrentManagedThreadId, () => callbackThread = Environment.CurrentManagedThreadId);

                // Thread ids start at 0, meaning not yet run. The loop ends once the callback has
                // recorded its id, or after 1000 steps of about 1 ms each.
                for (int frame = 0; frame < 1000 && callbackThread == 0; frame++)
                {
                    System.Threading.Thread.Sleep(1);
                    EngineLoop.Step();
                }
            }

            // A zero here means the job never ran before the loop gave up.
            Assert.NotEqual(0, jobThread);
            Assert.NotEqual(mainThread, jobThread);
            Assert.Equal(mainThread, callbackThread);
        }

        /// <summary>
        /// Hands finished jobs' callbacks to the main thread once a frame.
        /// </summary>
        class JobPump : MonoBehaviour
        {
            public JobScheduler Scheduler;

            void Update()
            {
                Scheduler.ProcessCompleteMainThread();
            }
        }
    }
}
