using System.Linq;
using ImmortalSword.Battle;
using ImmortalSword.Battle.Enemy;
using ImmortalSword.LuaApi;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class BossTests : ContentWorld
    {
        [Fact]
        public void TheBossTakesDoubleAtItsWeakPointThenShieldsWithWindowsAtTheWeakPointAndItsDeathDrainsTheBoard()
        {
            Start();
            var minion = Spawn(101, 1000, -1, 1);
            LuaBattle.SpawnBoss(202, 1000);
            var boss = Field<MonsterUnit>(Legion, "_boss");
            Assert.Equal((1000, 3), (LuaBattle.GetBossHp(), LuaBattle.GetMonsterCount()));
            // Three boss lines: its centre is two lines below the spawn line's.
            Near(new Vector3(0, 7.35f - 0.95f * 2.5f, 0), boss.Position);
            var weak = boss.GetBossWeakPosition();
            var screen = Camera.main.WorldToScreenPoint(weak);
            Assert.Equal(new[] { (double)screen.x, screen.y }.Select(v => System.Math.Round(v, 1)),
                Numbers("local p = LuaBattle.BossWeakPosition() return p.x, p.y"));

            var sword = Swords[0];
            var view = BorderOf(boss).ViewNode;
            // Half a unit along the border from the weak point: outside its window.
            Vector3 Beside() =>
                view.TransformPoint(view.InverseTransformPoint(boss.GetBossWeakPosition()) + Vector3.right * 0.5f);
            void HitAt(Vector3 point)
            {
                sword.transform.position = point;
                Hit(boss, sword);
            }

            // Before its feature wakes: a weak border, critical at the weak point.
            HitAt(weak);
            HitAt(Beside());
            Assert.Equal(1000 - 40 - 20, boss.Hp);
            Host.Frame();
            Assert.Equal(BorderType.Shield, TypeOf(boss));
            HitAt(weak);
            Assert.Equal(940, boss.Hp);

            // The shield goes at the second round start; in its window an advance moves the weak point, and it alone
            // lets a hit in. Four round ticks after it rose, the shield is back.
            RunUntil(() => TypeOf(boss) == BorderType.BossShield, 1800);
            var rounds = Calls("OnPlayerRoundStart").Length;
            RunUntil(() => Calls("OnPlayerRoundStart").Length > rounds);
            Assert.NotEqual(weak, boss.GetBossWeakPosition());
            HitAt(boss.GetBossWeakPosition());
            HitAt(Beside());
            Assert.Equal(920, boss.Hp);
            RunUntil(() => TypeOf(boss) == BorderType.Shield, 1800);

            BattleSystem.FightingRule.Suicide(boss);
            Assert.False(minion.Alive);
            RunUntil(() => Calls("OnGameOver").Length == 1);
            Assert.StartsWith("OnGameOver 1", Calls("OnGameOver")[0]);
            Assert.False(Legion.HasBoss);
        }

        [Fact]
        public void AfterAKillTheWeakLeftoversAreWipedOnceAndLuaCanAskAndWipeItself()
        {
            Start();
            var keeper = Legion.GetMonster(0, 5);
            var weak = new[] { Spawn(101, 3, -1, 1), Spawn(101, 3, -1, 3) };
            var strong = Spawn(101, 20, -3, 2);
            Assert.False(LuaBattle.CanSecKill());
            BattleSystem.FightingRule.HurtMonster(keeper, 1000);
            RunUntil(() => Legion.GetMonster(0, 5) == null, 60);
            // Three left, 26 HP: more than a tenth of the swords' and the realm's attack (72).
            Assert.False(LuaBattle.CanSecKill());
            Assert.All(weak, m => Assert.True(m.Alive));

            Hit(strong);
            Assert.True(LuaBattle.CanSecKill());
            RunUntil(() => weak.All(m => !m.Alive), 60);
            Assert.Equal(2, Calls("OnMonsterDead 101").Count(c => c.Contains(" false ")));
            var late = Spawn(101, 3, -1, 2);
            Assert.False(LuaBattle.CanSecKill());
            LuaBattle.SecKillAll();
            Assert.False(late.Alive);
        }
    }
}
