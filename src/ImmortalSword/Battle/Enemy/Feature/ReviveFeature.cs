using ImmortalSword.Battle.Buff;
using ImmortalSword.Media;

namespace ImmortalSword.Battle.Enemy.Feature
{
    /// <summary>
    /// The revive egg's feature: while enabled the egg burns with the revive light and takes one HP
    /// per hit (Revive buff); after round_time_1 rounds it hatches into monster target_1 with its
    /// parent HP. Disabling it drops the Revive buff, and with it the parent HP.
    /// </summary>
    public class ReviveFeature : IntervalRoundsFeature
    {
        private uint _light;

        protected override void OnEnable()
        {
            MonsterUnit.AddBuff(BuffType.Revive, -1);
            if (_light == 0) _light = EffectUtils.PlayFireReviveLight(MonsterUnit.transform);
        }

        protected override void OnDisable()
        {
            MonsterUnit.RemoveBuff(BuffType.Revive);
            if (_light > 0) Effect.Stop(_light);
            _light = 0;
        }

        protected override void OnTriggerRound()
        {
            var hp = MonsterUnit.ParentHp;
            // A dying egg has already hatched or been broken.
            if (hp <= 0 || !MonsterUnit.Alive) return;
            var monster = BattleSystem.MonsterLegion.CreateReviveMonster(MonsterUnit, (uint)Data.target_1, hp);
            if (monster != null) EffectUtils.PlayReviveEffect(monster.transform);
        }
    }
}
