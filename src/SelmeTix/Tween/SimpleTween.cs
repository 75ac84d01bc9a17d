/*
 * Factory for tween players. Each method wraps a setter, plus a curve that maps normalized time to
 * a value, into a TweenPlayer of the curve's result type. The one-dimensional helpers differ only
 * in which Curve function, or an AnimationCurve's Evaluate, shapes the float handed to the setter.
 * Duration is in seconds, and unscaled is forwarded to the Timer the player ticks on.
 */
using System;
using UnityEngine;

namespace SelmeTix.Tween
{
	public static class SimpleTween
	{
		#region OneDimension

		public static ITweenPlayer OneDimension(Action<float> setter, Func<float, float> curve, float duration, bool unscaled = false)
		{
			return new TweenPlayer<float>(setter, curve, duration, unscaled);
		}

		public static ITweenPlayer Linear(Action<float> setter, float duration, bool unscaled = false)
		{
			return OneDimension(setter, Curve.Linear, duration, unscaled);
		}

		public static ITweenPlayer EaseIn(Action<float> setter, float duration, bool unscaled = false)
		{
			return OneDimension(setter, Curve.EaseIn, duration, unscaled);
		}

		public static ITweenPlayer EaseOut(Action<float> setter, float duration, bool unscaled = false)
		{
			return OneDimension(setter, Curve.EaseOut, duration, unscaled);
		}

		public static ITweenPlayer EaseInOut(Action<float> setter, float duration, bool unscaled = false)
		{
			return OneDimension(setter, Curve.EaseInOut, duration, unscaled);
		}

		public static ITweenPlayer EaseOutBack(Action<float> setter, float duration, bool unscaled = false)
		{
			return OneDimension(setter, Curve.EaseOutBack, duration, unscaled);
		}

		public static ITweenPlayer AnimationCurve(Action<float> setter, AnimationCurve curve, float duration, bool unscaled = false)
		{
			// The AnimationCurve is sampled at the normalized time, so its keys should span 0..1
			// for the whole curve to be used.
			return OneDimension(setter, curve.Evaluate, duration, unscaled);
		}

		#endregion

		#region TwoDimension

		public static ITweenPlayer TwoDimension(Action<Vector2> setter, Func<float, Vector2> curve, float duration, bool unscaled = false)
		{
			return new TweenPlayer<Vector2>(setter, curve, duration, unscaled);
		}

		#endregion

		#region ThreeDimension

		public static ITweenPlayer ThreeDimension(Action<Vector3> setter, Func<float, Vector3> curve, float duration, bool unscaled = false)
		{
			return new TweenPlayer<Vector3>(setter, curve, duration, unscaled);
		}

		#endregion
	}
}
