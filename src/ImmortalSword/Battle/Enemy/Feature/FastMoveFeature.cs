/*
 * Each advance trigger moves this monster forward one line and plays a sound, except the first
 * trigger after initialisation, which is swallowed.
 */
using ImmortalSword.Media;
using UnityEngine;

namespace ImmortalSword.Battle.Enemy.Feature
{
  public class FastMoveFeature : MonsterFeature
  {
    private bool _disable;

    protected override ITriggerRule TriggerRule => PresetTrigger.AdvanceTrigger;

    protected override void OnInitial()
    {
      // Spine动画刚加载时会触发一次出发点的进攻事件，跳过第一次触发
      _disable = true;
    }

    protected override void OnTrigger()
    {
      if (_disable)
      {
        _disable = false;
        return;
      }

      BattleSystem.MonsterLegion.MonsterForwardOneLine(MonsterUnit);
      Audio.PlaySound(79);
    }
  }
}
