/*
 * Spreads a ReinforceSuper buff to every sword in BattleSystem.Immortal.AllSwords instead of
 * acting on its own target. Each grant passes this buff's rounds and uses arg0 as the damage
 * ratio.
 */
namespace ImmortalSword.Battle.Buff
{
    public class ReinforceAllBuff : BasicBuff
    {
        private int _buffId;
        private int _damageRatio;

        public override BuffType Type => BuffType.ReinforceAll;

        protected override void OnInitial(int arg0, int arg1)
        {
            _damageRatio = arg0;
            _buffId = arg1;
        }

        protected override void OnReset()
        {
            // Refreshing this buff grants the sword buffs again with the current rounds, just as
            // enabling does. Disabling leaves the granted buffs in place and only reports the arg1
            // id.
            var swords = BattleSystem.Immortal.AllSwords;
            var count = swords.Count;
            for (var i = 0; i < count; i++)
            {
                swords[i].AddBuff(BuffType.ReinforceSuper, _rounds, _damageRatio, 0);
            }
        }

        protected override void OnEnable(IBuffTarget target)
        {
            var swords = BattleSystem.Immortal.AllSwords;
            var count = swords.Count;
            for (var i = 0; i < count; i++)
            {
                swords[i].AddBuff(BuffType.ReinforceSuper, _rounds, _damageRatio, 0);
            }
        }

        protected override void OnDisable(IBuffTarget target)
        {
            BattleSystem.OnBuffDisable(_buffId);
        }
    }
}
