/*
 * On trigger, sends the sword off in a uniformly random direction by rotating the up vector a
 * random angle around the z axis.
 */
using SelmeTix.Time;
using ImmortalSword.Battle.Player;
using UnityEngine;

namespace ImmortalSword.Battle.Enemy.Prop
{
  public class RandomReflectProp : BasicProp
  {
    protected override bool DelayRemove => true;

    protected override void OnTrigger(Sword sword)
    {
      var angle = Random.Range(0F, 360F);
      var euler = Quaternion.Euler(0, 0, angle) * Vector3.up;
      sword.Reflect(euler);
    }
  }
}
