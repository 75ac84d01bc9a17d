/*
 * Shows the weak-spot border on a non-boss monster while the feature is enabled and puts the
 * normal border back when it is disabled; a boss's border is never touched.
 */
using ImmortalSword.Battle.Player;

namespace ImmortalSword.Battle.Enemy.Feature
{
  /// <summary>
  /// 弱点特性：弱点伤害，弱点血量
  /// </summary>
  public class CriticalHitFeature : MonsterFeature
  {
    protected override void OnEnable()
    {
      // 只有普通怪才需要显示红色边框
      if (!MonsterUnit.IsBoss)
      {
        MonsterUnit.SetBorderType(BorderType.WeakSpot);
      }
    }

    protected override void OnDisable()
    {
      if (!MonsterUnit.IsBoss)
      {
        MonsterUnit.SetBorderType(BorderType.Normal);
      }
    }
  }
}
