/*
 * Read-only settings for one rune task, filled by RuneFactory from one skill slot's trigger_time,
 * round_time and value columns.
 */
namespace ImmortalSword.Battle.Player.Rune
{
    public readonly struct TaskInfo
    {
        public readonly int TriggerTimes;
        public readonly int PersistRounds;
        public readonly int Argument;

        public TaskInfo(int triggerTimes, int persistRounds, int argument)
        {
            TriggerTimes = triggerTimes;
            PersistRounds = persistRounds;
            Argument = argument;
        }
    }
}
