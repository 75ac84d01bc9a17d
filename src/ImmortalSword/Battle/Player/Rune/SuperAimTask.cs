/*
 * Sets the controller's reflect count to Info.Argument when the task is added; the count read at
 * construction, before that change, is restored on release.
 */
namespace ImmortalSword.Battle.Player.Rune
{
    public class SuperAimTask : RuneTask
    {
        private readonly int _originReflectTimes;
        public SuperAimTask(RuneEntity entity, TaskInfo info) : base(entity, info)
        {
            _originReflectTimes = BattleSystem.Controller.ReflectTimes;
        }

        protected override void OncePassiveTask()
        {
            // 神射
            BattleSystem.Controller.SetReflectTimes(Info.Argument);
        }

        protected override void OnRelease()
        {
            BattleSystem.Controller.SetReflectTimes(_originReflectTimes);
        }
    }
}
