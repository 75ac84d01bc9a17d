/*
 * Base for parts that apply a tween's progress value t on each update.
 */
using UnityEngine;

namespace SelmeTix.Tween.Component
{
	public abstract class TweenComponent : MonoBehaviour
	{
		public abstract void UpdateTween(float t);
	}
}
