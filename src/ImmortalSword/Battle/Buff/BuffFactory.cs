/*
 * Keeps one object pool per buff type and hands out buff instances from them, so buffs are reused
 * instead of allocated each time they are applied. Get takes an instance from the pool keyed by
 * the type's integer value and initialises it. Recycle returns the instance to that pool and
 * releases it. BuffList reaches this factory through BattleSystem.BuffFactory whenever it adds,
 * inherits or removes a buff.
 */
using System;
using System.Collections.Generic;
using SelmeTix.Algorithm;

namespace ImmortalSword.Battle.Buff
{
    public class BuffFactory
    {
        /// <summary>
        /// Keyed by the BuffType cast to int. Each pool creates its own concrete buff class but
        /// exposes it as BasicBuff.
        /// </summary>
        private readonly Dictionary<int, IGenericPool<BasicBuff>> _poolMap;

        public BuffFactory()
        {
            _poolMap = new Dictionary<int, IGenericPool<BasicBuff>>
            {
                [(int)BuffType.Alpha] = new GenericPool<AlphaBuff, BasicBuff>(),
                [(int)BuffType.Burn] = new GenericPool<BurnBuff, BasicBuff>(),
                [(int)BuffType.Freeze] = new GenericPool<FreezeBuff, BasicBuff>(),
                [(int)BuffType.Seal] = new GenericPool<SealBuff, BasicBuff>(),
                [(int)BuffType.Reinforce] = new GenericPool<ReinforceBuff, BasicBuff>(),
                [(int)BuffType.ReinforceSuper] = new GenericPool<ReinforceSuperBuff, BasicBuff>(),
                [(int)BuffType.ReinforceAll] = new GenericPool<ReinforceAllBuff, BasicBuff>(),
                [(int)BuffType.ReinforceExtra] = new GenericPool<ReinforceExtraBuff, BasicBuff>(),
                [(int)BuffType.ReinforceNormal] = new GenericPool<ReinforceNormalBuff, BasicBuff>(),
                [(int)BuffType.Shield] = new GenericPool<ShieldBuff, BasicBuff>(),
                [(int)BuffType.Iron] = new GenericPool<IronBuff, BasicBuff>(),
                [(int)BuffType.Cyclone] = new GenericPool<CycloneBuff, BasicBuff>(),
                [(int)BuffType.Revive] = new GenericPool<ReviveBuff, BasicBuff>(),
                [(int)BuffType.Coin] = new GenericPool<CoinBuff, BasicBuff>(),
                [(int)BuffType.DarkCloud] = new GenericPool<DarkCloudBuff, BasicBuff>(),
                [(int)BuffType.Separation] = new GenericPool<SeparationBuff, BasicBuff>(),
                [(int)BuffType.Charm] = new GenericPool<CharmBuff, BasicBuff>(),
                [(int)BuffType.Sprint] = new GenericPool<SprintBuff, BasicBuff>(),
                [(int)BuffType.Immune] = new GenericPool<ImmuneBuff, BasicBuff>()
            };
        }

        /// <summary>
        /// Throws when the type has no pool. Initial runs on every call because a pooled instance
        /// may still hold values from its last use; for example, Get(BuffType.Burn, 3, 5, 0) yields
        /// a BurnBuff initialised with 3 rounds and arguments 5 and 0.
        /// </summary>
        public BasicBuff Get(BuffType type, int rounds, int arg0, int arg1)
        {
            if (!_poolMap.TryGetValue((int)type, out var pool))
            {
                throw new Exception($"Buff {type} does not define object pool");
            }

            var buff = pool.Get();
            buff.Initial(rounds, arg0, arg1);
            return buff;
        }

        public void Recycle(BasicBuff buff)
        {
            // A type without a pool goes back to no pool, but Release still runs on the buff in
            // either case.
            var key = (int)buff.Type;
            if (_poolMap.TryGetValue(key, out var pool))
            {
                pool.Recycle(buff);
            }
            buff.Release();
        }
    }
}
