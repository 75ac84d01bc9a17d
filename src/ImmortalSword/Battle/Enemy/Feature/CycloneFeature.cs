/*
 * Applies the Cyclone buff through the shared halo logic; its enable and disable overrides only
 * defer to the halo base.
 */
using ImmortalSword.Battle.Buff;

namespace ImmortalSword.Battle.Enemy.Feature
{
  public class CycloneFeature : HaloFeature
  {
    protected override BuffType BuffType => BuffType.Cyclone;
    protected override void OnEnable()
    {
      base.OnEnable();
    }

    protected override void OnDisable()
    {
      base.OnDisable();
    }
  }
}
