/*
 * Calls BattleSystem.LegionSprint on every trigger while active and does nothing on enable.
 * Disabling reports the id taken from arg1 to BattleSystem.OnBuffDisable.
 */
namespace ImmortalSword.Battle.Buff
{
    public class SprintBuff : BasicBuff
    {
        private int _buffId;

        public override BuffType Type => BuffType.Sprint;

        protected override void OnInitial(int arg0, int arg1)
        {
            _buffId = arg1;
        }

        protected override void OnEnable(IBuffTarget target)
        {
        }

        protected override void OnDisable(IBuffTarget target)
        {
            BattleSystem.OnBuffDisable(_buffId);
        }

        protected override void OnTrigger(IBuffTarget target)
        {
            BattleSystem.LegionSprint();
        }
    }
}
