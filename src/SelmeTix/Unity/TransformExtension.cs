/*
 * SetParent overloads that reparent while keeping local values rather than world ones, then set
 * the given local position, rotation and scale. Any part not passed keeps its previous local
 * value.
 */
using UnityEngine;

namespace SelmeTix.Unity
{
	public static class TransformExtension
	{
		public static void SetParent(this Transform trans, Transform parent, Vector3 locPos, Quaternion locRot, Vector3 locScale)
		{
			// Passing false keeps the current local values, so the child moves with its new
			// parent.
			trans.SetParent(parent, false);
			trans.localPosition = locPos;
			trans.localRotation = locRot;
			trans.localScale = locScale;
		}

		public static void SetParent(this Transform trans, Transform parent, Vector3 locPos, Quaternion locRot)
		{
			trans.SetParent(parent, false);
			trans.localPosition = locPos;
			trans.localRotation = locRot;
		}

		public static void SetParent(this Transform trans, Transform parent, Vector3 locPos)
		{
			trans.SetParent(parent, false);
			trans.localPosition = locPos;
		}

		public static void SetParent(this Transform trans, Transform parent, Quaternion locRot)
		{
			trans.SetParent(parent, false);
			trans.localRotation = locRot;
		}
	}
}
