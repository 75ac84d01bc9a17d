/*
 * Spreads the Alpha buff as a halo over this monster and its neighbours, and shows a monster-sized
 * effect while enabled if the graphics config allows it.
 */
using UnityEngine;
using ImmortalSword.Media;
using ImmortalSword.Battle.Buff;

namespace ImmortalSword.Battle.Enemy.Feature
{
  public class AlphaFeature : HaloFeature
  {
    private const int EffectId = 1209;
    private uint _effectId;

    protected override BuffType BuffType => BuffType.Alpha;

    protected override void OnEnable()
    {
      base.OnEnable();
      if (Game.GraphicsConfig.AlphaEffect)
      {
        _effectId = Effect.PlayOnParent(EffectId, MonsterUnit.transform, MonsterUnit.Size);
      }
    }

    protected override void OnDisable()
    {
      base.OnDisable();
      // Zero means no effect was started or it was already stopped.
      if (_effectId > 0)
      {
        Effect.Stop(_effectId);
        _effectId = 0;
      }
    }
  }
}
