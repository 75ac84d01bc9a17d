/*
 * Sets a target's local position by unclamped interpolation between two points, so t outside 0..1,
 * as from overshooting curves, goes past them.
 */
using UnityEngine;

namespace SelmeTix.Tween.Component
{
	public class LocalPositionTween : TweenComponent
	{
		[SerializeField] private Transform target;
	
		[SerializeField] private Vector3 startPoint = Vector3.zero;
		[SerializeField] private Vector3 endPoint = Vector3.zero;

		public override void UpdateTween(float t)
		{
			target.localPosition = Vector3.LerpUnclamped(startPoint, endPoint, t);
		}
	}
}
