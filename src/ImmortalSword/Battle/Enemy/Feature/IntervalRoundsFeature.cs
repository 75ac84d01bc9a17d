/*
 * Counts round triggers and calls OnTriggerRound once every round_time_1 rounds, with the view
 * showing the rounds left.
 */
using ImmortalSword.Media;

namespace ImmortalSword.Battle.Enemy.Feature
{
  /// <summary>
  /// 间隔回合执行功能
  /// </summary>
  public abstract class IntervalRoundsFeature : MonsterFeature
  {
    private int _roundCounter;

    protected override ITriggerRule TriggerRule => PresetTrigger.RoundTrigger;
    private int IntervalRounds => Data.round_time_1;
    
    private void SetRoundCounter(int value)
    {
      _roundCounter = value;
      View.SetRounds(IntervalRounds - _roundCounter);
    }

    protected override void OnInitial()
    {
      SetRoundCounter(0);
    }

    protected override void OnTrigger()
    {
      // E.g. with round_time_1 of 3 the counter goes 0, 1, 2 and fires on the third trigger, the
      // view counting 3, 2, 1 and then resetting to 3.
      if (_roundCounter < IntervalRounds - 1)
      {
        SetRoundCounter(_roundCounter + 1);
      }
      else
      {
        SetRoundCounter(0);
        OnTriggerRound();
      }
    }

    protected abstract void OnTriggerRound();
  }
}
