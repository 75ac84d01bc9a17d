/*
 * Base for rune tasks that react to kills. When the task is added, it registers OnAchieveKill with
 * FightingRule.SetKillEvent together with Info.TriggerTimes. On release it clears that
 * registration by passing 0 and null, and subclasses override OnAchieveKill.
 */
using ImmortalSword.Battle.Enemy;

namespace ImmortalSword.Battle.Player.Rune
{
    public class KillTask : RuneTask
    {
        private readonly System.Action<Sword, MonsterUnit> _onAchieveKill;
        protected readonly FightingRule FightingRule;
        
        protected KillTask(RuneEntity entity, TaskInfo info) : base(entity, info)
        {
            FightingRule = BattleSystem.FightingRule;
            _onAchieveKill = OnAchieveKill;
        }

        protected override void OncePassiveTask()
        {
            BattleSystem.FightingRule.SetKillEvent(Info.TriggerTimes, _onAchieveKill);
        }

        protected override void OnRelease()
        {
            FightingRule.SetKillEvent(0, null);
        }

        protected virtual void OnAchieveKill(Sword sword, MonsterUnit monster)
        {
        }
    }
}
