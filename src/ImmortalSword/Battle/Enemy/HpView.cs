/*
 * Holds an enemy's current and maximum hp and shows the current value through a ScrollNumber,
 * either set directly or tweened.
 */
using ImmortalSword.Common;
using UnityEngine;

namespace ImmortalSword.Battle.Enemy
{
	public class HpView : MonoBehaviour
	{
		[SerializeField] private ScrollNumber hpNumber;

		protected int Hp;
		protected int MaxHp;

		public void Initial(int maxHp)
		{
			MaxHp = maxHp;
			Set(maxHp);
			// A zero or negative maximum hides the whole view.
			gameObject.SetActive(maxHp > 0);
		}

		public virtual void Set(int hp)
		{
			Hp = hp;
			hpNumber.SetValue(hp);
		}

		public virtual void Tween(int hp)
		{
			Hp = hp;
			hpNumber.TweenTo(hp);
		}
	}
}
