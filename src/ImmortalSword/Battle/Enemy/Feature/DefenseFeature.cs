/*
 * Gives the monster an Iron buff while enabled, passing -1 in the round argument, and removes it
 * when disabled.
 */
using ImmortalSword.Battle.Buff;

namespace ImmortalSword.Battle.Enemy.Feature
{
  public class DefenseFeature : MonsterFeature
  {
    protected override void OnEnable()
    {
      MonsterUnit.AddBuff(BuffType.Iron, -1);
    }

    protected override void OnDisable()
    {
      MonsterUnit.RemoveBuff(BuffType.Iron);
    }
  }
}
