using ImmortalSword.Battle.Buff;
using ImmortalSword.Battle.Player;
using UnityEngine;

namespace ImmortalSword.Battle.Enemy.Prop
{
    /// <summary>
    /// Drops coins on every monster hit for round_time_1 rounds (Coin buff on the hero). The
    /// prop's info id is the buff id reported to Lua when the buff is enabled and disabled.
    /// </summary>
    public class CoinProp : BasicProp
    {
        protected override bool DelayRemove => false;

        protected override void OnTrigger(Sword sword)
        {
            var round = Data.round_time_1;
            var iconIndex = (int)Unit.Info.id;
            var cam = Camera.main;
            // With no main camera, the world position is used for the popup.
            var screenPos = cam != null
                ? cam.WorldToScreenPoint(Unit.Position)
                : Unit.Position;
            BattleSystem.OnBuffEnable(iconIndex, round, screenPos);
            BattleSystem.Immortal.AddBuff(BuffType.Coin, round, 0, iconIndex);
        }
    }
}
