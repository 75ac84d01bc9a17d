/*
 * Turns the extra mirror on once when the task is added and off again when the rune is released,
 * with no per-round or cast work.
 */
namespace ImmortalSword.Battle.Player.Rune
{
    public class MirrorTask : RuneTask
    {
        public MirrorTask(RuneEntity entity, TaskInfo info) : base(entity, info)
        {
        }

        protected override void OncePassiveTask()
        {
            BattleSystem.Immortal.SetExtraMirrorActive(true);
        }

        protected override void OnRelease()
        {
            BattleSystem.Immortal.SetExtraMirrorActive(false);
        }
    }
}
