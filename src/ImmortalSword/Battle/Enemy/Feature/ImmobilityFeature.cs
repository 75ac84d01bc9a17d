/*
 * Locks non-copy swords that hit the monster onto it, up to value_1 at a time and never while the
 * player has only one sword. Each lock is freed after a countdown of round triggers. Releasing the
 * feature unlocks every sword still held.
 */
using ImmortalSword.Battle.Player;
using UnityEngine;

namespace ImmortalSword.Battle.Enemy.Feature
{
  public struct AttractInfo
  {
    public readonly Sword Sword;
    public int Round;

    public AttractInfo(Sword sword, int round)
    {
      Sword = sword;
      Round = round;
    }
  }

  /// <summary>
  /// 吸附特性：吸附X回合，最多吸附X把剑
  /// </summary>
  public class ImmobilityFeature : MonsterFeature
  {
    private readonly System.Action<Sword> _onHit;
    private readonly System.Collections.Generic.List<AttractInfo> _attractList;

    protected override ITriggerRule TriggerRule => PresetTrigger.RoundTrigger;

    private bool CanImmobility => _attractList.Count < MaxAttract && !BattleSystem.Immortal.OnlyOneSword;
    /// <summary>
    /// With round_time_1 of 2 this gives 3, and the decrement-then-check in OnTrigger frees the
    /// sword on the third round trigger after it was locked.
    /// </summary>
    private int MaxRoundCount => Data.round_time_1 + 1;
    private int MaxAttract => Data.value_1;

    public ImmobilityFeature()
    {
      _onHit = OnHit;
      _attractList = new System.Collections.Generic.List<AttractInfo>();
    }

    private void OnHit(Sword sword)
    {
      if (sword == null)
      {
        return;
      }

      if (sword.IsCopy)
      {
        return;
      }

      if (CanImmobility)
      {
        BattleSystem.Immortal.LockSword(sword, MonsterUnit.transform);
        _attractList.Add(new AttractInfo(sword, MaxRoundCount));
      }
    }

    protected override void OnEnable()
    {
      MonsterUnit.OnHit += _onHit;
    }

    protected override void OnDisable()
    {
      MonsterUnit.OnHit -= _onHit;
    }

    protected override void OnRelease()
    {
      foreach (var info in _attractList)
      {
        var sword = info.Sword;
        BattleSystem.Immortal.UnlockSword(sword);
      }
      _attractList.Clear();
    }

    protected override void OnTrigger()
    {
      // Walks backwards so RemoveAt does not skip entries; AttractInfo is a struct, so the
      // decremented copy has to be written back.
      for (int i = _attractList.Count - 1; i >= 0; --i)
      {
        var info = _attractList[i];
        info.Round--;
        if (info.Round > 0)
        {
          _attractList[i] = info;
        }
        else
        {
          _attractList.RemoveAt(i);
          BattleSystem.Immortal.UnlockSword(info.Sword);
        }
      }
    }
  }
}
