using UnityEngine;

namespace ImmortalSword.Battle.Buff
{
    /// <summary>
    /// A pooled buff. _rounds counts the round ticks left: a buff is alive until it reaches 0, and
    /// a negative count never runs out (-1 is permanent).
    /// </summary>
    public abstract class BasicBuff
    {
        protected int _rounds;

        public abstract BuffType Type { get; }

        public int Group { get; set; }

        public virtual int EffectLevel => 0;

        public bool Alive => _rounds != 0;

        public void Initial(int rounds, int arg0, int arg1)
        {
            _rounds = rounds;
            OnInitial(arg0, arg1);
        }

        public void Enable(IBuffTarget target)
        {
            OnEnable(target);
        }

        public void Disable(IBuffTarget target)
        {
            OnDisable(target);
        }

        /// <summary>
        /// Runs once a round and uses up one of the rounds.
        /// </summary>
        public void Trigger(IBuffTarget target)
        {
            OnTrigger(target);
            if (_rounds > 0)
            {
                _rounds--;
            }
        }

        public void Reset(int rounds)
        {
            _rounds = rounds;
            OnReset();
        }

        public virtual void CopyTo(BasicBuff other)
        {
            other._rounds = _rounds;
            other.Group = Group;
        }

        public virtual void ShowEffect(Transform target)
        {
        }

        public virtual void HideEffect()
        {
        }

        public void Release()
        {
            _rounds = 0;
            Group = 0;
        }

        protected virtual void OnInitial(int arg0, int arg1)
        {
        }

        protected abstract void OnEnable(IBuffTarget target);

        protected abstract void OnDisable(IBuffTarget target);

        protected virtual void OnTrigger(IBuffTarget target)
        {
        }

        protected virtual void OnReset()
        {
        }
    }
}
