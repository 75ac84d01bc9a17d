using System;
using System.Collections;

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
    }
}
