/*
 * Swallows each sword that triggers it by recycling the sword, and plays a devour effect whose
 * handle is kept until release stops them all.
 */
using System.Collections.Generic;
using ImmortalSword.Battle.Player;
using ImmortalSword.Media;
using SelmeTix.Time;
using UnityEngine;

namespace ImmortalSword.Battle.Enemy.Prop
{
  public class DevourProp : BasicProp
  {
    private List<uint> _effectList;

    protected override bool DelayRemove => true;

    protected override void OnTrigger(Sword sword)
    {
      var effectId = EffectUtils.PlayBuffDevour(Unit.transform);
      _effectList.Add(effectId);
      BattleSystem.Immortal.RecycleSword(sword, true);
    }

    protected override void OnInitial()
    {
      // Created on first use and then reused across pooled lifetimes; it is only emptied on
      // release.
      _effectList ??= new List<uint>();
    }

    protected override void OnRelease()
    {
      if (_effectList != null && _effectList.Count > 0)
      {
        _effectList.ForEach(Effect.Stop);
      }
      _effectList?.Clear();
    }
  }
}
