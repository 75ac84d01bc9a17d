/*
 * Builds and owns object pools for enemy units, props, feature logic objects, feature icons,
 * selection marks and shape borders, and hands them to battle code and takes them back. Awake
 * registers one logic pool per feature type, then a coroutine loads the head atlas and prefabs,
 * creates one border pool per shape, and preheats instances one at a time with realtime waits
 * between them. Each create method has a matching recycle method that routes the object back to
 * the pool for its type. The creation calls need the load coroutine to have assigned the pools
 * first.
 */
using ImmortalSword.Asset;
using ImmortalSword.Battle.Enemy.Feature;
using ImmortalSword.Data;
using ImmortalSword.XLua.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using SelmeTix.Algorithm;
using SelmeTix.Time;
using SelmeTix.Unity;
using UnityEngine;
using UnityEngine.U2D;

namespace ImmortalSword.Battle.Enemy
{
    public class MonsterFactory : MonoBehaviour
    {
        /// <summary>
        /// 怪物默认池大小
        /// </summary>
        private const int MaxPoolSize = 128;
        /// <summary>
        /// Number of instances added to the small pool after loading, one per wait step. Zero or a
        /// negative value skips the loop.
        /// </summary>
        [SerializeField] private int smallPreheat;
        [SerializeField] private int bigPreheat;
        [SerializeField] private int buffPreheat;
        /// <summary>
        /// RandomCreateBorder picks one entry with equal odds. Each entry's int value indexes
        /// _borderPools, so it has to fall in 0..4.
        /// </summary>
        [SerializeField] private ShapeType[] randomShapes;

        /// <summary>
        /// 缓存transform
        /// </summary>
        private Transform _trans;
        /// <summary>
        /// Head icon sprites. GetHeadIcon and CreateFeatureView both look up sprites by name here.
        /// </summary>
        private SpriteAtlas _headAtlas;
        private PrefabPool<MonsterUnit> _smallPool;
        private PrefabPool<MonsterUnit> _bigPool;
        private PrefabPool<MonsterUnit> _bossPool;
        private PrefabPool<PropUnit> _buffPool;
        private PrefabPool<FeatureView> _featViewPool;
        /// <summary>
        /// Keyed by the int value of FeatureType. CreateFeature returns null for a type with no
        /// entry, and RecycleFeature skips pooling for it.
        /// </summary>
        private Dictionary<int, IGenericPool<MonsterFeature>> _featPoolMap;
        private PrefabPool<Transform> _selectPool;
        /// <summary>
        /// One pool per ShapeType int value 0..4, filled in order by LoadBorders.
        /// </summary>
        private PrefabPool<Border>[] _borderPools;
        /// <summary>
        /// 预热延时，作业缓存
        /// </summary>
        private WaitForSecondsRealtime _wait;

        private void Awake()
        {
            _trans = transform;
            // 生成特技用对象池
            _featPoolMap = new Dictionary<int, IGenericPool<MonsterFeature>>()
            {
                [(int)FeatureType.Alpha] = new GenericPool<AlphaFeature, MonsterFeature>(),
                [(int)FeatureType.Absorb] = new GenericPool<DefenseFeature, MonsterFeature>(),
                [(int)FeatureType.Devour] = new GenericPool<DevourFeature, MonsterFeature>(),
                [(int)FeatureType.Division] = new GenericPool<DivisionFeature, MonsterFeature>(),
                [(int)FeatureType.Recovery] = new GenericPool<RecoveryFeature, MonsterFeature>(),
                [(int)FeatureType.Rotate] = new GenericPool<RotateFeature, MonsterFeature>(),
                [(int)FeatureType.Treat] = new GenericPool<TreatFeature, MonsterFeature>(),
                [(int)FeatureType.CriticalHit] = new GenericPool<CriticalHitFeature, MonsterFeature>(),
                [(int)FeatureType.FastMove] = new GenericPool<FastMoveFeature, MonsterFeature>(),
                [(int)FeatureType.Shield] = new GenericPool<ShieldFeature, MonsterFeature>(),
                [(int)FeatureType.Burst] = new GenericPool<BurstFeature, MonsterFeature>(),
                [(int)FeatureType.Cyclone] = new GenericPool<CycloneFeature, MonsterFeature>(),
                [(int)FeatureType.Suck] = new GenericPool<SuckFeature, MonsterFeature>(),
                [(int)FeatureType.Shrink] = new GenericPool<ShrinkFeature, MonsterFeature>(),
                [(int)FeatureType.Summon] = new GenericPool<SummonFeature, MonsterFeature>(),
                [(int)FeatureType.Revive] = new GenericPool<ReviveFeature, MonsterFeature>(),
                [(int)FeatureType.ReviveEgg] = new GenericPool<ReviveEggFeature, MonsterFeature>(),
                [(int)FeatureType.Immobility] = new GenericPool<ImmobilityFeature, MonsterFeature>(),
            };

            // The load coroutine is handed to Timer rather than started on this component. Start
            // deactivates the object right after, and Unity stops coroutines on a deactivated
            // object.
            Timer.SetCoroutine(Initial());
        }

        private void Start()
        {
            gameObject.SetActive(false);
        }

        private IEnumerator Initial()
        {
            // The order matters because preheating calls _smallPool, which only exists once
            // LoadPrefabs has finished.
            yield return LoadPrefabs();
            yield return LoadBorders();
            yield return PreheatPrefabs();
        }

        private IEnumerator LoadPrefabs()
        {
            var atlasResult = Loader.LoadMonsterAtlas(null);
            yield return atlasResult;
            _headAtlas = atlasResult.Value;

            // One result holder is reused for all three monster loads. Each pool is built right
            // after its load, before the next load overwrites Value.
            var monsterResult = new YieldResult<MonsterUnit>();
            yield return Loader.LoadMonster("Small", monsterResult);
            _smallPool = new PrefabPool<MonsterUnit>(_trans, monsterResult.Value, MaxPoolSize);
            yield return Loader.LoadMonster("Big", monsterResult);
            _bigPool = new PrefabPool<MonsterUnit>(_trans, monsterResult.Value, MaxPoolSize);
            yield return Loader.LoadMonster("Boss", monsterResult);
            _bossPool = new PrefabPool<MonsterUnit>(_trans, monsterResult.Value, MaxPoolSize);
            var buffResult = new YieldResult<PropUnit>();
            yield return Loader.LoadMonster("Buff", buffResult);
            _buffPool = new PrefabPool<PropUnit>(_trans, buffResult.Value, MaxPoolSize);


            var featViewResult = Loader.LoadFeatureView(null);
            yield return featViewResult;
            _featViewPool = new PrefabPool<FeatureView>(_trans, featViewResult.Value, MaxPoolSize);

            var selectMarkResult = Loader.LoadSelectableMark(null);
            yield return selectMarkResult;
            _selectPool = new PrefabPool<Transform>(_trans, selectMarkResult.Value, MaxPoolSize);
        }

        private IEnumerator LoadBorders()
        {
            // The size 5 matches the shape values 0..4. Each value's enum name is the asset key,
            // so i = 2 loads the border named after ShapeType 2.
            _borderPools = new PrefabPool<Border>[5];
            var trans = transform;
            var result = new YieldResult<Border>();
            for (int i = 0; i < 5; i++)
            {
                var shape = ((ShapeType)i).ToString();
                yield return Loader.LoadMonsterBorder(shape, result);
                _borderPools[i] = new PrefabPool<Border>(trans, result.Value, MaxPoolSize);
            }
        }

        private IEnumerator PreheatPrefabs()
        {
            // A single wait object is shared by every preheat step. It is cleared to null once
            // preheating ends.
            _wait = new WaitForSecondsRealtime(0.1f);
            yield return PreheatSpawn();
            yield return PreheatSmall();
            yield return PreheatBig();
            yield return PreheatBuff();
            _wait = null;
        }

        private IEnumerator PreheatSmall()
        {
            for (int i = 0; i < smallPreheat; i++)
            {
                // Adding one instance per 0.1 s spreads the cost over frames. For example,
                // smallPreheat = 10 takes about one second of realtime.
                _smallPool.Preheat(1);
                yield return _wait;
                // Resetting lets the same instruction wait a full 0.1 s again on the next yield.
                _wait.Reset();
            }
        }

        private IEnumerator PreheatBig()
        {
            for (int i = 0; i < bigPreheat; i++)
            {
                _bigPool.Preheat(1);
                yield return _wait;
                _wait.Reset();
            }
        }

        private IEnumerator PreheatBuff()
        {
            for (int i = 0; i < buffPreheat; i++)
            {
                _buffPool.Preheat(1);
                yield return _wait;
                _wait.Reset();
            }
        }

        /// <summary>
        /// 生成预热，防止第一次生成时卡顿
        /// </summary>
        private IEnumerator PreheatSpawn()
        {
            // The monster is placed at (100, 0, 0), held for one wait step and then returned, so
            // the spawn path runs once before real use.
            var small = _smallPool.Get(new Vector3(100, 0, 0));
            yield return _wait;
            _smallPool.Recycle(small);
        }

        /// <summary>
        /// Normal maps to small, Elite to big and Boss to boss. Any other type, Prop included, gets
        /// null.
        /// </summary>
        private PrefabPool<MonsterUnit> GetMonsterPool(UnitType type) => type switch
        {
            UnitType.Normal => _smallPool,
            UnitType.Elite => _bigPool,
            UnitType.Boss => _bossPool,
            _ => null
        };

        /// <summary>
        /// 创建敌方单位
        /// </summary>
        /// <param name="pos">世界坐标</param>
        public Unit CreateUnit(UnitType type, Transform parent, Vector3 pos)
        {
            // Prop units come from the buff pool. Every other type goes through GetMonsterPool.
            return type == UnitType.Prop ?
                _buffPool.Get(parent, pos) :
                GetMonsterPool(type).Get(parent, pos);
        }

        /// <summary>
        /// 回收敌方单位
        /// </summary>
        public void RecycleUnit(Unit unit)
        {
            // The pool is chosen from the monster's own Type, so a unit returns to the pool that
            // matches its type.
            if (unit is MonsterUnit monster)
                GetMonsterPool(monster.Type).Recycle(monster);

            else if (unit is PropUnit buff)
                _buffPool.Recycle(buff);
        }

        public Sprite GetHeadIcon(string icon)
        {
            return _headAtlas.GetSprite(icon);
        }

        /// <summary>
        /// 生成技能
        /// </summary>
        public MonsterFeature CreateFeature(MonsterUnit monster, uint featureId)
        {
            // The skill record's state_1 holds the feature type number, which is used as the pool
            // key. For an unregistered type, feature stays null and Initial is skipped.
            SkillData con = Repository.Skill.Get(featureId);
            var fType = (FeatureType)con.state_1;
            MonsterFeature feature = _featPoolMap.TryGetValue((int)fType, out var pool) ?
                    pool.Get() : null;
            
            // 技能逻辑初始化
            feature?.Initial(monster, con);
            return feature;
        }

        public void RecycleFeature(MonsterFeature feature)
        {
            // 回归技能池
            var fType = (int)feature.Type;
            // The feature goes back to its pool and is then released. A type without a pool is
            // still released.
            if(_featPoolMap.TryGetValue(fType, out var pool))
                pool.Recycle(feature);

            feature.Release();
        }

        /// <summary>
        /// 生成技能展示格子
        /// </summary>
        public FeatureView CreateFeatureView(Transform parent, string word, int size)
        {
            // The word is used as the sprite name in the head atlas.
            FeatureView view = _featViewPool.Get(parent);
            var icon = GetHeadIcon(word);
            view.Initial(icon, size);
            return view;
        }

        public FeatureView RecycleFeatureView(FeatureView view)
        {
            // Returning null lets a caller clear its field in the same statement, as in view =
            // RecycleFeatureView(view).
            _featViewPool.Recycle(view);
            view.Release();
            return null;
        }

        public Transform CreateSelectableMark(Transform parent, int size)
        {
            // The mark sits at the parent's origin with uniform scale, so size 2 gives a scale of
            // (2, 2, 2).
            return _selectPool.Get(parent, Vector3.zero, Quaternion.identity, Vector3.one * size);
        }

        public Transform RecycleSelectableMark(Transform mark)
        {
            _selectPool.Recycle(mark);
            return null;
        }

        public Border RandomCreateBorder(Transform parent)
        {
            // The integer Range excludes its upper bound, so index lies in 0..Length-1.
            int index = UnityEngine.Random.Range(0, randomShapes.Length);
            ShapeType shape = randomShapes[index];
            return CreateBorder(shape, parent, true);
        }

        public Border CreateBorder(ShapeType shape, Transform parent, bool randomRotate)
        {
            // 创建边框，可随机旋转
            var rot = Quaternion.identity;
            if (randomRotate)
            {
                // The rotation is only about the z axis, which keeps the border flat in the 2D
                // plane.
                var randAngle = UnityEngine.Random.Range(0f, 360f);
                rot = Quaternion.Euler(0, 0, randAngle);
            }
            return _borderPools[(int)shape].Get(parent, Vector3.zero, rot);
        }

        public Border RecycleBorder(Border border)
        {
            // The border's own ShapeType selects its pool, which mirrors the lookup in
            // CreateBorder.
            int type = (int)border.ShapeType;
            _borderPools[type].Recycle(border);
            return null;
        }
    }
}
