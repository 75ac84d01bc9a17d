/*
 * Runs a rune's damage as a coroutine of at least one trigger. Each trigger picks targets: the
 * entity's manual target if set, otherwise all monsters or one random one. It plays the rune
 * effect, waits DamageDelay, computes damage by the configured DamageType, and hurts every target
 * with a hit effect. It then waits the shared rune trigger interval. The target list is reused and
 * cleared on each pick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ImmortalSword.Battle.Enemy;
using ImmortalSword.Media;
using UnityEngine;

namespace ImmortalSword.Battle.Player.Rune
{
    public class DamageTask : RuneTask
    {
        readonly DamageType _type;

        readonly List<MonsterUnit> _targets;

        public DamageTask(RuneEntity entity, TaskInfo info, DamageType type) : base(entity, info)
        {
            _type = type;
            _targets = new List<MonsterUnit>();
        }

        void SelectTargets()
        {
            _targets.Clear();
            // A manual target overrides TargetType entirely; without one, only EnemyAll and
            // RandomEnemyOne are handled and any other TargetType throws.
            MonsterUnit manual = Entity.ManualTarget;
            if (manual != null)
            {
                _targets.Add(manual);
                return;
            }
            switch (Entity.TargetType)
            {
                case TargetType.EnemyAll:
                    BattleSystem.MonsterLegion.GetAllMonster(_targets);
                    break;
                case TargetType.RandomEnemyOne:
                    BattleSystem.MonsterLegion.GetRandomMonsters(1, _targets);
                    break;
                default:
                    throw new Exception($"Wrong TargetType: {Entity.TargetType}");
            }
        }

        int GetDamage()
        {
            int value = 0;
            switch (_type)
            {
                case DamageType.Constant:
                    value = Info.Argument;
                    break;
                case DamageType.Percent:
                    {
                        // Floors, then raises to 1: Damage 9 with Argument 10 gives 0.9, floored
                        // to 0, returned as 1.
                        value = Mathf.FloorToInt(Entity.Sword.Damage * (Info.Argument / 100f));
                        value = Math.Max(value, 1);
                    }
                    break;
                case DamageType.Fatal:
                    // -1 marks Fatal; MainTask turns it into each target's current Hp.
                    value = -1;
                    break;
                case DamageType.AveragePercent:
                    {
                        int damageSum = 0;
                        IReadOnlyList<Sword> swords = BattleSystem.Immortal.AllSwords;
                        int count = BattleSystem.SwordFactory.UnlockCount;
                        // Sums the first UnlockCount entries of AllSwords, so AllSwords must hold
                        // at least that many.
                        for (int i = 0; i < count; ++i)
                        {
                            Sword sword = swords[i];
                            damageSum += sword.Damage;
                        }
                        // damageSum / count is integer division done before the percentage:
                        // damages 10 and 11 with Argument 50 give 21 / 2 = 10, then 5.
                        value = Mathf.FloorToInt(damageSum / count * (Info.Argument / 100f));
                        value = Math.Max(value, 1);
                    }
                    break;
                default:
                    throw new Exception($"Wrong DamageType: {_type}");
            }
            return value;
        }

        Vector2 GetEffectPosition()
        {
            // A lone target gets the effect at its position; several targets, or none, use the
            // origin.
            if (_targets.Count == 1)
            {
                return _targets[0].Position;
            }
            return Vector2.zero;
        }

        void PlayEffect()
        {
            Vector2 pos = GetEffectPosition();
            EffectUtils.PlayOnEffectLayer(Entity.Effect, pos);
        }

        protected override IEnumerator MainTask()
        {
            float triggerInterval = BattleSystem.Args.sword.runeTriggerInterval;
            // A TriggerTimes of 0 or less still runs once.
            int triggerTimes = Math.Max(Info.TriggerTimes, 1);
            for (int i = 0; i < triggerTimes; ++i)
            {
                SelectTargets();
                PlayEffect();
                yield return Wait(Entity.DamageDelay);
                // Damage is computed after the delay, so it reflects sword damage at that moment,
                // while the targets were fixed before the delay.
                int damage = GetDamage();
                FightingRule fightingRule = BattleSystem.FightingRule;
                foreach (MonsterUnit target in _targets)
                {
                    fightingRule.HurtMonster(target, damage >= 0 ? damage : target.Hp);
                    EffectUtils.PlayOnEffectLayer(Entity.HitEffect, target.Position);
                }
                if (_type == DamageType.Fatal)
                {
                    AudioUtils.PlayFatalHit();
                }
                yield return Wait(triggerInterval);
            }
        }
    }
}
