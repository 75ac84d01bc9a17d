/*
 * Shows a feature icon scaled by size, plus a round counter that stays hidden until SetRounds
 * first gives it a value.
 */
using UnityEngine;

namespace ImmortalSword.Battle.Enemy
{
	public class FeatureView : MonoBehaviour
	{
		[SerializeField] private float scaleIncr;
		[SerializeField] private SpriteRenderer sprIcon;
		[SerializeField] private GameObject roundNode;
		[SerializeField] private TextMesh txtRound;

		private Transform _trans;
		private bool _roundsActive;

		private void Awake()
		{
			_trans = transform;
		}

		public void Initial(Sprite icon, int size)
		{
			sprIcon.sprite = icon;
			SetRoundsActive(false);
			// Size 1 keeps unit scale; for example, size 3 with scaleIncr 0.2 gives 1 + 2 × 0.2 =
			// 1.4.
			_trans.localScale = Vector3.one * (1f + (size - 1) * scaleIncr);
		}

		public void Release()
		{
			if (_roundsActive)
				SetRoundsActive(false);
		}

		public void SetRounds(int rounds)
		{
			if (!_roundsActive)
				SetRoundsActive(true);
			txtRound.text = rounds.ToString();
		}

		private void SetRoundsActive(bool active)
		{
			_roundsActive = active;
			roundNode.SetActive(active);
		}

	}
}
