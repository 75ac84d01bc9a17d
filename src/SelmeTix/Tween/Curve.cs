/*
 * Easing functions that map progress t in 0..1 to an eased value, plus cubic Bezier evaluation for
 * 2D and 3D points. The easings are Bezier-shaped curves pinned to 0 at t=0 and 1 at t=1.
 */
using System;
using UnityEngine;

namespace SelmeTix.Tween
{
	public static class Curve
	{
		/// <summary>
		/// Quadratic Bezier from 0 to 1 with control p. For EaseIn at t=0.5 this is
		/// 2*0.08*0.25+0.25 = 0.29, while EaseOut gives 0.71.
		/// </summary>
		private static float Twice(float t, float p)
		{
			return 2 * p * t * (1 - t) + t * t;
		}

		private static float Thrice(float t, float p1, float p2)
		{
			float tInv = 1 - t;
			float tInvSq = tInv * tInv;
			float tSq = t * t;
			float tCube = tSq * t;
			return 3 * p1 * t * tInvSq + 3 * p2 * tSq * tInv + tCube;
		}

		public static Vector2 Bezier2D(float t, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
		{
			float tInv = 1 - t;
			float tInvSq = tInv * tInv;
			float tInvCb = tInvSq * tInv;
			float tSq = t * t;
			float tCube = tSq * t;
			return p0 * tInvCb + 3 * p1 * t * tInvSq + 3 * p2 * tSq * tInv + p3 * tCube;
		}

		public static Vector3 Bezier3D(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
		{
			float tInv = 1 - t;
			float tInvSq = tInv * tInv;
			float tInvCb = tInvSq * tInv;
			float tSq = t * t;
			float tCube = tSq * t;
			return p0 * tInvCb + 3 * p1 * t * tInvSq + 3 * p2 * tSq * tInv + p3 * tCube;
		}

		/// <summary>
		/// Back easing reaches 1 at t=1 after rising above it; at t=0 the shifted t is -1, giving
		/// -(overshoot+1)+overshoot+1 = 0.
		/// </summary>
		private static float OutBack(float t, float overshoot)
		{
			t = t - 1; // -1 -> 0
			return t * t * ((overshoot + 1) * t + overshoot) + 1;
		}

		public static readonly Func<float, float> Linear = t => t; // y = x
		public static readonly Func<float, float> EaseOutBack = t => OutBack(t, 1.7f);
		public static readonly Func<float, float> EaseIn = t => Twice(t, 0.08f);
		public static readonly Func<float, float> EaseOut = t => Twice(t, 0.92f);
		public static readonly Func<float, float> EaseInOut = t => Thrice(t, 0.08f, 0.92f);
	}
}
