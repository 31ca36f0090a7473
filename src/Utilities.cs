using UnityEngine;
using UnityEngine.Events;
using System.Collections;

namespace Braradex
{
    public static class Utilities
    {
        /// <summary>
        /// Runs the action once, after the given seconds of scaled time, in a coroutine on the
        /// behaviour.
        /// </summary>
        public static void DelayBeforeAction(MonoBehaviour behaviour, float seconds, UnityAction action)
        {
            behaviour.StartCoroutine(Delay(seconds, action));
        }

        private static IEnumerator Delay(float seconds, UnityAction action)
        {
            yield return new WaitForSeconds(seconds);
            action();
        }
    }
}
