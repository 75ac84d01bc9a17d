/*
 * Adds a bar whose width follows Hp/MaxHp; the bar resizes at once even when the number tweens.
 */
using UnityEngine;

namespace ImmortalSword.Battle.Enemy
{
	public class HpBarView : HpView
	{
		[SerializeField] private SpriteRenderer hpBar;

		private Vector2 _size;
		private float _maxWidth;

		private void GetSizeInfo()
		{
			_size = hpBar.size;
			_maxWidth = _size.x;
		}

		private void UpdateHpBar()
		{
			// The full width is read from the sprite on first use, so the bar must start full; for
			// example, width 2 at 30/100 hp becomes 0.6.
			if (_maxWidth <= 0)
				GetSizeInfo();
			_size.x = _maxWidth * Hp / MaxHp;
			hpBar.size = _size;
		}

		public override void Set(int hp)
		{
			base.Set(hp);
			UpdateHpBar();
		}

		public override void Tween(int hp)
		{
			base.Tween(hp);
			UpdateHpBar();
		}
	}
}
