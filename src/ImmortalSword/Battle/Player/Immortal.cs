/*
 * Runs the player hero's swords through each battle round. Swords come from the sword factory and
 * orbit swordRoot in FixedUpdate, and while emitting each one launches as it crosses the forward
 * axis. OnRoundStart enables emitting, then StartAim and StartEmit run, usually through the ready
 * routine. OnSwordRecycleComplete counts returning swords until RecycleCompleted holds, which ends
 * the round with OnRoundOver and starts the monster turn. Separation, mirror and split copies are
 * counted in _copyAmount and released when they come back, and stored coroutine handles make each
 * reload or ready step restart instead of running twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ImmortalSword.Asset;
using ImmortalSword.Battle.Buff;
using ImmortalSword.Battle.Config;
using ImmortalSword.Battle.Player.Rune;
using ImmortalSword.Media;
using ImmortalSword.XLua;
using SelmeTix;
using SelmeTix.Tween;
using SelmeTix.Unity;
using UnityEngine;

namespace ImmortalSword.Battle.Player
{
    public class Immortal : MonoBehaviour
    {
        /// <summary>
        /// Two side clones created in Awake. Emit indexes 1 and up in GetEmitPoint and
        /// SetAnimResult map to entry index minus one.
        /// </summary>
        private readonly List<ImmortalSeparation> _separations = new List<ImmortalSeparation>();

        /// <summary>
        /// Holds the mirror copy's launch point, aimed destination, direction and damage ratio.
        /// Only its y is recomputed, in GetMirrorEmitPoint.
        /// </summary>
        private readonly MirrorEmitData _mirrorEmitData = new MirrorEmitData();

        /// <summary>
        /// Degrees a split or added sword is turned off its source direction, to the left or right
        /// at random.
        /// </summary>
        private const float SplitAngle = 15f;

        [SerializeField]
        private Transform modelRoot;

        [SerializeField]
        private Transform swordRoot;

        [SerializeField]
        private Transform initSwordSlot;

        private ImmortalConfig _config;
        private SwordFactory _swordFactory;
        private RuneFactory _runeFactory;
        private Animator _anim;
        private List<Sword> _swordList;
        private List<Sword> _copyList;
        private BuffList _buffs;
        private RuneEntity _rune;
        private bool _separationEnable;
        private bool _hasSeparation;

        /// <summary>
        /// Built by the first AddSeparation and replayed by later ones.
        /// </summary>
        private ITweenPlayer _separationTween;

        /// <summary>
        /// Initial sword slot in swordRoot's local space, set in Start. New swords are created
        /// here, and copies recycle back to it.
        /// </summary>
        private Vector3 _initSwordPoint;
        /// <summary>
        /// Orbit speed in degrees per second about Y. StartEmit and StopEmit swap its y between the
        /// emit speed and the resting speed.
        /// </summary>
        private Vector3 _swordAngleSpeed;
        /// <summary>
        /// Orbit anchor of length SwordSurroundRadius, rotated a little every physics step. Sword i
        /// sits at this anchor turned by _surroundDivide times i.
        /// </summary>
        private Vector3 _surroundAnchor;
        /// <summary>
        /// This transform's down direction in world space, fixed in Start and passed to every
        /// recycle and cancel pose.
        /// </summary>
        private Vector3 _localDown;

        private Vector2 _aimedDirection;
        private Vector2 _emitDirection;
        private Vector2 _emitDest;

        /// <summary>
        /// Degrees between neighbouring orbit slots. With 4 swords it is 90.
        /// </summary>
        private float _surroundDivide;
        /// <summary>
        /// Swords in _swordList that take part in orbiting and emitting. CreateSword does not
        /// change it, so its callers update it.
        /// </summary>
        private int _swordAmount;
        /// <summary>
        /// Swords counted as launched in the current emit. It starts at _lockAmount, so locked
        /// swords count as launched.
        /// </summary>
        private int _emitAmount;
        /// <summary>
        /// Swords currently immobilized through LockSword. They leave UnlockAmount.
        /// </summary>
        private int _lockAmount;
        /// <summary>
        /// Original swords back in orbit this round. It is reset by StartEmit and RealignSwords and
        /// topped up by StopEmit for swords never launched.
        /// </summary>
        private int _recycleAmount;
        /// <summary>
        /// Copies still in flight. Each copy that finishes recycling lowers it by one and is
        /// removed.
        /// </summary>
        private int _copyAmount;
        private int _round;
        /// <summary>
        /// Round of the last StartEmit. When it equals _round, a completed recycle ends the round.
        /// Otherwise the completed recycle only lifts the controller block.
        /// </summary>
        private int _emitRound;
        private bool _inBattle;
        private bool _emitting;
        private bool _emitEnable;
        private bool _runeEnable;
        private bool _swordEmitting;
        private Coroutine _changeSwordsRoutine;
        private Coroutine _refreshSwordsRoutine;
        private Coroutine _refreshSwordDamageRoutine;
        private Coroutine _readyAnimAndEmitRoutine;

        private Func<string> _getHeroModel;
        private Action<Sword> _onSwordRecycleComplete;

        // Motion ID
        private static readonly int HashIdle = Animator.StringToHash("Idle");
        private static readonly int HashAim = Animator.StringToHash("Aim");
        private static readonly int HashEmit = Animator.StringToHash("Emit");
        private static readonly int HashStop = Animator.StringToHash("Stop");

        /// <summary>
        /// Swords that are not locked. With 5 swords and 2 locked, it is 3.
        /// </summary>
        private int UnlockAmount => _swordAmount - _lockAmount;

        public bool OnlyOneSword => UnlockAmount == 1;

        /// <summary>
        /// True once every unlocked original is back and no copy is out. With 3 unlocked, 3
        /// recycled and 0 copies, it is true.
        /// </summary>
        private bool RecycleCompleted => _recycleAmount == UnlockAmount && _copyAmount == 0;

        public int Round => _round;

        public bool EmitEnable => _emitEnable;

        private Vector3 EmitPoint { get; set; }

        public IReadOnlyList<Sword> AllSwords => _swordList;

        /// <summary>
        /// Index 0 is the main point and 1 up to the separation count are the clones' points. Any
        /// other index falls back to the main point.
        /// </summary>
        public Vector3 GetEmitPoint(int index)
        {
            if (index == 0)
            {
                return EmitPoint;
            }

            if (index >= 1 && index - 1 < _separations.Count)
            {
                return _separations[index - 1].EmitPoint;
            }

            return EmitPoint;
        }

        public Vector3 GetMirrorEmitPoint()
        {
            // Only y is set, half a cell below the monster legion's origin. x and z keep whatever
            // the shared data already holds.
            _mirrorEmitData.EmitPoint.y = BattleSystem.MonsterLegion.Origin.y - BattleSystem.MonsterLegion.CellSize.y * 0.5f;
            return _mirrorEmitData.EmitPoint;
        }

        private void Awake()
        {
            _emitting = false;
            // Physics.autoSimulation is global, so this stops automatic 3D physics stepping for
            // the whole scene.
            Physics.autoSimulation = false;

            _swordList = new List<Sword>();
            _copyList = new List<Sword>();
            _buffs = new BuffList(null);

            _getHeroModel = LuaHelper.GetInPath<Func<string>>("CSharpProxy.DataProxy.GetHeroModel");
            // Cached once so every Sword.Initial call gets the same delegate instance.
            _onSwordRecycleComplete = OnSwordRecycleComplete;

            Vector3[] sep_pos =
            {
                new Vector3(-0.95f, -0.45f, 0.93f),
                new Vector3(0.95f, -0.45f, 0.93f),
            };

            // The two clone positions mirror each other across x, and each clone is drawn at 0.7
            // scale.
            for (int i = 0; i < sep_pos.Length; i++)
            {
                var sep = new ImmortalSeparation
                {
                    ModelPoint = sep_pos[i],
                    ModelScale = new Vector3(0.7f, 0.7f, 0.7f)
                };

                _separations.Add(sep);
            }
        }

        private void Start()
        {
            _config = BattleSystem.Args.immortal;
            _runeFactory = BattleSystem.RuneFactory;
            _swordFactory = BattleSystem.SwordFactory;

            _initSwordPoint = swordRoot.InverseTransformPoint(initSwordSlot.position);
            // One full orbit per SurroundPeriod. A 4-second period gives 90 degrees per second.
            _swordAngleSpeed = Vector3.up * (360f / _config.SurroundPeriod);
            _surroundAnchor = Vector3.forward * _config.SwordSurroundRadius;

            var tr = transform;
            var battleSceneConfig = BattleSystem.Args.scene;
            // Centres the hero horizontally and raises it VerticalMargin above the scene's bottom
            // edge. With Size.y 20 and margin 2, y is -8.
            tr.position = new Vector3(
                0f,
                -battleSceneConfig.Size.y * 0.5f + battleSceneConfig.VerticalMargin,
                0f
            );

            _localDown = tr.TransformDirection(Vector3.down);
        }

        /// <summary>
        /// The main point lies SwordSurroundRadius ahead of swordRoot. Each clone point shifts by
        /// its model x times modelRoot's scale and rises 0.125.
        /// </summary>
        private void InitEmitPoint()
        {
            EmitPoint = swordRoot.position + swordRoot.TransformDirection(Vector3.forward) * _config.SwordSurroundRadius;
            var modelScale = modelRoot.localScale.x;

            foreach (var separation in _separations)
            {
                separation.EmitPoint = EmitPoint + new Vector3(separation.ModelPoint.x * modelScale, 0.125f, 0f);
            }
        }

        public void Release()
        {
            if (_anim != null)
            {
                Destroy(_anim.gameObject);
                _anim = null;
            }

            DestroySwords();
        }

        private IEnumerator ChangeModelRoutine(string model)
        {
            // The old model is destroyed only after the load finishes, so one model stays visible
            // while loading.
            var result = Loader.LoadHero(model);

            yield return result;

            if (_anim)
            {
                Destroy(_anim.gameObject);
            }

            _anim = Instantiate(result.Value, modelRoot, false);
        }

        public void ChangeModel()
        {
            var heroModel = _getHeroModel();

            // A null or empty model name from the Lua proxy leaves the current model in place.
            if (!string.IsNullOrEmpty(heroModel))
            {
                StartCoroutine(ChangeModelRoutine(heroModel));
            }
        }

        public void AddUnlockSwords()
        {
            // A pending ready routine is restarted after rebuilding the swords. Swords in flight
            // get the new swords launched at once. Otherwise nothing happens here.
            if (_readyAnimAndEmitRoutine != null)
            {
                StopCoroutine(_readyAnimAndEmitRoutine);
                ChangeSwords();
                ReadyAnimAndEmit();
                return;
            }

            if (_swordEmitting)
            {
                StartCoroutine(AddUnlockSwordsRoutine());
            }
        }

        private IEnumerator AddUnlockSwordsRoutine()
        {
            LoadSwords();
            yield return new WaitWhile(_swordFactory.IsLoading);

            // A recycle during loading clears _swordEmitting, so new swords are then not launched.
            if (!_swordEmitting)
            {
                yield break;
            }

            var swordCount = _swordFactory.SwordCount;
            var point = EmitPoint;
            // The number of new swords, used to fan them. With 3 listed and 5 in the factory, 2
            // launch with indexes 0 and 1.
            var unlockAmount = _swordFactory.SwordCount - _swordList.Count;
            var unlockIndex = 0;

            for (var i = 0; i < swordCount; i++)
            {
                Sword sword = null;
                if (i < _swordAmount)
                {
                    sword = _swordList[i];
                    // A factory id differing from the listed sword marks a slot the new sword
                    // takes. The insert pushes the old sword one place on.
                    if (sword.SwordId != _swordFactory.GetSwordId(i))
                    {
                        sword = _swordFactory.Get(i, swordRoot, point);
                        sword.Initial(_onSwordRecycleComplete);
                        _swordList.Insert(i, sword);
                        _swordAmount++;
                        EmitUnlockSword(sword, unlockIndex, unlockAmount);
                        unlockIndex++;
                    }
                }
                else
                {
                    sword = _swordFactory.Get(i, swordRoot, point);
                    sword.Initial(_onSwordRecycleComplete);
                    _swordList.Add(sword);
                    _swordAmount++;
                    EmitUnlockSword(sword, unlockIndex, unlockAmount);
                    unlockIndex++;
                }
                // Renumbers every sword so RecycleSword sends each one to the slot matching its
                // list position.
                sword.Index = i;
            }

            RealignSwords();
        }

        private IEnumerator RefreshSwordsRoutine()
        {
            LoadSwords();
            yield return new WaitWhile(_swordFactory.IsLoading);

            // A changed sword count needs a full rebuild. Otherwise only each sword's damage is
            // reapplied.
            if (_swordAmount != _swordFactory.SwordCount)
            {
                ChangeSwords();
            }
            else
            {
                foreach (var sword in _swordList)
                {
                    var dmg = _swordFactory.GetSwordDamage(sword.SwordId);
                    sword.InitDamage(dmg);
                }
            }

            // Clearing the handle tells RefreshSwords that no routine is running.
            _refreshSwordsRoutine = null;
        }

        public void RefreshSwords()
        {
            if (_refreshSwordsRoutine != null)
            {
                StopCoroutine(_refreshSwordsRoutine);
            }

            _refreshSwordsRoutine = StartCoroutine(RefreshSwordsRoutine());
        }

        private IEnumerator ChangeSwordsRoutine()
        {
            // DestroySwords also releases the rune, which is recreated below only during a battle.
            DestroySwords();
            LoadSwords();

            yield return new WaitWhile(_swordFactory.IsLoading);

            CreateSwords();

            if (_inBattle)
            {
                InitRune();
            }

            _changeSwordsRoutine = null;
        }

        public void ChangeSwords()
        {
            if (_changeSwordsRoutine != null)
            {
                StopCoroutine(_changeSwordsRoutine);
            }

            _changeSwordsRoutine = StartCoroutine(ChangeSwordsRoutine());
        }

        public void RefreshSwordsDamage()
        {
            if (_refreshSwordDamageRoutine != null)
            {
                StopCoroutine(_refreshSwordDamageRoutine);
            }

            _refreshSwordDamageRoutine = StartCoroutine(RefreshSwordsDamageRoutine());
        }

        private IEnumerator RefreshSwordsDamageRoutine()
        {
            LoadSwords();
            yield return new WaitWhile(_swordFactory.IsLoading);

            foreach (var sword in _swordList)
            {
                var dmg = _swordFactory.GetSwordDamage(sword.SwordId);
                sword.InitDamage(dmg);
            }

            _refreshSwordDamageRoutine = null;
        }

        public void LoadSwords()
        {
            // A load already in progress is reused. Callers wait on IsLoading either way.
            if (_swordFactory.IsLoading())
            {
                return;
            }

            StartCoroutine(_swordFactory.LoadSwords());
        }

        private void PlayMotion(int id)
        {
            if (_anim)
            {
                _anim.SetTrigger(id);
            }

            // Separation clones get the same trigger only while separation is active.
            if (!_hasSeparation)
            {
                return;
            }

            for (var i = 0; i < _separations.Count; i++)
            {
                var sep = _separations[i];
                if (sep.Anim)
                {
                    sep.Anim.SetTrigger(id);
                }
            }
        }

        public void OnGameInit()
        {
            _round = 0;
            _emitRound = 0;
            _runeEnable = true;
            _inBattle = true;
        }

        public void OnGameStart()
        {
            _round = 1;

            foreach (var sword in _swordList)
            {
                sword.OnGameStart();
            }

            RefreshSwords();
            InitRune();

            // Swords that are not all home keep the controller blocked until
            // OnSwordRecycleComplete lifts it.
            if (!RecycleCompleted)
            {
                BattleSystem.Controller.SetForbidden(this, true);
            }
        }

        public void OnRoundStart()
        {
            if (_round == 1)
            {
                // Computed once, in round 1, after Start has placed the hero.
                InitEmitPoint();
            }

            _rune?.RunRoundPassive();

            foreach (var sword in _swordList)
            {
                sword.TriggerBuffs();
            }

            // Sword buffs tick before the hero's own buffs, and emitting is enabled only after
            // both.
            _buffs.Trigger();
            _emitEnable = true;
        }

        public void OnGameOver()
        {
            RecycleAll();
        }

        public void OnGameRelease()
        {
            PlayMotion(HashIdle);
            RecycleAll();
            ReleaseRune();
            _copyList.Clear();
            _buffs.Clear();

            foreach (var sword in _swordList)
            {
                sword.ClearBuffs();
            }

            _emitEnable = false;
            _inBattle = false;
        }

        /// <summary>
        /// Adds to _swordList but not to _swordAmount. Callers raise the count themselves.
        /// </summary>
        private Sword CreateSword(int index, ref Vector3 pos)
        {
            var sword = _swordFactory.Get(index, swordRoot, pos);
            sword.Initial(_onSwordRecycleComplete);
            _swordList.Add(sword);
            return sword;
        }

        /// <summary>
        /// Sums every listed sword's damage plus the factory's realm damage, and returns 0 when
        /// _swordAmount is zero.
        /// </summary>
        public int GetTotalAttack()
        {
            if (_swordAmount == 0)
            {
                return 0;
            }

            var totalDamage = 0;
            for (var i = 0; i < _swordList.Count; i++)
            {
                totalDamage += _swordList[i].Damage;
            }

            totalDamage += _swordFactory.GetRealmDamage();
            return totalDamage;
        }

        private void CreateSwords()
        {
            var count = _swordFactory.SwordCount;
            if (count == 0)
            {
                return;
            }

            for (var i = 0; i < count; i++)
            {
                // Every sword starts at the initial slot. RealignSwords then sends each one to its
                // orbit place.
                CreateSword(i, ref _initSwordPoint);
            }

            _swordAmount = count;
            RealignSwords();
        }

        private void DestroySwords()
        {
            ReleaseRune();
            foreach (var sword in _swordList)
            {
                RemoveSword(sword);
            }

            _swordList.Clear();
            _swordAmount = 0;
        }

        public void DisableRune()
        {
            _runeEnable = false;
        }

        private void InitRune()
        {
            // Only one rune exists at a time, and only while runes are enabled and at least one
            // sword exists.
            if (!_runeEnable || _rune != null || _swordAmount < 1)
            {
                return;
            }

            if (_swordFactory.TryGetSkillId(out var skillId, out var swordIdx))
            {
                AddRune(skillId, swordIdx);
            }
        }

        private void ReleaseRune()
        {
            if (_rune == null)
            {
                return;
            }

            _rune.Release();
            _rune = null;
        }

        private void RealignSwords()
        {
            // A round that has not emitted yet blocks the controller until all swords are
            // realigned and recycled.
            if (_emitRound != _round)
            {
                BattleSystem.Controller.SetForbidden(this, true);
            }

            // The recycle count restarts because every sword is sent back to a new slot. With 3
            // swords the offsets are 0, 120 and 240 degrees.
            _recycleAmount = 0;
            _surroundDivide = 360f / _swordAmount;
            for (int i = 0; i < _swordAmount; i++)
            {
                var sword = _swordList[i];
                // Launched and immobilized swords keep their course and take their slot when they
                // recycle.
                if (sword.Emitted || sword.Immobiliting)
                {
                    continue;
                }

                var offset = Quaternion.Euler(0f, _surroundDivide * i, 0f) * _surroundAnchor;
                sword.AdjustRecyclePose(offset, _localDown);
            }
        }

        public void LockSword(Sword sword, Transform parent)
        {
            _lockAmount += 1;
            sword.BeImmobility(parent);
            // Locking drops the sword out of UnlockAmount, so locking the last outstanding sword
            // can end the round.
            if (RecycleCompleted)
            {
                OnRoundOver();
            }
        }

        public void UnlockSword(Sword sword)
        {
            _lockAmount -= 1;
            sword.RelieveImmobility(swordRoot);
            RecycleSword(sword);
        }

        public void SetAnimResult(int index, Vector2 dest, Vector3 dir)
        {
            if (index == 0)
            {
                _emitDest = dest;
                _emitDirection = dir;
                return;
            }

            // Index 1 and up address separation entries at index minus one.
            var sep = _separations[index - 1];
            sep.Dest = dest;
            sep.Direction = dir;
        }

        public void SetMirrorAnimResult(Vector3 dest, Vector3 dir)
        {
            _mirrorEmitData.Dest = dest;
            _mirrorEmitData.Direction = dir;
        }

        public void ReadyAnimAndEmit()
        {
            BattleSystem.Controller.Disable();

            if (_readyAnimAndEmitRoutine != null)
            {
                StopCoroutine(_readyAnimAndEmitRoutine);
            }

            _readyAnimAndEmitRoutine = StartCoroutine(DoReadyAndEmitRoutine());
        }

        /// <summary>
        /// Waits for loading, for every factory sword to exist and for all swords to return. It
        /// then aims, waits one second for the swords to gather, and launches.
        /// </summary>
        private IEnumerator DoReadyAndEmitRoutine()
        {
            if (_swordFactory.IsLoading())
            {
                yield return new WaitWhile(_swordFactory.IsLoading);
            }

            while (_swordAmount < _swordFactory.SwordCount)
            {
                yield return null;
            }

            // 等待剑recycle完成
            if (!RecycleCompleted)
            {
                yield return new WaitUntil(() => RecycleCompleted);
            }

            StartAim();

            // 等待剑聚集完成
            yield return new WaitForSeconds(1f);

            if (_swordAmount == 0)
            {
                yield return new WaitWhile(() => _swordAmount == 0);
            }

            // The hero launches by itself: a controller armed after a rune no longer aims this round.
            if (!BattleSystem.Controller.InSelecting)
            {
                BattleSystem.Controller.Disable();
            }

            BattleSystem.EmitStart();
            StartEmit();
        }

        public void StartEmit()
        {
            if (!_emitEnable)
            {
                // Emitting is allowed once per round, between OnRoundStart and this call.
                throw new Exception("Cannot emit now");
            }

            // Whichever launches first, the controller or the ready routine, the other does not.
            if (_readyAnimAndEmitRoutine != null)
            {
                StopCoroutine(_readyAnimAndEmitRoutine);
                _readyAnimAndEmitRoutine = null;
            }

            _swordEmitting = true;
            _emitRound = _round;
            _emitting = true;
            _emitEnable = false;

            _separationEnable = _hasSeparation;

            // Locked swords count as launched, so emitting stops after the unlocked ones.
            _emitAmount = _lockAmount;
            _recycleAmount = 0;
            // Spins the orbit so a sword crosses the launch line every EmitInterval. With 4 swords
            // and 0.2 seconds, that is 450 degrees per second.
            _swordAngleSpeed.y = 360f / _swordAmount / _config.EmitInterval;
            PlayMotion(HashEmit);
        }

        private void StopEmit()
        {
            _emitting = false;
            // Swords never launched count as already home. If 5 swords exist and 3 were launched,
            // 2 are added.
            _recycleAmount += _swordAmount - _emitAmount;
            if (_recycleAmount < 0)
            {
                throw new Exception("Error recycle amount");
            }

            _swordAngleSpeed.y = 360f / _config.SurroundPeriod;
        }

        public bool RecycleSword(Sword sword, bool resetPos = false)
        {
            Vector3 offset;
            // Originals return to their orbit slot by Index, and copies return to the initial
            // slot.
            if (!sword.IsCopy)
            {
                var idx = sword.Index;
                offset = Quaternion.Euler(0f, _surroundDivide * idx, 0f) * _surroundAnchor;
            }
            else
            {
                offset = _initSwordPoint;
            }

            var recycle = sword.Recycle(offset, _localDown);
            if (resetPos)
            {
                sword.LocalPosition = _initSwordPoint;
            }

            return recycle;
        }

        private void OnSwordRecycleComplete(Sword sword)
        {
            // Originals raise the recycle count. Copies lower the copy count and are released
            // here.
            if (!sword.IsCopy)
            {
                _recycleAmount += 1;
            }
            else
            {
                _copyAmount -= 1;
                RemoveSword(sword);
            }

            if (RecycleCompleted)
            {
                if (_emitRound == _round)
                {
                    OnRoundOver();
                }
                else
                {
                    BattleSystem.Controller.SetForbidden(this, false);
                }
            }
        }

        private void OnRoundOver()
        {
            // Advances the round, forgets this round's copies and hands the turn to the monsters.
            _round += 1;
            _copyList.Clear();
            PlayMotion(HashIdle);
            BattleSystem.MonsterRoundStart();
        }

        public void RecycleAll()
        {
            // Stops AddUnlockSwordsRoutine from launching newly loaded swords.
            _swordEmitting = false;

            if (_emitting)
            {
                StopAim();
                StopEmit();
            }

            var recycleCount = 0;
            foreach (var sword in _swordList)
            {
                // Immobilized swords stay put. Only swords that Recycle accepted count toward the
                // sound.
                if (sword.Immobiliting || !RecycleSword(sword))
                {
                    continue;
                }

                recycleCount += 1;
            }

            foreach (var sword in _copyList)
            {
                if (RecycleSword(sword))
                {
                    recycleCount += 1;
                }
            }

            if (recycleCount > 0)
            {
                AudioUtils.PlayRecycleSwords(recycleCount);
            }
        }

        private void RemoveSword(Sword sword)
        {
            // Returns the sword to the factory and then releases it.
            _swordFactory.Recycle(sword);
            sword.Release();
        }

        private void FixedUpdate()
        {
            // Turns the anchor and every sword by the same step, so the orbit keeps its spacing.
            var rotation = Quaternion.Euler(_swordAngleSpeed * Time.fixedDeltaTime);
            _surroundAnchor = rotation * _surroundAnchor;

            for (int i = 0; i < _swordAmount; i++)
            {
                var sword = _swordList[i];

                var nextPos = sword.UpdateRecyclePosition(rotation);

                // A sword launches when it can emit this round, is not recycling and crosses the
                // launch line during this step.
                if (_emitting && sword.CanEmit(_round) && !sword.Recycling && InEmitRange(sword, nextPos))
                {
                    EmitSword(sword);

                    if (BattleSystem.Controller.IsMirrorEnable)
                    {
                        EmitMirrorSword(sword);
                    }

                    if (_separationEnable)
                    {
                        EmitSeparationSword(sword);
                    }
                }
            }
        }

        private bool InEmitRange(Sword sword, Vector3 nextPos)
        {
            // Cross(forward, p).y equals p.x, so the test is x going from negative to positive.
            // For example, x of -0.1 then 0.2 launches.
            var leftCross = Vector3.Cross(Vector3.forward, sword.LocalPosition).y;
            var rightCross = Vector3.Cross(Vector3.forward, nextPos).y;
            return leftCross < 0 && rightCross > 0;
        }

        private void EmitSword(Sword sword)
        {
            AudioUtils.PlaySwordEmit();
            // _emitAmount is the fan index, so swords take their paths in launch order.
            BattleSystem.Controller.GetAnimResult(_emitAmount, _swordAmount, EmitPoint, out var dest, out var dir);
            sword.Emit(EmitPoint, dest, dir);
            _emitAmount++;
            if (_emitAmount >= _swordAmount)
            {
                StopEmit();
            }
        }

        private void EmitUnlockSword(Sword sword, int index, int count)
        {
            AudioUtils.PlaySwordEmit();
            // New swords fan by their index within the unlocked batch, not by the overall emit
            // count.
            BattleSystem.Controller.GetAnimResult(index, count, EmitPoint, out var dest, out var dir);
            sword.Emit(EmitPoint, dest, dir);
            _emitAmount++;
            if (_emitAmount >= _swordAmount)
            {
                StopEmit();
            }
        }

        private void EmitSeparationSword(Sword sword)
        {
            for (var i = 0; i < _separations.Count; i++)
            {
                var separation = _separations[i];
                var sep = separation.EmitPoint;
                var copy = _swordFactory.Get(sword.Index, swordRoot, sep, separation.DamageRatio);
                copy.Initial(_onSwordRecycleComplete, true, true);
                // A copy flies its aimed line; never aimed, it takes its path in the fan from its own point.
                var dest = separation.Dest;
                var dir = separation.Direction;
                // EmitSword has already raised _emitAmount, so minus one is the slot of the sword
                // just launched.
                if (dir == Vector3.zero) BattleSystem.Controller.GetAnimResult(_emitAmount - 1, _swordAmount, sep, out dest, out dir);
                copy.Emit(sep, dest, dir);
                _copyList.Add(copy);
                _copyAmount += 1;
            }
        }

        private void EmitMirrorSword(Sword sword)
        {
            var mirror = _mirrorEmitData.EmitPoint;
            var copy = _swordFactory.Get(sword.Index, swordRoot, mirror, _mirrorEmitData.DamageRatio);
            copy.Initial(_onSwordRecycleComplete, true, true);
            var dest = _mirrorEmitData.Dest;
            var dir = _mirrorEmitData.Direction;
            // Never aimed, the copy flies the sword's line mirrored downward, as the mirror line is drawn.
            if (dir == Vector3.zero)
            {
                dir = new Vector3(sword.Direction.x, -sword.Direction.y, 0f);
                var radius = BattleSystem.Args.sword.radius;
                // Casts a circle of sword radius along the mirrored direction. The destination is
                // moved one radius off the hit surface along its normal.
                var hit = Physics2D.CircleCast(mirror, radius, dir, Controller.RaycastDistance, CustomLayer.ReflectMask);
                dest = hit.point + hit.normal * radius;
            }
            copy.Emit(mirror, dest, dir);
            _copyList.Add(copy);
            _copyAmount += 1;
        }

        /// <summary> 暂时只有策划技能会调用 </summary>
        public void SplitSword(Sword sword, float damageRatio)
        {
            // The copy starts from the source sword's position, but it turns 15 degrees to either
            // side.
            var copy = _swordFactory.Get(sword.Index, swordRoot, sword.LocalPosition, damageRatio);
            copy.Initial(_onSwordRecycleComplete, true);
            _copyList.Add(copy);

            var sign = UnityEngine.Random.value < 0.5f ? 1f : -1f;
            var dir = Quaternion.Euler(0f, 0f, sign * SplitAngle) * sword.Direction;
            copy.Emit(dir);
            _copyAmount += 1;
            BattleSystem.OnSplitSword();
        }

        /// <summary> 暂时只有策划技能会调用 </summary>
        public void AddSword(Vector3 pos, Vector2 dir)
        {
            // Inherits the last listed sword's buffs, and counts as launched so the emit does not
            // wait for it.
            var lastSword = _swordList[_swordList.Count - 1];
            var newSword = CreateSword(_swordList.Count, ref pos);
            newSword.InheritBuffs(lastSword);

            var sign = UnityEngine.Random.value < 0.5f ? 1f : -1f;
            dir = Quaternion.Euler(0f, 0f, sign * SplitAngle) * dir;
            newSword.Emit(dir);

            ++_swordAmount;
            ++_emitAmount;
            RealignSwords();

            BattleSystem.OnAddSword();
        }

        /// <summary> 暂时只有策划技能会调用 </summary>
        public void EnableMirrorSword(float ratio)
        {
            // Stores the ratio for later mirror copies and shows the controller's mirror line.
            _mirrorEmitData.DamageRatio = ratio;
            BattleSystem.Controller.EnableMirrorLine();
        }

        public void DisableMirrorSword()
        {
            BattleSystem.Controller.DisableMirrorLine();
        }

        public void AddSeparation(float damageRatio)
        {
            if (_hasSeparation)
            {
                return;
            }

            BattleSystem.Controller.EnableMultipleLine();
            _hasSeparation = true;

            for (var i = 0; i < _separations.Count; i++)
            {
                var sep = _separations[i];

                if (sep.Anim)
                {
                    Destroy(sep.Anim.gameObject);
                }

                // Each clone copies the current hero model, so ChangeModel must have finished
                // first.
                sep.Anim = Instantiate(_anim, modelRoot, false);
                sep.DamageRatio = damageRatio;
            }

            if (_separationTween == null)
            {
                _separationTween = SimpleTween.EaseOut(SeparationTween, 0.3f, false);
            }

            _separationTween.Play();
        }

        private void SeparationTween(float t)
        {
            for (var i = 0; i < _separations.Count; i++)
            {
                var sep = _separations[i];
                var tr = sep.Anim.transform;
                // At t 0.5 the left clone sits at (-0.475, -0.225, 0.465) with scale 0.85.
                var p = Vector3.Lerp(Vector3.zero, sep.ModelPoint, t);
                tr.localPosition = p;
                var s = Vector3.Lerp(Vector3.one, sep.ModelScale, t);
                tr.localScale = s;
            }
        }

        public void RemoveSeparation()
        {
            if (!_hasSeparation)
            {
                return;
            }

            // Destroys the clone models, but their stored paths and ratios stay.
            BattleSystem.Controller.DisableMultipleLine();
            _hasSeparation = false;

            for (var i = 0; i < _separations.Count; i++)
            {
                var sep = _separations[i];

                if (sep.Anim)
                {
                    Destroy(sep.Anim.gameObject);
                }
            }
        }

        public void StartAim()
        {
            if (!_emitEnable)
            {
                throw new Exception("Cannot aim now");
            }

            foreach (var sword in _swordList)
            {
                // Readies every listed sword, including locked ones, then plays the aim motion.
                sword.Ready();
            }

            PlayMotion(HashAim);
        }

        public void StopAim()
        {
            foreach (var sword in _swordList)
            {
                // Each sword cancels back toward this transform's down direction.
                sword.CancelReady(_localDown);
            }

            PlayMotion(HashIdle);
        }

        /// <summary> 暂时只有策划技能会调用 </summary>
        public void AddRune(uint id, int swordIdx)
        {
            // Binds the rune to the sword at that list index.
            var sword = _swordList[swordIdx];
            _rune = _runeFactory.Create(id, sword);
        }

        public void CastRune(uint id)
        {
            // Casting is accepted only while emitting is enabled for this round.
            if (!_emitEnable)
            {
                return;
            }

            _rune?.Cast();
        }

        public void ContinueRuneCast()
        {
            _rune?.ContinueCast();
        }

        public void ReinforceSwords(float ratio)
        {
            foreach (var sword in _swordList)
            {
                sword.Reinforce(ratio);
            }
        }

        public void SetExtraMirrorActive(bool active)
        {
            // 已删除， 留给策划技能调用
        }

        public void AddExtraMirrorHp(int value)
        {
            // 已删除， 留给策划技能调用
        }

        public void AddBuff(BuffType type, int rounds, int arg0 = 0, int arg1 = 0)
        {
            // Adds the buff with source argument 0 for the given number of rounds.
            _buffs.Add(type, 0, rounds, arg0, arg1);
        }

        public void RemoveBuff(BuffType type)
        {
            _buffs.Remove(type);
        }
    }
}
