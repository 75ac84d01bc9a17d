/*
 * Plays SimpleTween players and the TweenPrefab component through Host's frame loop and checks the
 * values they drive. A player sets its start value of 0 when played and follows its curve over the
 * duration. Players can be chained with Then, interrupted or completed at once, and a chain
 * reports IsPlaying from its first step until the last one ends. The TweenPrefab tests fill its
 * private serialized fields by reflection before instantiating.
 */
using System.Collections.Generic;
using SelmeTix.Tween;
using SelmeTix.Tween.Component;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Tests.SelmeTix
{
    public class TweenTests : World
    {
        [Fact]
        public void LinearTweenDrivesValueOverFramesToTheEnd()
        {
            float value = -1;
            // Play applies the start value at once, replacing the -1.
            var player = SimpleTween.Linear(v => value = v, 0.5f).Play();
            Assert.Equal(0, value);

            // 15 frames is a quarter second of the half-second tween, so the value is near 0.5.
            Host.Frames(15);
            Assert.InRange(value, 0.45f, 0.55f);
            Assert.True(player.IsPlaying);

            Host.Frames(20);
            Assert.Equal(1, value);
            Assert.False(player.IsPlaying);
        }

        [Fact]
        public void EaseCurvesShapeTheProgress()
        {
            float easeIn = 0, easeOut = 0;
            SimpleTween.EaseIn(v => easeIn = v, 1f).Play();
            SimpleTween.EaseOut(v => easeOut = v, 1f).Play();
            // Halfway through a one-second tween, ease-in gives 1 - cos(π/4) ≈ 0.29 and ease-out
            // the mirror value ≈ 0.71.
            Host.Frames(30);

            Assert.InRange(easeIn, 0.27f, 0.31f);
            Assert.InRange(easeOut, 0.69f, 0.73f);
            // EaseInOut maps the midpoint to itself.
            Assert.Equal(0.5f, Curve.EaseInOut(0.5f), 3);
        }

        [Fact]
        public void ThenChainsStepsAndDoneCallbacks()
        {
            var log = new List<string>();
            float a = 0, b = 0;
            var first = SimpleTween.Linear(v => a = v, 0.1f);
            var second = SimpleTween.Linear(v => b = v, 0.1f);
            // Each callback runs when the step before it ends, and the second tween starts after
            // the first callback.
            first.Then(() => log.Add("first")).Then(second).Then(() => log.Add("second"));

            first.Play();
            // Eight frames, about 0.13 s, finish the 0.1 s first step, while the chain is still
            // playing its second step.
            Host.Frames(8);
            Assert.Equal(1, a);
            Assert.Equal(new[] { "first" }, log);
            Assert.True(first.IsPlaying);

            Host.Frames(8);
            Assert.Equal(1, b);
            Assert.Equal(new[] { "first", "second" }, log);
            Assert.False(first.IsPlaying);
        }

        [Fact]
        public void InterruptStopsAndRevertsOnlyWhenAsked()
        {
            float kept = 0, reverted = 0;
            var keep = SimpleTween.Linear(v => kept = v, 1f).Play();
            var revert = SimpleTween.Linear(v => reverted = v, 1f).Play();
            Host.Frames(30);

            // Interrupt with no argument leaves the value where it stopped, near 0.5; passing true
            // reverts it to the start value of 0.
            keep.Interrupt();
            revert.Interrupt(true);
            Host.Frames(30);

            Assert.InRange(kept, 0.4f, 0.6f);
            Assert.Equal(0, reverted);
            Assert.False(keep.IsPlaying);
        }

        [Fact]
        public void CompleteJumpsToTheEndOfTheChain()
        {
            float a = 0, b = 0;
            var first = SimpleTween.Linear(v => a = v, 1f);
            first.Then(SimpleTween.Linear(v => b = v, 1f));
            first.Play();
            Host.Frames(5);

            // Complete puts every step of the chain at its end value within the call, with no
            // frame needed.
            first.Complete();

            Assert.Equal(1, a);
            Assert.Equal(1, b);
            Assert.False(first.IsPlaying);
        }

        /// <summary>
        /// Writes a private instance field by name, the way the inspector would fill a serialized
        /// field.
        /// </summary>
        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(target, value);
        }

        [Fact]
        public void TweenPrefabMovesItsTargetAndFiresOnComplete()
        {
            var prefab = Host.NewPrefab("Popup");
            var tween = prefab.AddComponent<LocalPositionTween>();
            SetField(tween, "target", prefab.transform);
            SetField(tween, "endPoint", new Vector3(0, 2, 0));
            var tweenPrefab = prefab.AddComponent<TweenPrefab>();
            SetField(tweenPrefab, "duration", 0.25f);
            SetField(tweenPrefab, "playOnAwake", true);
            SetField(tweenPrefab, "onComplete", new UnityEvent());

            var completed = 0;
            var inst = Object.Instantiate(prefab);
            // onComplete is read from the instance after Instantiate, so the listener goes on the
            // copy and not on the prefab.
            var onComplete = (UnityEvent)typeof(TweenPrefab).GetField("onComplete",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(inst.GetComponent<TweenPrefab>());
            onComplete.AddListener(() => completed++);

            // Eight frames, about 0.13 s, is roughly half of the 0.25 s duration, so y lies
            // between 0.5 and 1.5.
            Host.Frames(8);
            Assert.InRange(inst.transform.localPosition.y, 0.5f, 1.5f);
            Host.Frames(10);

            // After 18 frames, about 0.3 s, the instance has reached its end point and fired
            // onComplete once, while the prefab itself stays at the origin.
            Assert.Equal(new Vector3(0, 2, 0), inst.transform.localPosition);
            Assert.Equal(1, completed);
            Assert.Equal(Vector3.zero, prefab.transform.localPosition);
        }

        [Fact]
        public void DestroyingALoopingTweenPrefabStopsItsTimer()
        {
            var prefab = Host.NewPrefab("Spinner");
            var tweenPrefab = prefab.AddComponent<TweenPrefab>();
            SetField(tweenPrefab, "duration", 0.25f);
            SetField(tweenPrefab, "loop", true);
            SetField(tweenPrefab, "playOnAwake", true);
            SetField(tweenPrefab, "onComplete", new UnityEvent());
            var inst = Object.Instantiate(prefab).GetComponent<TweenPrefab>();
            var completed = 0;
            ((UnityEvent)typeof(TweenPrefab).GetField("onComplete", System.Reflection.BindingFlags.NonPublic
                | System.Reflection.BindingFlags.Instance).GetValue(inst)).AddListener(() => completed++);
            // 40 frames, about 0.67 s, span two full 0.25 s loops, and each loop fires onComplete.
            Host.Frames(40);
            Assert.Equal(2, completed);

            // Once the object is destroyed, no further loop completes.
            Object.Destroy(inst.gameObject);
            Host.Frames(40);
            Assert.Equal(2, completed);
        }
    }
}
