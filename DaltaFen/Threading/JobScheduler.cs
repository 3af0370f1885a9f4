/*
 * Runs queued jobs on background threads and can hand completion callbacks to whichever thread
 * calls ProcessCompleteMainThread. The AddJob overloads push jobs onto a shared queue under its
 * lock. Each worker loops, dequeuing and running one job at a time until shutdownThreads is set.
 * AddJobMain only has the worker queue its callback for later. After shutdown, jobs still in the
 * queue are never run.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DaltaFen.Utilities;
using UnityEngine;

namespace DaltaFen.Threading
{
    public class JobScheduler : IDisposable
    {
        private const ThreadPriority BackgroundPriority = ThreadPriority.Lowest;


        private Thread[] threadpool;
        private bool shutdownThreads = false;

        private Queue<BackgroundJob> jobQueue = new Queue<BackgroundJob>();
        private Queue<System.Action> completeMainThreadCallbacks = new Queue<Action>();

        /// <summary>
        /// Outside the editor this is one worker fewer than the processor count, but at least one:
        /// 8 cores give 7 workers and 1 core gives 1.
        /// </summary>
        public JobScheduler()
        {
            // Do only one thread in the editor so it doesn't glitch out on start then create all other threads.
            InitialiseThreads(Application.isEditor ? 1 : Math.Max(1, Environment.ProcessorCount - 1));
        }

        public JobScheduler(int threadCount)
        {
            InitialiseThreads(threadCount);
        }

        /// <summary>
        /// Workers start at once at the lowest priority, so jobs may be added as soon as
        /// construction returns.
        /// </summary>
        private void InitialiseThreads(int threadCount)
        {
            threadpool = new Thread[threadCount];
            for (int x = 0; x < threadCount; x++)
            {
                threadpool[x] = new Thread(RunThread);
                threadpool[x].Priority = BackgroundPriority;
                threadpool[x].Start();
            }
        }

        /// <summary>
        /// Add a job that extends BackgroundJob.
        /// </summary>
        public void AddJob(BackgroundJob job)
        {
            lock (jobQueue)
            {
                jobQueue.Enqueue(job);
            }
        }

        public void AddJob(System.Action jobFunc, System.Action onComplete = null)
        {
            LambdaBackgroundJob job = new LambdaBackgroundJob(jobFunc);
            if (onComplete != null)
                job.OnComplete += onComplete;
            AddJob(job);
        }

        /// <summary>
        /// If the job throws, Process never raises OnComplete, so onCompleteMainThread is never
        /// queued.
        /// </summary>
        public void AddJobMain(System.Action jobFunc, System.Action onCompleteMainThread)
        {
            LambdaBackgroundJob job = new LambdaBackgroundJob(jobFunc);
            job.OnComplete += () =>
            {
                lock (completeMainThreadCallbacks)
                {
                    completeMainThreadCallbacks.Enqueue(onCompleteMainThread);
                }
            };

            AddJob(job);
        }

        public void ShutdownBackgroundThreads()
        {
            if (threadpool != null)
            {
                // Workers check the flag only between jobs, so each finishes its current job
                // before exiting, and Join waits for that.
                shutdownThreads = true;
                foreach (var thread in threadpool)
                {
                    if (thread.ThreadState == ThreadState.Running)
                        thread.Join();
                }

                // Later calls, such as Dispose after an explicit shutdown, then do nothing.
                threadpool = null;
            }
        }

        /// <summary>
        /// Callbacks run on the calling thread in the order their jobs finished, with the queue
        /// locked the whole time.
        /// </summary>
        public void ProcessCompleteMainThread()
        {
            lock (completeMainThreadCallbacks)
            {
                while (completeMainThreadCallbacks.Count > 0)
                {
                    var onCompleteCallback = completeMainThreadCallbacks.Dequeue();
                    onCompleteCallback.Invoke();
                }
            }
        }

        private void RunThread()
        {
            while (!shutdownThreads)
            {
                BackgroundJob nextJob = null;
                lock (jobQueue)
                {
                    if (jobQueue.Count > 0)
                        nextJob = jobQueue.Dequeue();
                }

                if (nextJob != null)
                {
                    // A failing job is logged and the worker carries on, so one exception does not
                    // end the thread.
                    try
                    {
                        nextJob.Process();
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError(ex);
                    }
                }
            }
        }

        public void Dispose()
        {
            ShutdownBackgroundThreads();
        }
    }
    
    
    class LambdaBackgroundJob : BackgroundJob
    {
        private System.Action processFunc;

        public LambdaBackgroundJob(System.Action processFunc)
        {
            this.processFunc = processFunc;
        }

        public override void ProcessJob()
        {
            processFunc();
        }
    }

}
