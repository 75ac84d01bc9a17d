/*
 * Base for rune tasks that act on a combo: the passive step registers OnAchieveCombo with
 * FightingRule at Info.TriggerTimes, release clears it with 0 and null, and subclasses override
 * OnAchieveCombo.
 */
using ImmortalSword.Battle.Enemy;

namespace ImmortalSword.Battle.Player.Rune
{
    public class ComboTask : RuneTask
    {
        protected readonly MonsterLegion Legion;
        protected readonly FightingRule FightingRule;

        /// <summary>
        /// Legion and FightingRule are read from BattleSystem once here, so both must exist before
        /// a task is built.
        /// </summary>
        protected ComboTask(RuneEntity entity, TaskInfo info) : base(entity, info)
        {
            Legion = BattleSystem.MonsterLegion;
            FightingRule = BattleSystem.FightingRule;
        }

        protected override void OncePassiveTask()
        {
            FightingRule.SetComboEvent(Info.TriggerTimes, OnAchieveCombo);
        }

        protected override void OnRelease()
        {
            FightingRule.SetComboEvent(0, null);
        }

        virtual protected void OnAchieveCombo(Sword sword, MonsterUnit monster)
        {

        }
    }
}
