/*
 * Turns on the controller's auto aiming while active. On disable it turns auto aiming off and
 * reports the id taken from arg1 to BattleSystem.OnBuffDisable; arg0 is ignored.
 */
namespace ImmortalSword.Battle.Buff
{
    public class CharmBuff : BasicBuff
    {
        private int _buffId;

        public override BuffType Type => BuffType.Charm;

        protected override void OnInitial(int arg0, int arg1)
        {
            _buffId = arg1;
        }

        protected override void OnEnable(IBuffTarget target)
        {
            BattleSystem.Controller.SetAutoAiming(true);
        }

        protected override void OnDisable(IBuffTarget target)
        {
            BattleSystem.OnBuffDisable(_buffId);
            BattleSystem.Controller.SetAutoAiming(false);
        }
    }
}
