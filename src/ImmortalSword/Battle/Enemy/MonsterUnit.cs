/*
 * Runs one pooled enemy monster on the battle board. Initial builds its border shape, icons, hit
 * points, optional feature and boss setup, and Release tears all of it down again so the object
 * can be reused. Damage arrives through BeHit, which asks the border for a hit result, and through
 * OnHurt, which plays feedback tweens and routes the loss through AddHp. When hit points reach
 * zero the death dissolve plays, and only its completion raises the dead event. Counters for
 * cyclone and dimming let several sources overlap, and buffs tick once per round through
 * OnRoundStart.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using ImmortalSword.Battle.Buff;
using ImmortalSword.Battle.Config;
using ImmortalSword.Battle.Enemy.Feature;
using ImmortalSword.Battle.Player;
using ImmortalSword.XLua.Data;
using SelmeTix.Tween;
using SelmeTix.Unity;
using UnityEngine;

namespace ImmortalSword.Battle.Enemy
{
    /// <summary>
    /// Acts as the target of its own BuffList, which Awake creates with this instance and Release
    /// only clears.
    /// </summary>
    public class MonsterUnit : Unit, IBuffTarget
    {
        /// <summary>
        /// The ids are hashed once and shared by every instance, so the per-frame dissolve update
        /// and the devour trigger skip string lookups.
        /// </summary>
        private static readonly int DissolveSpeedId = Shader.PropertyToID("_DissolveSpeed");
        private static readonly int DevourId = Animator.StringToHash("Devour");


        [SerializeField] private Animator anim;
        [SerializeField] private SpriteRenderer sprTopIcon;
        [SerializeField] private Transform viewNode;
        [SerializeField] private Transform borderNode;
        [SerializeField] private Transform hpNode;


        [SerializeField] private HpView hpView;
        [SerializeField] private GameObject redPacketNode;
        /// <summary>
        /// When true, each Initial picks a random border shape; otherwise specifyShape is used.
        /// </summary>
        [SerializeField] private bool randomShape = true;
        [SerializeField] private ShapeType specifyShape;


        private Border _border;
        private MonsterFeature _feature;
        private BuffList _buffs;
        private Material _defaultMat;
        private Material _iconDissolveMat;
        private Material _borderDissolveMat;
        private ITweenPlayer _scaleTween;
        private ITweenPlayer _hurtTween;
        private ITweenPlayer _dissolveTween;
        private ITweenPlayer _hpHideTween;
        private ITweenPlayer _beDevourTween;
        private Vector3 _beDevourStart;
        private Vector3 _beDevourTo;
        private Vector3 _scaleTo;
        private Vector3 _hpOriginScale;
        private float _scaleRate;

        private int _hp;
        private int _maxHp;
        /// <summary>
        /// _alpha and _cyclone are reference counts: several effects can dim or spin the monster,
        /// and only the first add and the last remove change the visuals.
        /// </summary>
        private int _alpha;
        private int _cyclone;
        /// <summary>
        /// While set, an unforced AddHp ignores heals and turns any damage into exactly one point.
        /// </summary>
        private bool _isHitHurt;

        private int _parentHp;
        private bool _hasRedPacket;

        public event Action OnSpawn;
        public event Action OnDying;
        public event Action<int> OnUpdateHp;
        public event Action OnReduceHP;
        public event Action<int> OnHurting;
        public event Action<Sword> OnHit;
        public event Action OnUpdate;

        public float ScaleRate
        {
            get => _scaleRate;
            set
            {
                _scaleRate = value;
                transform.localScale = Vector3.one * _scaleRate;
            }
        }

        public override int Hp => _hp;

        public int MaxHp => _maxHp;

        public bool HighHp { get; private set; }

        /// <summary>
        /// A monster whose max hit points are zero counts as alive. It also starts at zero hp, so
        /// AddHp returns 0 for it and it never enters the death path.
        /// </summary>
        public override bool Alive => _maxHp <= 0 || _hp > 0;

        public FeatureType FeatureType => _feature?.Type ?? FeatureType.None;

        public int ParentHp => _parentHp;

        public Transform PluginSlot => viewNode;

        public bool IsBoss => Info.type == (int) UnitType.Boss;

        protected override void Awake()
        {
            base.Awake();
            HasRedPacket = false;

            _buffs = new BuffList(this);
            // The shared material is cached so that the death and spawn dissolves, which swap in a
            // dissolve material, can be undone.
            _defaultMat = sprIcon.sharedMaterial;
            _scaleRate = 1;
            _scaleTo = Vector3.one * Config.scaleTo;
             _hpOriginScale = hpNode.localScale;
            transform.localScale = Vector3.one * _scaleRate;

            // Tweens are built once per object and replayed. The dissolve and devour tweens chain
            // completion callbacks, which drive death and suicide.
            _scaleTween = SimpleTween.AnimationCurve(UpdateScaleTween, Config.scaleCurve, Config.scaleDuration);
            _hurtTween = SimpleTween.AnimationCurve(UpdateHurtTween, Config.hurtCurve, Config.hurtDuration);
            _dissolveTween = SimpleTween.EaseIn(UpdateDissolveTween, Config.dissolveDuration).Then(OnDissolveComplete);
            _hpHideTween = SimpleTween.Linear(UpdateHpHideTween, Config.hpHideDuration);
            _beDevourTween = SimpleTween.EaseOut(UpdateBeDevourTween, Config.beDevourDuration).Then(BeDevourComplete);

            // Each monster clones the dissolve materials, so writing _DissolveSpeed on one does
            // not change other monsters or the config asset.
            _iconDissolveMat = new Material(Config.iconDissolveMat);
            _borderDissolveMat = new Material(Config.borderDissolveMat);
        }

        private void Update()
        {
            OnUpdate?.Invoke();
        }

        public override void Initial(UnitData info, int hp)
        {
            base.Initial(info, hp);
            CreateBorder(info.size);
            SetIcon(info.icon);
            SetTopIcon(info.icon2);
            InitHp(hp);
            // Skill 0 means no feature; _feature stays null and FeatureType reports None.
            if (info.skill != 0)
            {
                _feature = Factory.CreateFeature(this, info.skill);
            }

            // A boss gets the weak-spot border with a random weak point and an Immune buff added
            // with -1 rounds.
            if (IsBoss)
            {
                SetBorderType(BorderType.BossWeak);
                _border.RandomBossWeak(true);
                AddBuff(BuffType.Immune, -1);
            }

            // OnSpawn fires last, after hit points and the feature exist, so listeners see a fully
            // set up monster.
            OnSpawn?.Invoke();
        }

        public bool HasRedPacket
        {
            get => _hasRedPacket;
            set
            {
                _hasRedPacket = value;
                if (redPacketNode != null)
                {
                    redPacketNode.SetActive(value);
                }
            }
        }

        private void CreateBorder(int size)
        {
            // The border comes from the factory and its view node is reparented under borderNode;
            // Release moves it back before recycling.
            _border = randomShape ? Factory.RandomCreateBorder(Trans) : Factory.CreateBorder(specifyShape, Trans, false);
            _border.ViewNode.SetParent(borderNode, _border.LocalRotation);
            _border.SetColliderEnable(true);
            _border.SetSize(size);
        }

        private void SetTopIcon(string icon)
        {
            if (sprTopIcon == null) return;
            if (!string.IsNullOrEmpty(icon))
            {
                sprTopIcon.sprite = Factory.GetHeadIcon(icon);
                sprTopIcon.enabled = true;
            }
            else
            {
                sprTopIcon.enabled = false;
            }
        }

        private void InitHp(int value)
        {
            // A negative value flags a high-hp monster and stores its magnitude. For example, -300
            // gives HighHp true and max and current hp of 300.
            if (value < 0)
            {
                HighHp = true;
                value = -value;
            }
            else
            {
                HighHp = false;
            }

            _maxHp = value;
            _hp = _maxHp;
            hpView.Initial(_maxHp);
        }

        public void SetParentHp(int parentHp) => _parentHp = parentHp;

        /// <summary>
        /// Undoes Initial and any running effect so the pooled object starts clean. The icon
        /// material and hpNode scale are restored, and each interrupted tween has its target reset
        /// to the rest value (scale one, black tint, border material). The feature and border go
        /// back to the factory, and OnUpdate subscribers are dropped.
        /// </summary>
        public override void Release()
        {
            base.Release();
            if (_hasRedPacket)
            {
                HasRedPacket = false;
            }

            sprIcon.sharedMaterial = _defaultMat;
            hpNode.localScale = _hpOriginScale;
            _buffs.Clear();
            if (_feature != null)
            {
                Factory.RecycleFeature(_feature);
                _feature = null;
            }

            if (_scaleTween.IsPlaying)
            {
                _scaleTween.Interrupt(false);
                viewNode.localScale = Vector3.one;
            }

            if (_hurtTween.IsPlaying)
            {
                _hurtTween.Interrupt(false);
                sprIcon.color = Color.black;
                if (sprTopIcon != null)
                {
                    sprTopIcon.color = Color.black;
                }
            }

            if (_dissolveTween.IsPlaying)
            {
                _dissolveTween.Interrupt(false);
                _border.RevertMaterial();
            }

            if (_hpHideTween.IsPlaying)
            {
                _hpHideTween.Interrupt(true);
            }

            SetRotate(false);
            // The view node returns under its own border before the border is recycled, reversing
            // CreateBorder.
            _border.ViewNode.SetParent(_border.transform, false);
            _border = Factory.RecycleBorder(_border);
            OnUpdate = null;
        }

        /// <summary>
        /// Reads the current border, so it is only usable after Initial has created one.
        /// </summary>
        public override Collider2D Collider => _border.Collider;

        public void SetBorderType(BorderType type) => _border.SetType(type);

        public void RandomBossWeak() => _border.RandomBossWeak();

        public Vector3 GetBossWeakPosition() => _border.GetBossWeakPosition();

        /// <summary>
        /// Applies a hit-point change and returns the amount actually applied, clamped to [0, max].
        /// At hp 5 a change of -8 applies -5 and kills; at hp 8 of max 10 a change of +5 applies
        /// +2. A dead monster returns 0 without events. OnUpdateHp receives the clamped delta
        /// before hp changes. Dying fires OnDying and then starts the death dissolve, while a loss
        /// that leaves the monster alive fires OnReduceHP instead.
        /// </summary>
        public int AddHp(int value, bool isForce = false)
        {
            if (_hp <= 0) return 0;
            // In hit-hurt mode an unforced heal is dropped, and any damage, however large, becomes
            // one point.
            if (_isHitHurt && !isForce)
            {
                if (value < 0)
                {
                    value = -1;
                }
                else
                {
                    return 0;
                }
            }

            var nextHp = _hp + value;
            if (nextHp < 0)
            {
                value = -_hp;
            }
            else if (nextHp > _maxHp)
            {
                value = _maxHp - _hp;
            }

            OnUpdateHp?.Invoke(value);
            UpdateHp(_hp + value);
            if (_hp <= 0)
            {
                OnDying?.Invoke();
                PlayDeathDissolve();
            }

            if (value < 0 && _hp > 0)
            {
                OnReduceHP?.Invoke();
            }

            return value;
        }

        public void UseHitHurt(bool enabled) => _isHitHurt = enabled;

        private void UpdateHp(int value)
        {
            _hp = value;
            hpView.Tween(value);
        }

        /// <summary>
        /// With no sword the border is hit without a position. OnHit listeners are told after the
        /// result is computed and may receive null.
        /// </summary>
        public override HitResult BeHit(Sword sword)
        {
            var result = sword != null ? _border.BeHit(sword.Position) : _border.BeHit();
            OnHit?.Invoke(sword);
            return result;
        }

        /// <summary>
        /// Plays the squash, and the colour flash if graphics settings allow it, before applying
        /// damage. Returns true only when some hp was actually removed, so zero damage or a hit on
        /// a dead monster yields false.
        /// </summary>
        public override bool OnHurt(int damage)
        {
            _scaleTween.Play();
            if (Game.GraphicsConfig.HitColorEnable)
            {
                _hurtTween.Play();
            }

            OnHurting?.Invoke(damage);
            return AddHp(-damage) != 0;
        }

        private void UpdateScaleTween(float t)
        {
            // LerpUnclamped lets curve values outside 0..1 overshoot past scaleTo or dip below
            // one.
            viewNode.localScale = Vector3.LerpUnclamped(Vector3.one, _scaleTo, t);
        }

        private void UpdateHurtTween(float t)
        {
            var c = Color.LerpUnclamped(Color.black, Config.hurtColor, t);
            // Alpha stays at half while dimmed so the flash does not undo AddAlpha.
            c.a = _alpha > 0 ? 0.5f : 1;
            sprIcon.color = c;
            if (sprTopIcon != null)
            {
                sprTopIcon.color = c;
            }
        }

        private void PlayDeathDissolve()
        {
            // The collider goes off at once so a dying monster takes no more hits while it
            // dissolves.
            _border.SetMaterial(_borderDissolveMat);
            _border.SetColliderEnable(false);
            sprIcon.sharedMaterial = _iconDissolveMat;
            _dissolveTween.Play();
            _hpHideTween.Play();
        }

        public void PlaySpawnDissolve()
        {
            _border.SetMaterial(_borderDissolveMat);
            sprIcon.sharedMaterial = _iconDissolveMat;
            _dissolveTween.Play(false, true);
            _hpHideTween.Play(false, true);
        }

        public void BeDevour(Vector3 target)
        {
            // The start is captured in world space; on completion the fighting rule makes the
            // monster kill itself.
            _beDevourStart = Trans.position;
            _beDevourTo = target;
            _beDevourTween.Play();
        }

        public void AddCyclone()
        {
            // The first add starts rotation, so two adds and one remove leave it spinning.
            _cyclone++;
            if (_cyclone == 1)
            {
                SetRotate(true);
            }
        }

        public void RemoveCyclone()
        {
            _cyclone--;
            if (_cyclone == 0)
            {
                SetRotate(false);
            }
        }

        public void SetRotate(bool rotate)
        {
            if (rotate)
            {
                _border.Rotate();
            }
            else
            {
                _border.StopRotate();
            }
        }

        private void UpdateDissolveTween(float t)
        {
            _iconDissolveMat.SetFloat(DissolveSpeedId, t);
            _borderDissolveMat.SetFloat(DissolveSpeedId, t);
        }

        /// <summary>
        /// Ends both dissolves. An alive monster gets its normal icon material back; a dead one has
        /// its collider re-enabled and only now raises the dead event.
        /// </summary>
        private void OnDissolveComplete()
        {
            _border.RevertMaterial();
            if (Alive)
            {
                sprIcon.sharedMaterial = _defaultMat;
            }
            else
            {
                _border.SetColliderEnable(true);
                InvokeDeadEvent();
            }
        }

        public void OnDevour() => anim.SetTrigger(DevourId);

        private void UpdateBeDevourTween(float t)
        {
            transform.position = Vector3.Lerp(_beDevourStart, _beDevourTo, t);
        }

        private void BeDevourComplete() => BattleSystem.FightingRule.Suicide(this);

        // Hide HP
        private void UpdateHpHideTween(float t)
        {
            hpNode.localScale = Vector3.LerpUnclamped(_hpOriginScale, Vector3.zero, t);
        }

        // Dim
        private Color ChangeColorAlpha(Color c, float alpha)
        {
            c.a = alpha;
            return c;
        }

        private void SetAlpha(float value)
        {
            if (sprIcon != null)
            {
                sprIcon.color = ChangeColorAlpha(sprIcon.color, value);
            }

            if (_border != null)
            {
                // Every SpriteRenderer under the border view is faded, not just one sprite.
                var renderers = _border.ViewNode.GetComponentsInChildren<SpriteRenderer>();
                for (var i = 0; i < renderers.Length; i++)
                {
                    renderers[i].color = ChangeColorAlpha(renderers[i].color, value);
                }
            }
        }

        /// <summary>
        /// While dimmed, the collider becomes a trigger and the monster is drawn at half alpha.
        /// </summary>
        private void SetAlphaEnable(bool value)
        {
            if (Collider != null)
            {
                Collider.isTrigger = value;
            }

            SetAlpha(value ? 0.5f : 1);
        }

        public void AddAlpha()
        {
            _alpha++;
            if (_alpha == 1)
            {
                SetAlphaEnable(true);
            }
        }

        public void RemoveAlpha()
        {
            _alpha--;
            if (_alpha == 0)
            {
                SetAlphaEnable(false);
            }
        }

        public void SetFeatureEnable(bool enable)
        {
            // Dead monsters ignore feature toggles.
            if(!Alive)return;
            _feature?.SetEnable(enable);
        }

        #region BUFF

        public void AddBuff(BuffType type, int rounds, int arg0 = 0, int arg1 = 0)
        {
            // Ungrouped buffs are added under group 0.
            _buffs.Add(type,0, rounds, arg0, arg1);
        }

        public void AddGroupBuff(BuffType type, int group, int rounds, int arg0 = 0, int arg1 = 0)
        {
            _buffs.Add(type, group, rounds, arg0, arg1);
        }

        public void RemoveBuff(BuffType type) => _buffs.Remove(type);

        public void RemoveGroupBuff(BuffType type, int group) => _buffs.Remove(type, group);

        public override void OnRoundStart()
        {
            // Buffs advance once per round start.
            _buffs.Trigger();
        }

        #endregion
    }
}
