/*
 * Drives a prop tile that a sword can hit. Initial either creates the prop behaviour from the
 * skill id or, when its second argument is nonzero, starts a timer that cycles the unit's identity
 * through the stage's random buff ids. The first hit stops the cycling, builds the prop for
 * whatever identity is current and lets it decide whether the unit survives. A prop that survives
 * its trigger plays a hit animation and raises its dead event at the next round start instead of
 * immediately.
 */
using System;
using ImmortalSword.Battle.Enemy.Prop;
using ImmortalSword.Battle.Player;
using ImmortalSword.Data;
using ImmortalSword.Media;
using ImmortalSword.XLua.Data;
using SelmeTix.Time;
using UnityEngine;

namespace ImmortalSword.Battle.Enemy
{
    public class PropUnit : Unit
    {
        private static readonly int HashPlace = Animator.StringToHash("Place");
        private static readonly int HashHit = Animator.StringToHash("Hit");

        private Animator _anim;
        private BasicProp _prop;

        private Collider2D _collider2d;

        /// <summary>
        /// Set only by Initial and BeHit; a prop stays alive until it is hit.
        /// </summary>
        private bool _alive;
        /// <summary>
        /// Postpones the dead event to the next round start and blocks an unforced Kill through
        /// CanBeKill.
        /// </summary>
        private bool _delayDeath;
        private int _hitCount;

        private uint _switchTimer;
        private int _switchIndex;
        private Action _onSwitchTimeout;

        public event Action<Unit> OnFirstHit;

        public override bool Alive => _alive;

        public override Collider2D Collider => _collider2d;

        protected override string Icon
        {
            get
            {
                if (_prop == null)
                {
                    return base.Icon;
                }

                // IconIndex 0 selects icon; any other value selects icon2.
                return _prop.IconIndex == 0 ? Info.icon : Info.icon2;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            _anim = GetComponent<Animator>();
            _collider2d = GetComponentInChildren<Collider2D>();
        }

        public override void Initial(UnitData info, int switchable)
        {
            base.Initial(info, switchable);
            _alive = true;
            _delayDeath = false;
            _hitCount = 0;
            
            // A switchable prop builds its behaviour lazily in BeHit, because its Info can still
            // change.
            if (switchable == 0 && info.skill != 0)
            {
                _prop = BattleSystem.PropFactory.Create(this, info.skill);
            }
            // Sizes of 1 or less keep the default scale.
            if (info.size > 1)
            {
                Trans.localScale = Vector3.one * info.size;
            }

            if (switchable != 0 || info.buff_show > 0)
            {
                _anim.SetTrigger(HashPlace);
            }

            if (switchable != 0)
            {
                EnableSwitch();
            }

            var icon = _prop != null
                ? _prop.IconIndex == 0 ? info.icon : info.icon2
                : info.icon;
            SetIcon(icon);
        }

        public override void Release()
        {
            base.Release();
            DisableSwitch();
            if (_prop != null)
            {
                BattleSystem.PropFactory.Recycle(ref _prop);
            }

            // A switch may have replaced the info that Initial sized the unit by, so the scale
            // itself tells whether it was enlarged.
            if (Trans.localScale != Vector3.one)
            {
                Trans.localScale = Vector3.one;
            }
        }

        private void EnableSwitch()
        {
            // The delegate is cached so re-enabling does not allocate a new one.
            if (_onSwitchTimeout == null) _onSwitchTimeout = OnSwitchTimeout;
            _switchIndex = 0;
            _switchTimer = Timer.SetInterval(Config.propSwitchInterval, _onSwitchTimeout);
        }

        private void OnSwitchTimeout()
        {
            var stageInfo = Repository.StageInfo;
            var ids = stageInfo.random_buff_id;
            // The index starts at 0 and advances before reading, so with three ids the shown
            // sequence is 1, 2, 0, 1 and so on.
            _switchIndex = (_switchIndex + 1) % ids.Length;
            var id = ids[_switchIndex];
            Info = Repository.Unit.Get(id);
            SetIcon(Info.icon);
        }

        private void DisableSwitch()
        {
            if (_switchTimer > 0)
            {
                Timer.CancelInterval(ref _switchTimer);
            }
        }

        /// <summary>
        /// Every path returns Miss. The first hit raises OnFirstHit once per Initial, since the
        /// count is reset there.
        /// </summary>
        public override HitResult BeHit(Sword sword)
        {
            _hitCount++;
            if (_hitCount == 1)
            {
                OnFirstHit?.Invoke(this);
            }

            // A unit with no skill is marked dead without raising OnDead.
            if (Info.skill == 0)
            {
                _alive = false;
                return HitResult.Miss;
            }

            if (_prop == null)
            {
                _prop = BattleSystem.PropFactory.Create(this, Info.skill);
                // Stopping the timer freezes the identity the prop was built from.
                DisableSwitch();
            }

            // The prop's trigger decides survival. False raises OnDead now; true delays death to
            // the next round start and plays the hit animation.
            _alive = _prop != null && _prop.Trigger(sword);
            if (!_alive)
            {
                InvokeDeadEvent();
            }
            else
            {
                _delayDeath = true;
                _anim.SetTrigger(HashHit);
            }

            return HitResult.Miss;
        }

        public override void OnRoundStart()
        {
            if (_delayDeath) InvokeDeadEvent();
        }

        protected override bool CanBeKill => !_delayDeath;
    }
}
