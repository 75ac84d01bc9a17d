/*
 * Base class for board units. Awake caches the transform, monster config and factory and builds
 * the move and show tweens. Subclasses extend Initial, Release, BeHit and OnRoundStart. Death is
 * announced through OnDead, raised by subclasses or by Kill, and grid placement is kept in Line
 * and Column, which start at -1.
 */
using System;
using ImmortalSword.Battle.Config;
using ImmortalSword.Battle.Player;
using ImmortalSword.Media;
using ImmortalSword.XLua.Data;
using SelmeTix.Tween;
using UnityEngine;

namespace ImmortalSword.Battle.Enemy
{
    public abstract class Unit : MonoBehaviour
    {
        [SerializeField] protected SpriteRenderer sprIcon;

        protected Transform Trans;
        protected MonsterConfig Config;
        protected MonsterFactory Factory;

        private ITweenPlayer _moveTween;
        private Vector3 _moveStart;
        private Vector3 _moveEnd;
        private Transform _selectableMark;
        private ITweenPlayer _scaleTween;

        public UnitData Info { get; protected set; }
        public uint CommonId => Info.id;
        public UnitType Type => (UnitType) Info.type;
        public string Word => Info.type_word;
        public int Size => Info.size;

        public bool Selectable => _selectableMark != null;
        /// <summary>
        /// By default a unit is dead, has no collider and has no hit points until a subclass
        /// overrides these.
        /// </summary>
        public virtual bool Alive => false;
        public virtual Collider2D Collider => null;
        public virtual int Hp => 0;

        public int Line { get; set; } = -1;
        public int Column { get; set; } = -1;

        public Vector3 LocalPosition
        {
            get => Trans.localPosition;
            set => Trans.localPosition = value;
        }

        public Vector3 Position
        {
            get => Trans.position;
            set => Trans.position = value;
        }

        public bool Active
        {
            get => gameObject.activeSelf;
            set => gameObject.SetActive(value);
        }

        public event Action<Unit> OnDead;

        protected virtual void Awake()
        {
            Trans = transform;
            Config = BattleSystem.Args.monster;
            Factory = BattleSystem.MonsterFactory;
            _moveTween = SimpleTween.EaseOut(UpdatePositionTween, Config.moveDuration);
            // The show pop scales from nothing to full size over 0.18 seconds with an
            // ease-out-back curve.
            _scaleTween = SimpleTween.EaseOutBack(UpdateScaleTween, 0.18f);
        }

        public void MoveTo(Vector3 dest, bool playEffect = false)
        {
            // Starts from the current local position; Move takes local coordinates at both ends.
            Move(Trans.localPosition, dest);
            if (playEffect)
            {
                EffectUtils.PlayMoveEffect(Trans, Size);
            }
        }

        public void Move(Vector3 start, Vector3 end)
        {
            _moveStart = start;
            _moveEnd = end;
            _moveTween.Play();
        }

        public void DoShow()
        {
            _scaleTween.Play();
            EffectUtils.PlaySmoke(Position);
        }

        private void UpdatePositionTween(float t)
        {
            Trans.localPosition = Vector3.Lerp(_moveStart, _moveEnd, t);
        }

        // Update function of showing
        private void UpdateScaleTween(float t)
        {
            Trans.localScale = Vector3.one * t;
        }

        public abstract HitResult BeHit(Sword sword);

        public virtual bool OnHurt(int damage) => false;

        protected void InvokeDeadEvent()
        {
            OnDead?.Invoke(this);
        }

        protected virtual string Icon => Info.icon;

        public virtual void Initial(UnitData info, int hp)
        {
            // The base only records info; subclasses interpret the second argument, as hit points
            // in MonsterUnit and as a switch flag in PropUnit.
            Info = info;
        }

        protected void SetIcon(string icon)
        {
            // A null or empty icon keeps whatever sprite is already shown.
            if (string.IsNullOrEmpty(icon))
            {
                return;
            }

            sprIcon.sprite = Factory.GetHeadIcon(icon);
        }

        /// <summary>
        /// Info.type is a bit index: type 3 matches any mask with bit 8 set, such as 0b1000.
        /// </summary>
        public bool IsType(int mask) => (mask & (1 << Info.type)) != 0;

        public void SetSelectable(bool value)
        {
            // Repeating the current value does nothing, so a mark is never created twice or
            // recycled when absent.
            if (Selectable == value)
            {
                return;
            }

            if (value)
            {
                _selectableMark = Factory.CreateSelectableMark(Trans, Size);
            }
            else
            {
                _selectableMark = Factory.RecycleSelectableMark(_selectableMark);
            }
        }

        /// <summary>
        /// Both subclasses call this first and then reset their own state.
        /// </summary>
        public virtual void Release()
        {
            SetSelectable(false);
            if (_moveTween.IsPlaying)
            {
                _moveTween.Interrupt(false);
            }

            if (_scaleTween.IsPlaying)
            {
                _scaleTween.Interrupt(false);
            }
        }

        // Called when not attack, so that PropUnit can trigger
        protected virtual bool CanBeKill => true;
        /// <summary>
        /// force defaults to true; passing false lets the subclass veto the death through
        /// CanBeKill.
        /// </summary>
        public void Kill(bool force = true)
        {
            if (force || CanBeKill)
                InvokeDeadEvent();
        }

        public virtual void OnRoundStart()
        {
        }
    }
}
