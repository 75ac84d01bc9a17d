/*
 * Resolves sword hits and direct damage against units of one MonsterLegion, and keeps the running
 * hit and kill counters that drive optional periodic callbacks. A collider enters through the
 * public HitUnit, is mapped to a Unit, classified by the unit's BeHit, and sent to a normal,
 * blocked or precise handler. Each of these handlers plays its own sound, and the damaging paths
 * raise OnHitDamage. Any hit on a monster then feeds OnHitMonster, which updates the combo count,
 * may drop a coin and handles death and the kill count. HurtMonster, Suicide and Cure change
 * monster HP without a sword and leave the counters and OnHitDamage untouched.
 */
using System;
using ImmortalSword.Battle.Enemy;
using ImmortalSword.Battle.Player;
using ImmortalSword.Media;
using UnityEngine;

namespace ImmortalSword.Battle
{
    public class FightingRule
    {
        /// <summary>
        /// Raised from ApplyHitDamage after the unit has taken damage. That covers sword hits only
        /// (normal, blocked with shield ignored, and precise), not HurtMonster or Cure.
        /// </summary>
        public event Action<Sword, Unit, int> OnHitDamage;
        
        private readonly MonsterLegion _legion;
        
        /// <summary>
        /// Counts every sword hit on a monster that BeHit did not report as None, blocked hits
        /// included. It is reset only in OnGameRelease.
        /// </summary>
        private int _comboHit;
        private int _comboEventInterval;
        private Action<Sword, MonsterUnit> _comboEvent;
        
        private int _monsterKill;
        private int _killEventInterval;
        private Action<Sword, MonsterUnit> _killEvent;
        
        /// <summary>
        /// These start false in the constructor and are flipped only through their setters.
        /// _ignoreShield makes both blocked sword hits and blocked HurtMonster calls deal full
        /// damage.
        /// </summary>
        private bool _dropCoin;
        private bool _ignoreShield;
        
        public FightingRule(MonsterLegion legion)
        {
            _legion = legion;

            _dropCoin = false;
            _ignoreShield = false;
        }
        
        public void OnRoundOver()
        {
        }
        
        public void OnGameRelease()
        {
            _comboHit = 0;
            _comboEventInterval = 0;
            _comboEvent = null;
            
            _monsterKill = 0;
            _killEventInterval = 0;
            _killEvent = null;
        }
        
        public void SetDropCoin(bool value)
        {
            _dropCoin = value;
        }
        
        public void SetIgnoreShield(bool value)
        {
            _ignoreShield = value;
        }
        
        /// <summary>
        /// An interval of 0 or less disables the callback, because OnHitMonster tests interval &gt;
        /// 0 before the modulo. With interval 5 it fires on the 5th, 10th, 15th hit, and so on.
        /// </summary>
        public void SetComboEvent(int interval, Action<Sword, MonsterUnit> comboEvent)
        {
            _comboEventInterval = interval;
            _comboEvent = comboEvent;
        }
        
        public void SetKillEvent(int interval, Action<Sword, MonsterUnit> killEvent)
        {
            _killEventInterval = interval;
            _killEvent = killEvent;
        }

        public void HitUnit(Sword sword, Collider2D collider2d)
        {
            // The private overload rejects a null or destroyed result through Unity's bool
            // conversion, so colliders that map to no unit are ignored.
            HitUnit(sword, _legion.GetUnit(collider2d));
        }
        
        private void NormalHit(Sword sword, Unit unit)
        {
            ApplyHitDamage(sword, unit, sword.Damage);
            AudioUtils.PlaySwordHit();
        }
        
        /// <summary>
        /// Without _ignoreShield a block deals no damage, shows no number and raises no
        /// OnHitDamage; only the defense sound plays.
        /// </summary>
        private void BlockHit(Sword sword, Unit unit)
        {
            if (_ignoreShield)
            {
                NormalHit(sword, unit);
                return;
            }
            
            AudioUtils.PlaySwordDefenseHit();
        }
        
        /// <summary>
        /// Only Critical doubles the damage; for example, Damage 7 becomes 14. Other precise
        /// results deal the base damage. Unlike NormalHit, this path also shows a floating damage
        /// number.
        /// </summary>
        private void PreciseHit(Sword sword, Unit unit, HitResult result)
        {
            int damage = sword.Damage;
            if (result == HitResult.Critical)
            {
                // 会心一击，双倍伤害
                damage *= 2;
            }
            
            ApplyHitDamage(sword, unit, damage);
            
            // 命中要害播放的剑鸣音效与普通音效不同
            AudioUtils.PlaySwordWeaknessHit();
            BattleSystem.DamageFactory.Display(Damage.NumberType.Hurt, damage, unit.Position);
        }
        
        private void ApplyHitDamage(Sword sword, Unit unit, int damage)
        {
            unit.OnHurt(damage);
            
            OnHitDamage?.Invoke(sword, unit, damage);
        }

        /// <summary>
        /// Order matters here: BeHit classifies the hit before any damage is applied, and
        /// BattleSystem is told about the hit before the handlers run. OnHitMonster runs last so it
        /// sees the HP after this hit when it checks for death. Because dead units return early at
        /// the top, each monster is counted as a kill at most once through this path.
        /// </summary>
        private void HitUnit(Sword sword, Unit unit)
        {
            if (!unit || !unit.Alive)
            {
                return;
            }

            HitResult result = unit.BeHit(sword);
            if (result == HitResult.None)          // 未命中， 如：碰撞其他不会掉血的物体
            {
                return;
            }
            BattleSystem.OnHitUnit(unit.Type);
            
            if (result == HitResult.Normal)
            {
                // 普通命中
                NormalHit(sword, unit);
            }
            else if (result == HitResult.Blocked)
            {
                // 格挡
                BlockHit(sword, unit);
            }
            else // 精准命中（包含会心、碎盾）
            {
                PreciseHit(sword, unit, result);
            }

            if (unit is MonsterUnit monsterUnit) // 击中怪物
            {
                OnHitMonster(sword, monsterUnit);
                return;
            }
        }
        
        private static void DropCoin(Vector3 pos)
        {
            // The coin effect lands within ±0.5 on x and y of the monster, so coins from repeated
            // hits don't stack exactly.
            pos.x += UnityEngine.Random.Range(-0.5f, 0.5f);
            pos.y += UnityEngine.Random.Range(-0.5f, 0.5f);
            EffectUtils.PlayCoin(pos);
        }
        
        private void OnHitMonster(Sword sword, MonsterUnit monster)
        {
            // The combo callback is checked before the death check, so a killing blow can fire the
            // combo and kill callbacks in the same call.
            _comboHit++;
            if (_comboEventInterval > 0 && _comboHit % _comboEventInterval == 0)
            {
                _comboEvent?.Invoke(sword, monster);
            }

            if (_dropCoin)
            {
                DropCoin(monster.Position);
            }
                
            if (!monster.Alive)
            {
                EffectUtils.PlayHitDead(monster.Position);
                AudioUtils.PlayDeath();
                
                BattleSystem.OnMonsterDead(monster, _legion.MonsterCount, true);
                
                _monsterKill++;
                if (_killEventInterval > 0 && _monsterKill % _killEventInterval == 0)
                {
                    _killEvent?.Invoke(sword, monster);
                }
            }
        }
        
        /// <summary>
        /// Non-sword damage. BeHit(null) decides the outcome, and any result other than Normal goes
        /// to the block path. The method returns true whenever the monster was alive, even if a
        /// block absorbed everything. It does not touch the hit or kill counters or raise
        /// OnHitDamage.
        /// </summary>
        public bool HurtMonster(MonsterUnit monster, int damage)
        {
            if (monster == null || !monster.Alive)
            {
                return false;
            }

            if (monster.BeHit(null) == HitResult.Normal)
            {
                // 普通命中
                NormalHurt(monster, damage);
            }
            else
            {
                // 格挡
                BlockHurt(monster, damage);
            }

            if (!monster.Alive)
            {
                BattleSystem.OnMonsterDead(monster, _legion.MonsterCount, true);
            }
            return true;
        }

        private static void NormalHurt(Unit monster, int damage)
        {
            monster.OnHurt(damage);
            BattleSystem.DamageFactory.Display(Damage.NumberType.Hurt, damage, monster.Position);
        }

        /// <summary>
        /// With the shield active and _ignoreShield false, nothing happens: no damage, no sound and
        /// no number.
        /// </summary>
        private void BlockHurt(Unit monster, int damage)
        {
            if (_ignoreShield)
            {
                NormalHurt(monster, damage);
            }
        }

        public void Suicide(MonsterUnit monster)
        {
            // Adding the negative of the current HP brings it to zero. OnMonsterDead gets false
            // here, where both damage paths pass true.
            monster.AddHp(-monster.Hp, true);
            BattleSystem.OnMonsterDead(monster, _legion.MonsterCount, false);
        }

        public void Cure(MonsterUnit monster, int recover)
        {
            monster.AddHp(recover, false);
            BattleSystem.DamageFactory.Display(Damage.NumberType.Treat, recover, monster.Position);
        }
    }
}
