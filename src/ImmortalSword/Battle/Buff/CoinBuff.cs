/*
 * Turns on coin dropping in the fighting rules while active. On disable it turns coin dropping off
 * and reports the id taken from arg1 to BattleSystem.OnBuffDisable.
 */
namespace ImmortalSword.Battle.Buff
{
    public class CoinBuff : BasicBuff
    {
        private int _buffId;

        public override BuffType Type => BuffType.Coin;

        protected override void OnInitial(int arg0, int arg1)
        {
            _buffId = arg1;
        }

        protected override void OnEnable(IBuffTarget target)
        {
            BattleSystem.FightingRule.SetDropCoin(true);
        }

        protected override void OnDisable(IBuffTarget target)
        {
            BattleSystem.FightingRule.SetDropCoin(false);
            BattleSystem.OnBuffDisable(_buffId);
        }
    }
}
