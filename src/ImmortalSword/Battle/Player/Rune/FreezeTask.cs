/*
 * Two rune tasks that freeze every monster in the legion. FreezeTask does it as its main cast
 * step, and FrozenTask does it each time the kill event inherited from KillTask fires. Both play
 * the rune effect and the frozen sound, then wait Entity.DamageDelay seconds. They then call
 * Freeze on the legion for PersistRounds and give each monster a Freeze buff of the same length.
 */
using System.Collections;
using System.Collections.Generic;
using ImmortalSword.Battle.Buff;
using ImmortalSword.Battle.Enemy;
using ImmortalSword.Media;
using UnityEngine;

namespace ImmortalSword.Battle.Player.Rune
{
    
    public class FreezeTask : RuneTask
    {
        /// <summary>
        /// Reused buffer: GetAllMonster fills it and it is cleared after each use, so no list is
        /// allocated per cast.
        /// </summary>
        private readonly List<MonsterUnit> _monsterList;
        
        public FreezeTask(RuneEntity entity, TaskInfo info) : base(entity, info)
        {
            _monsterList = new List<MonsterUnit>();
        }

        protected override IEnumerator MainTask()
        {
            EffectUtils.PlayOnEffectLayer(Entity.Effect, Vector2.zero);
            AudioUtils.PlayFrozen();
            
            yield return Wait(Entity.DamageDelay);
            
            BattleSystem.MonsterLegion.Freeze(PersistRounds);
            BattleSystem.MonsterLegion.GetAllMonster(_monsterList);

            foreach (var monster in _monsterList)
            {
                monster.AddBuff(BuffType.Freeze, PersistRounds);
            }
            
            _monsterList.Clear();
        }
    }
    
    
    public class FrozenTask : KillTask
    {
        private uint _effect;
        private readonly List<MonsterUnit> _monsterList;

        public FrozenTask(RuneEntity entity, TaskInfo info) : base(entity, info)
        {
            _monsterList = new List<MonsterUnit>();
        }

        protected override void OnAchieveKill(Sword sword, MonsterUnit monster)
        {
            // The freeze runs as its own coroutine, so the kill callback returns at once and the
            // delay is not spent inside it.
            SelmeTix.Time.Timer.SetCoroutine(FrozenRoutine());
        }

        private IEnumerator FrozenRoutine()
        {
            PlayEffect();
            AudioUtils.PlayFrozen();
            
            yield return Wait(Entity.DamageDelay);
            
            BattleSystem.MonsterLegion.Freeze(PersistRounds);
            BattleSystem.MonsterLegion.GetAllMonster(_monsterList);
           
            foreach (var monster in _monsterList)
            {
                monster.AddBuff(BuffType.Freeze, PersistRounds);
            }
            
            _monsterList.Clear();
        }
        
        private void PlayEffect()
        {
            // Stops the effect from an earlier kill first, so quick kills leave only one copy
            // playing.
            if (_effect > 0u)
            {
                Effect.Stop(_effect);
            }
            _effect = EffectUtils.PlayOnEffectLayer(Entity.Effect, Vector3.zero);
        }
    }
}
