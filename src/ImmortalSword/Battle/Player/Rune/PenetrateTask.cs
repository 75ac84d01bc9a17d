/*
 * Makes FightingRule ignore shields from the moment the task is added until the rune is released,
 * when the flag is set back to false.
 */
namespace ImmortalSword.Battle.Player.Rune
{
    public class PenetrateTask : RuneTask
    {
        public PenetrateTask(RuneEntity entity, TaskInfo info) : base(entity, info)
        {
        }

        protected override void OncePassiveTask()
        {
            BattleSystem.FightingRule.SetIgnoreShield(true);
        }

        protected override void OnRelease()
        {
            BattleSystem.FightingRule.SetIgnoreShield(false);
        }
    }
}
