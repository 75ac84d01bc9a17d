/*
 * On each interval round it plays the devour effect and sound, then has this monster devour others
 * through the legion, stopping after value_1 successful devours. A boss scans every unit in the
 * legion and takes only normal-type monsters. Any other monster devours only what a circle cast
 * around it touches. Only devours the legion reports as successful count toward the cap.
 */
using ImmortalSword.Battle.Buff;
using ImmortalSword.Media;
using ImmortalSword.Battle.Player;
using UnityEngine;

namespace ImmortalSword.Battle.Enemy.Feature
{
  public class DevourFeature : IntervalRoundsFeature
  {
    /// <summary>
    /// Size of the reused hit buffer; a cast that touches more colliders than this returns at most
    /// this many.
    /// </summary>
    private const int MaxHitResult = 12;
    private readonly RaycastHit2D[] _hitResults;

    public DevourFeature()
    {
      _hitResults = new RaycastHit2D[MaxHitResult];
    }
    
    /// <summary>
    /// <p>吞噬规则：</p>
    /// <p>吞噬除boss外的普通怪物，最多吞噬X个。</p>
    /// </summary>
    private void DR_Boss()
    {
      var legion = BattleSystem.MonsterLegion;
      var units = legion.GetAllUnits();
      var count = 0;
      var max = Data.value_1;
      foreach (var unit in units)
      {
        if (unit is not MonsterUnit monster || unit.Type != UnitType.Normal)
        {
          continue;
        }

        if (legion.DevourMonster(MonsterUnit, monster))
        {
          count++;
          if (count >= max)
          {
            return;
          }
        }
      }
    }

    /// <summary>
    /// <p>吞噬规则：</p>
    /// <p>吞噬接触的怪物，最多吞噬X个，如果没有怪物可吞噬即为失败。</p>
    /// </summary>
    private void DR_Elite()
    {
      var count = Physics2D.CircleCastNonAlloc(
        MonsterUnit.transform.position,
        MonsterUnit.Size * 1.2F,
        Vector2.zero,
        _hitResults
      );
      // Fewer than two hits is treated as nothing but the monster's own collider, so nothing is
      // devoured.
      if (count < 2)
      {
        return;
      }

      var legion = BattleSystem.MonsterLegion;
      var max = Data.value_1;
      var index = 0;
      for (int i = 0; i < count; ++i)
      {
        if (_hitResults[i].collider == MonsterUnit.Collider)
        {
          continue;
        }

        var unit = legion.GetUnit(_hitResults[i].collider);
        if (legion.DevourMonster(MonsterUnit, unit as MonsterUnit))
        {
          index++;
          if (index >= max) break;
        }
      }
    }

    private void DevourRound()
    {
      if (MonsterUnit.IsBoss)
      {
        DR_Boss();
      }
      else
      {
        DR_Elite();
      }
    }

    protected override void OnTriggerRound()
    {
      EffectUtils.PlayDevourEffect(MonsterUnit.transform);
      AudioUtils.PlayDevour();
      DevourRound();
    }
  }
}
