using System.Linq;
using ImmortalSword.Battle;
using ImmortalSword.Battle.Buff;
using ImmortalSword.Battle.Enemy;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class BuffTests : ContentWorld
    {
        private static void Round(int n)
        {
            RunUntil(() => Calls("OnPlayerRoundStart").Length == n);
        }

        [Fact]
        public void ABurnHurtsAtEachRoundStartForItsRoundsSilencesAnAlphaMeanwhileAndARenewedBurnCountsAgain()
        {
            Start();
            var burned = Spawn(101, 1000, -1, 4);
            var alpha = Spawn(301, 1000, 0, 1);
            var covered = Spawn(101, 1000, 0, 2);
            Host.Frame();
            burned.AddBuff(BuffType.Burn, 2, 5);
            alpha.AddBuff(BuffType.Burn, 2, 5);
            Assert.False(covered.Collider.isTrigger);

            Round(2);
            Assert.Equal((950, 950), (burned.Hp, alpha.Hp));
            burned.AddBuff(BuffType.Burn, 2, 5);
            Round(3);
            Assert.Equal((900, 900), (burned.Hp, alpha.Hp));
            Round(4);
            Assert.Equal((850, 900), (burned.Hp, alpha.Hp));
            Assert.True(covered.Collider.isTrigger);
            Round(5);
            Assert.Equal(850, burned.Hp);
        }

        [Fact]
        public void FreezePausesRecoverySealPausesAnyFeatureAndBothLetGoWhenTheirRoundsRunOut()
        {
            Start();
            var recovery = Spawn(305, 1000, 0, 0);
            var defense = Spawn(302, 1000, -1, 2);
            BattleSystem.FightingRule.HurtMonster(recovery, 500);
            Host.Frame();
            recovery.AddBuff(BuffType.Freeze, 1);
            defense.AddBuff(BuffType.Seal, 1);
            Assert.Equal(BorderType.Normal, TypeOf(defense));
            Round(2);
            Assert.Equal(500, recovery.Hp);
            Assert.Equal(BorderType.Normal, TypeOf(defense));

            // Gone at the next round start, before that start's tick.
            Round(3);
            Assert.Equal(BorderType.Iron, TypeOf(defense));
            Assert.Equal(600, recovery.Hp);
        }

        [Fact]
        public void ImmuneKeepsDebuffsOffAndClearsThemAndOverlappingHalosAddAndGoIndependently()
        {
            Start();
            var immune = Spawn(302, 1000, -1, 4);
            Host.Frame();
            immune.AddBuff(BuffType.Burn, 3, 5);
            immune.AddBuff(BuffType.Immune, -1);
            immune.AddBuff(BuffType.Seal, 3);
            Assert.Equal(BorderType.Iron, TypeOf(immune));

            // Between two halos: each adds its own Alpha, and the monster stays see-through until both are gone.
            var first = Spawn(301, 1000, 0, 0);
            var between = Spawn(101, 1000, 0, 1);
            var second = Spawn(301, 1000, 0, 2);
            Host.Frame();
            BattleSystem.FightingRule.Suicide(first);
            RunUntil(() => Legion.GetMonster(0, 0) == null, 60);
            Assert.True(between.Collider.isTrigger);
            BattleSystem.FightingRule.Suicide(second);
            RunUntil(() => !between.Collider.isTrigger, 60);

            Round(3);
            Assert.Equal(1000, immune.Hp);
            Assert.Equal(BorderType.Iron, TypeOf(immune));
        }

        [Fact]
        public void SwordReinforcesRaiseTheDamageShowOneEffectAtATimeAndTakeTheirShareBackOnExpiry()
        {
            Start();
            var sword = Swords[0];
            bool Shows(string effect) =>
                sword.GetComponentsInChildren<Transform>().Any(t => t.name == effect + "(Clone)");
            // Effect 1303 is "hit"; ReinforceSuper's (1104) has no prefab here.
            sword.AddBuff(BuffType.Reinforce, 1, 30, 1303);
            Assert.True(Shows("hit"));
            sword.AddBuff(BuffType.ReinforceSuper, 2, 50);
            Assert.False(Shows("hit"));
            sword.AddBuff(BuffType.Reinforce, 1, 30, 1303);
            Assert.Equal(20 + 6 + 10, sword.Damage);
            Round(3);
            Assert.Equal(30, sword.Damage);
            Round(4);
            Assert.Equal(20, sword.Damage);
        }
    }
}
