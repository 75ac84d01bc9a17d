/*
 * Drives the SelmeTix timing pieces through Host's frame loop: the custom yield instructions,
 * FrameEvent, TimeoutMonitor, and the static Timer's intervals, timeouts and hosted coroutines.
 * The asserted counts match a step of about 1/60 s per frame, so 15 frames is 0.25 s and 66 frames
 * is 1.1 s.
 */
using System.Collections;
using System.Collections.Generic;
using SelmeTix.Algorithm;
using SelmeTix.Unity;
using UnityEngine;
using Xunit;
using Timer = SelmeTix.Time.Timer;

namespace Tests.SelmeTix
{
    public class TimingTests : World
    {
        private class Runner : MonoBehaviour
        {
        }

        /// <summary>
        /// The coroutine records the time when a YieldResult completes and again after a
        /// half-second wait, so the test can measure the gap between the two.
        /// </summary>
        private static IEnumerator WaitFor(YieldResult<string> result, List<string> log, List<float> times)
        {
            yield return result;
            log.Add(result.Value);
            times.Add(Time.time);
            yield return new YieldWaitSeconds(0.5f);
            times.Add(Time.time);
        }

        [Fact]
        public void CoroutineWaitsForYieldResultAndYieldWaitSeconds()
        {
            var log = new List<string>();
            var times = new List<float>();
            var result = new YieldResult<string>();
            new GameObject("Runner").AddComponent<Runner>().StartCoroutine(WaitFor(result, log, times));
            // Without Complete, ten frames leave the coroutine parked on the result.
            Host.Frames(10);
            Assert.Empty(log);

            result.Complete("loaded");
            Host.Frame();
            Assert.Equal(new[] { "loaded" }, log);

            Host.Frames(40);
            Assert.Equal(2, times.Count);
            // The range allows for the frame on which the wait ends, a little over 0.5 s.
            Assert.InRange(times[1] - times[0], 0.49f, 0.54f);
        }

        [Fact]
        public void ResetWhileWaitingStartsAWholeNewWait()
        {
            var wait = new YieldWaitSeconds(0.5f);
            Host.Frames(20);
            // After 20 frames, about 0.33 s, Reset restarts the count; another 20 frames is still
            // short of 0.5 s, and 12 more frames pass it.
            wait.Reset();
            Host.Frames(20);
            Assert.True(wait.keepWaiting);

            Host.Frames(12);
            Assert.False(wait.keepWaiting);
        }

        [Fact]
        public void FrameEventRunsManyCallsOfOneFrameOnce()
        {
            int runs = 0;
            var evt = new FrameEvent(() => runs++);
            Host.Frame();
            // Two calls in one frame run the action once, and the call in the next frame runs it
            // again, for two runs in all.
            evt.Invoke();
            evt.Invoke();
            Host.Frame();
            evt.Invoke();
            Host.Frames(2);

            Assert.Equal(2, runs);
        }

        [Fact]
        public void TimeoutMonitorFiresOnlyTheTargetsWhoseTimeIsUp()
        {
            var fired = new List<string>();
            // Targets are checked every 0.1 s against their own timeouts; 66 frames is about 1.1
            // s, which is past 0.5 and 1 but not 2, and ForceAllTimeout then fires the one left.
            var monitor = new TimeoutMonitor<string>(0.1f, fired.Add);
            monitor.Add("late", 2f);
            monitor.Add("soon", 0.5f);
            monitor.Add("mid", 1f);

            Host.Frames(66);
            monitor.CheckTimeouts();
            Assert.Equal(new[] { "soon", "mid" }, fired);

            monitor.ForceAllTimeout();
            Assert.Equal(new[] { "soon", "mid", "late" }, fired);
        }

        [Fact]
        public void CancellingHandsBackZeroAndStopsTheInterval()
        {
            int ticks = 0;
            uint id = Timer.SetInterval(0.1f, () => ticks++);
            Assert.NotEqual(0u, id);
            Host.Frames(15);
            // 15 frames is about 0.25 s, which holds two 0.1 s ticks.
            Assert.Equal(2, ticks);

            // Passing the id by ref lets CancelInterval set it to zero, which is checked below.
            Timer.CancelInterval(ref id);
            Host.Frames(30);

            Assert.Equal(0u, id);
            Assert.Equal(2, ticks);
        }

        [Fact]
        public void ScaledTimersStandStillWhilePausedAndUnscaledOnesRun()
        {
            int scaled = 0, unscaled = 0;
            Timer.SetTimeout(0.1f, () => scaled++);
            // The trailing true makes this timeout run on unscaled time, so it fires while
            // timeScale is zero.
            Timer.SetTimeout(0.1f, () => unscaled++, true);
            Time.timeScale = 0;
            Host.Frames(20);
            Assert.Equal(0, scaled);
            Assert.Equal(1, unscaled);

            Time.timeScale = 1;
            Host.Frames(20);
            Assert.Equal(1, scaled);
        }

        private class Requester : MonoBehaviour
        {
            public readonly List<int> Frames = new List<int>();

            private IEnumerator Count()
            {
                while (true)
                {
                    Frames.Add(Time.frameCount);
                    yield return null;
                }
            }

            /// <summary>
            /// Start hands the coroutine to Timer and then deactivates its own object, which would
            /// stop any coroutine started on this MonoBehaviour itself.
            /// </summary>
            private void Start()
            {
                Timer.SetCoroutine(Count());
                gameObject.SetActive(false);
            }
        }

        [Fact]
        public void CoroutineKeepsRunningWhenTheRequesterIsDeactivated()
        {
            var requester = new GameObject("Requester").AddComponent<Requester>();
            Host.Frames(3);

            Assert.False(requester.gameObject.activeSelf);
            // One entry per frame shows the coroutine kept running after the requester was
            // switched off.
            Assert.Equal(3, requester.Frames.Count);
        }

    }
}
