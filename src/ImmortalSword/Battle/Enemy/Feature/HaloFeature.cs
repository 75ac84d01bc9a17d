/*
 * Keeps a group buff on the monster and its neighbours and recomputes it whenever the legion adds
 * monsters or reorders. Each recompute builds the newly covered set in the back set. It buffs
 * monsters missing from the fore set and unbuffs fore-set monsters missing from the back set, then
 * swaps the two sets. A per-instance group number lets removal take off only this halo's buff.
 * Dead monsters leave the fore set through their OnDead event, and disabling unbuffs everything
 * still covered.
 */
using System.Collections.Generic;
using ImmortalSword.Battle.Buff;
using UnityEngine;

namespace ImmortalSword.Battle.Enemy.Feature
{
  public class HaloFeature : MonsterFeature
  {
    private class HaloTrigger : ITriggerRule
    {
      public void Install(MonsterUnit monster, System.Action action)
      {
        BattleSystem.MonsterLegion.OnAddMonsters += action;
        BattleSystem.MonsterLegion.OnReorder += action;
      }

      public void Uninstall(MonsterUnit monster, System.Action action)
      {
        BattleSystem.MonsterLegion.OnAddMonsters -= action;
        BattleSystem.MonsterLegion.OnReorder -= action;
      }
    }

    /// <summary>
    /// Static counter shared by all halo instances so each gets its own group; e.g. the first three
    /// constructed get 1, 2 and 3.
    /// </summary>
    private static int _nextGroup = 1;
    private static readonly HaloTrigger HaloTriggerRule = new();

    private readonly int _group;
    /// <summary>
    /// Cached once so subscribing and unsubscribing from OnDead use the same delegate instance.
    /// </summary>
    private readonly System.Action<Unit> _onMonsterDead;
    private HashSet<MonsterUnit> _foreCoverSet;
    private HashSet<MonsterUnit> _backCoverSet;

    protected override ITriggerRule TriggerRule => HaloTriggerRule;

    protected virtual BuffType BuffType => BuffType.None;

    protected HaloFeature()
    {
      _group = _nextGroup++;
      _onMonsterDead = OnMonsterDead;
      _foreCoverSet = new HashSet<MonsterUnit>();
      _backCoverSet = new HashSet<MonsterUnit>();
    }

    protected override void OnTrigger()
    {
      var list = BattleSystem.MonsterLegion.NeighborMonsters(
        MonsterUnit.Line,
        MonsterUnit.Column,
        MonsterUnit.Size
      );
      CheckMonsterEnter(MonsterUnit);
      // The owner counts as covered too, so it carries its own halo buff.
      _backCoverSet.Add(MonsterUnit);
      foreach (var monster in list)
      {
        CheckMonsterEnter(monster);
        _backCoverSet.Add(monster);
      }

      foreach (var monster in _foreCoverSet)
      {
        CheckMonsterExit(monster);
      }

      FlipCoverSet();
    }


    private void CheckMonsterEnter(MonsterUnit monster)
    {
      if (!_foreCoverSet.Contains(monster))
      {
        OnMonsterEnter(monster);
      }
    }

    private void CheckMonsterExit(MonsterUnit monster)
    {
      if (!_backCoverSet.Contains(monster))
      {
        OnMonsterExit(monster);
      }
    }

    private void FlipCoverSet()
    {
      (_foreCoverSet, _backCoverSet) = (_backCoverSet, _foreCoverSet);
      // After the swap the old fore set has become the back set, and it is emptied for the next
      // recompute.
      _backCoverSet.Clear();
    }

    protected virtual void GetBuffArguments(out int arg0, out int arg1)
    {
      arg0 = 0;
      arg1 = 0;
    }

    private void OnMonsterEnter(MonsterUnit monster)
    {
      GetBuffArguments(out var arg0, out var arg1);
      monster.AddGroupBuff(BuffType, _group, -1, arg0, arg1);
      monster.OnDead += _onMonsterDead;
    }
    
    private void OnMonsterExit(MonsterUnit monster)
    {
      monster.OnDead -= _onMonsterDead;
      monster.RemoveGroupBuff(BuffType, _group);
    }

    private void OnMonsterDead(Unit unit)
    {
      if (unit is MonsterUnit monster)
      {
        monster.OnDead -= _onMonsterDead;
        _foreCoverSet.Remove(monster);
      }
    }
    
    protected override void OnEnable()
    {
      OnTrigger();
    }

    protected override void OnDisable()
    {
      foreach (var monster in _foreCoverSet)
      {
        OnMonsterExit(monster);
      }
      _foreCoverSet.Clear();
    }
  }
}
