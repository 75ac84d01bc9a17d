using System;
using System.Collections;
using System.IO;

namespace Tests.UI
{
    internal static class Ui
    {
        // A coroutine that waits on inner, then runs then.
        public static IEnumerator Wait(IEnumerator inner, Action then)
        {
            yield return inner;
            then();
        }

        // What the engine's log printed while act ran.
        public static string Log(Action act)
        {
            var saved = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                act();
            }
            finally
            {
                Console.SetOut(saved);
            }
            return log.ToString();
        }
    }
}
