/*
 * Grants ReinforceSuper to the first ExtraSwordCount entries of AllSwords, both when enabled and
 * when reset. Each grant passes this buff's rounds and uses arg0 as the damage ratio. Disabling
 * only reports the arg1 id and leaves those grants in place.
 */
namespace ImmortalSword.Battle.Buff
{
    public class ReinforceExtraBuff : BasicBuff
    {
        private int _buffId;
        private int _damageRatio;

        public override BuffType Type => BuffType.ReinforceExtra;

        protected override void OnInitial(int arg0, int arg1)
        {
            _damageRatio = arg0;
            _buffId = arg1;
        }

        protected override void OnReset()
        {
            var swords = BattleSystem.Immortal.AllSwords;
            var extra = BattleSystem.SwordFactory.ExtraSwordCount;
            // Indexes AllSwords from 0, so with ExtraSwordCount 2, swords 0 and 1 receive the
            // buff.
            for (var i = 0; i < extra; i++)
            {
                swords[i].AddBuff(BuffType.ReinforceSuper, _rounds, _damageRatio, 0);
            }
        }

        protected override void OnEnable(IBuffTarget target)
        {
            var swords = BattleSystem.Immortal.AllSwords;
            var extra = BattleSystem.SwordFactory.ExtraSwordCount;
            for (var i = 0; i < extra; i++)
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
