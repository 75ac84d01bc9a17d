/*
 * While the rune is held, enables the mirror sword with Info.Argument read as a percentage (50
 * becomes 0.5), and disables it on release.
 */
namespace ImmortalSword.Battle.Player.Rune
{
    public class MirrorSwordTask : RuneTask
    {
        public MirrorSwordTask(RuneEntity entity, TaskInfo info) : base(entity, info)
        {
        }

        protected override void OncePassiveTask()
        {
            BattleSystem.Immortal.EnableMirrorSword(Info.Argument / 100f);
        }

        protected override void OnRelease()
        {
            BattleSystem.Immortal.DisableMirrorSword();
        }
    }
}
