/*
 * When the task is added, every sword gets the Reinforce buff with Info.Argument as its value, and
 * on release the buff is removed from every sword.
 */
using ImmortalSword.Battle.Buff;

namespace ImmortalSword.Battle.Player.Rune
{
    public class ReinforceTask : RuneTask
    {
        public ReinforceTask(RuneEntity entity, TaskInfo info) : base(entity, info)
        {
        }

        protected override void OncePassiveTask()
        {
            var swords = BattleSystem.Immortal.AllSwords;
            for (int i = 0, count = swords.Count; i < count; i++)
            {
                var sword = swords[i];
                // The sword effect id is passed only when sword light is enabled in the graphics
                // config; otherwise it is 0.
                var effect = Game.GraphicsConfig.SwordLightEnable ? (int) Entity.SwordEffect : 0;
                sword.AddBuff(BuffType.Reinforce, int.MaxValue, Info.Argument, effect);
            }
        }

        protected override void OnRelease()
        {
            var swords = BattleSystem.Immortal.AllSwords;
            for (int i = 0, count = swords.Count; i < count; i++)
            {
                swords[i].RemoveBuff(BuffType.Reinforce);
            }
        }
    }
}
