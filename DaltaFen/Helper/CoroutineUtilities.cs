using System;
using System.Collections;
using UnityEngine;

namespace DaltaFen.Helper
{
    /// <summary>
    /// Callbacks run by coroutines on the game's LifetimeManager, so they outlive the object and
    /// the scene that started them. Waits use scaled time.
    /// </summary>
    public static class CoroutineUtilities
    {
        /// <summary>
        /// Calls onProgress each frame with the share of the duration that has passed, from 0 up to
        /// exactly 1 on the last call, then onComplete.
        /// </summary>
        public static Coroutine TransitionCallback(float duration, Action<float> onProgress, Action onComplete = null)
        {
            return LifetimeManager.Instance.StartCoroutine(TransitionCoroutine(duration, onProgress, onComplete));
        }

        public static Coroutine DelayedCallback(float delay, Action callback)
        {
            return LifetimeManager.Instance.DelayedCallback(delay, callback);
        }

        /// <summary>
        /// Calls callback every interval seconds for as long as it returns true.
        /// </summary>
        public static Coroutine IntervalCallback(float interval, Func<bool> callback)
        {
            return LifetimeManager.Instance.StartCoroutine(IntervalCoroutine(interval, callback));
        }

        /// <summary>
        /// Calls callback once, on the first frame the condition holds; that may be at once.
        /// </summary>
        public static Coroutine ConditionCallback(Func<bool> condition, Action callback)
        {
            return LifetimeManager.Instance.StartCoroutine(ConditionCoroutine(condition, callback));
        }

        /// <summary>
        /// Stops a coroutine started by this class. One that has already ended is ignored.
        /// </summary>
        public static void StopGlobalCoroutien(Coroutine routine)
        {
            LifetimeManager.Instance.StopCoroutine(routine);
        }

        private static IEnumerator TransitionCoroutine(float duration, Action<float> onProgress, Action onComplete)
        {
            float time = 0;
            while (time < duration)
            {
                onProgress(time / duration);
                yield return null;
                time += Time.deltaTime;
            }

            onProgress(1);
            if (onComplete != null)
                onComplete();
        }

        private static IEnumerator IntervalCoroutine(float interval, Func<bool> callback)
        {
            do
            {
                yield return new WaitForSeconds(interval);
            }
            while (callback());
        }

        private static IEnumerator ConditionCoroutine(Func<bool> condition, Action callback)
        {
            while (!condition())
                yield return null;

            callback();
        }
    }
}
