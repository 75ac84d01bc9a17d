/*
 * Grants ReinforceSuper to every sword in AllSwords past the first ExtraSwordCount entries, on
 * enable and again on reset. Each grant passes this buff's rounds and uses arg0 as the damage
 * ratio. Disabling only reports the arg1 id.
 */
namespace ImmortalSword.Battle.Buff
{
    public class ReinforceNormalBuff : BasicBuff
    {
        private int _buffId;
        private int _damageRatio;

        public override BuffType Type => BuffType.ReinforceNormal;

        protected override void OnInitial(int arg0, int arg1)
        {
            _damageRatio = arg0;
            _buffId = arg1;
        }

        protected override void OnReset()
        {
            var swords = BattleSystem.Immortal.AllSwords;
            var count = swords.Count;
            var normal = BattleSystem.SwordFactory.ExtraSwordCount;
            for (var i = 0; i < count; i++)
            {
                // Skips the leading extra swords: with 7 swords and ExtraSwordCount 2, indexes 2
                // through 6 are buffed.
                if (i < normal) continue;
                swords[i].AddBuff(BuffType.ReinforceSuper, _rounds, _damageRatio, 0);
            }
        }

        protected override void OnEnable(IBuffTarget target)
        {
            // Uses the same selection as OnReset.
            var swords = BattleSystem.Immortal.AllSwords;
            var count = swords.Count;
            var normal = BattleSystem.SwordFactory.ExtraSwordCount;
            for (var i = 0; i < count; i++)
            {
                if (i < normal) continue;
                swords[i].AddBuff(BuffType.ReinforceSuper, _rounds, _damageRatio, 0);
            }
        }

        protected override void OnDisable(IBuffTarget target)
        {
            BattleSystem.OnBuffDisable(_buffId);
        }
    }
}
