/*
 * Loads the battle's sword prefabs through Lua data functions and serves pooled Sword instances.
 * LoadSwords creates one pool per distinct sword id, plus the basic model under id 0, and maps
 * each battle slot index to an id in _slots. Get takes an instance from the slot's pool and sets
 * its damage. Recycle returns an instance to the pool of its SwordId. Loading, tracked by
 * IsLoading, must finish before Get is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ImmortalSword.Asset;
using ImmortalSword.XLua;
using SelmeTix.Unity;
using UnityEngine;

namespace ImmortalSword.Battle.Player
{
    public class SwordFactory : MonoBehaviour
    {
        /// <summary>
        /// _slots holds one id per slot, so at most MaxSwordType battle swords fit; each pool is
        /// created with PoolMaxSize.
        /// </summary>
        const int MaxSwordType = 64;
        const int PoolMaxSize = 64;

        sealed class SwordCache
        {
            public readonly PrefabPool<Sword> Pool;
            /// <summary>
            /// Not readonly, because each reload rewrites the damage even when the prefab is
            /// reused.
            /// </summary>
            public int Damage;

            public SwordCache(PrefabPool<Sword> pool, int damage)
            {
                Pool = pool;
                Damage = damage;
            }
        }

        Transform _trans;
        Dictionary<int, SwordCache> _cacheMap;
        int[] _slots;
        bool _loading;
        Func<int> _countSwords;
        Func<int> _countUnlockSwords;
        GetPlayerInfo _getPlayerInfo;
        GetSwordInfo _getSwordInfo;
        GetSwordSkill _getSwordSkill;
        GetRealmDamage _getRealmDamage;

        public int UnlockCount => _unlockCount;
        public int SwordCount => _swordCount;
        public int ExtraSwordCount => 0;
        int _unlockCount;
        int _swordCount;

        void Awake()
        {
            _trans = transform;
            _cacheMap = new Dictionary<int, SwordCache>();
            _slots = new int[MaxSwordType];
            // The Lua functions are fetched once by path; GetRealmDamage handles a missing one,
            // and the others are called without a check.
            _countSwords = LuaHelper.GetInPath<Func<int>>("CSharpProxy.DataProxy.CountBattleSwords");
            _countUnlockSwords = LuaHelper.GetInPath<Func<int>>("CSharpProxy.DataProxy.CountUnlockSwords");
            _getPlayerInfo = LuaHelper.GetInPath<GetPlayerInfo>("CSharpProxy.DataProxy.GetPhaseInfo");
            _getSwordInfo = LuaHelper.GetInPath<GetSwordInfo>("CSharpProxy.DataProxy.GetBattleSword");
            _getSwordSkill = LuaHelper.GetInPath<GetSwordSkill>("CSharpProxy.DataProxy.GetBattleSwordSkill");
            _getRealmDamage = LuaHelper.GetInPath<GetRealmDamage>("CSharpProxy.DataProxy.GetRealmDamage");
            gameObject.SetActive(false);
        }

        public bool IsLoading()
        {
            return _loading;
        }

        public IEnumerator LoadSwords()
        {
            // _loading stays true across all the yields of the internal load.
            _loading = true;
            yield return LoadSwordsInternal();
            _loading = false;
        }

        IEnumerator LoadSwordsInternal()
        {
            YieldResult<Sword> result = new YieldResult<Sword>();
            // Only the basic model path and basic damage are used; the middle value is discarded.
            _getPlayerInfo(out string basicModel, out int _, out int basicSwordDamage);
            _swordCount = _countSwords();
            _unlockCount = _countUnlockSwords();
            for (int i = 0; i < _swordCount; ++i)
            {
                // Lua numbers the swords from 1, while slots start at 0.
                _getSwordInfo(i + 1, out int swordId, out string path, out int damage);
                // A prefab loads only the first time its id appears, so repeated ids share one
                // pool and the last entry's damage wins.
                if (!_cacheMap.TryGetValue(swordId, out SwordCache cache))
                {
                    yield return Loader.LoadSword(path, result);
                    cache = new SwordCache(new PrefabPool<Sword>(_trans, result.Value, PoolMaxSize), damage);
                    _cacheMap.Add(swordId, cache);
                }
                _slots[i] = swordId;
                // Slot damage includes the basic damage: 5 plus a basic 10 gives 15.
                cache.Damage = damage + basicSwordDamage;
            }
            // The basic model stands under id 0, the id of every slot past the battle swords (where an
            // added sword goes); with nothing unlocked, slot 0 falls back to it. Its damage is updated
            // on reload as the others' is.
            if (!_cacheMap.TryGetValue(0, out SwordCache basic))
            {
                yield return Loader.LoadSword(basicModel, result);
                basic = new SwordCache(new PrefabPool<Sword>(_trans, result.Value, PoolMaxSize), basicSwordDamage);
                _cacheMap.Add(0, basic);
            }
            basic.Damage = basicSwordDamage;
            if (_unlockCount == 0)
            {
                _slots[0] = 0;
            }
        }

        public Sword Get(int index, Transform parent, Vector3 pos, float damageRatio = 1f)
        {
            // index must be a loaded slot; an id without a cache throws.
            int id = _slots[index];
            if (!_cacheMap.TryGetValue(id, out SwordCache cache))
            {
                throw new Exception($"Can not find cache of sword: {id}");
            }
            Sword sword = cache.Pool.Get(parent, pos);
            // Damage is scaled and truncated, then InitDamage lifts it to at least 1: 15 × 0.5
            // gives 7.
            sword.InitDamage((int)(cache.Damage * damageRatio));
            sword.Index = index;
            sword.SwordId = id;
            return sword;
        }

        public int GetSwordId(int swordIndex)
        {
            return _slots[swordIndex];
        }

        public int GetSwordDamage(int swordId)
        {
            if (_cacheMap.TryGetValue(swordId, out SwordCache cache))
            {
                return cache.Damage;
            }
            // An unknown id reports damage 1, the same floor InitDamage keeps.
            return 1;
        }

        public int GetRealmDamage()
        {
            if (_getRealmDamage == null)
            {
                return 0;
            }
            return _getRealmDamage();
        }

        public bool TryGetSkillId(out uint skill, out int swordId)
        {
            skill = 0;
            _getSwordSkill(out skill, out int id, out int _);
            swordId = id;
            // A skill id of 0 means no skill.
            return skill != 0;
        }

        public void Recycle(Sword sword)
        {
            int id = sword.SwordId;
            sword.OnPoolRecycle();
            // The sword must come from this factory, because the Dictionary indexer throws
            // KeyNotFoundException for an id with no cache.
            _cacheMap[id].Pool.Recycle(sword);
        }
    }
}
