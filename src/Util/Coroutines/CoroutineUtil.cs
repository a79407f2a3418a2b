using System;
using System.Collections;

namespace Util.Coroutines
{
    public static class CoroutineUtil
    {
        /// <summary>
        /// Checks the condition once a frame and runs the action as soon as it holds.
        /// </summary>
        public static IEnumerator WaitUntil(Func<bool> condition, Action action)
        {
            while (!condition())
            {
                yield return null;
            }
            action();
        }

        /// <summary>
        /// Runs the waits one after another, then the action.
        /// </summary>
        public static IEnumerator WaitInOrder(Action action, params IEnumerator[] waits)
        {
            foreach (var wait in waits)
            {
                yield return wait;
            }
            action();
        }
    }
}
