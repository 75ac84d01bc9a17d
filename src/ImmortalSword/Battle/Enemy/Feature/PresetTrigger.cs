/*
 * Each rule is one stateless shared instance that adds a feature's action to an event. Uninstall
 * removes an equal delegate, so the feature must pass the same action it installed, or the handler
 * stays hooked.
 */
using System;

namespace ImmortalSword.Battle.Enemy.Feature
{
    /// <summary>
    /// Shared trigger rules: every legion round, the monster's own dying, every legion advance.
    /// </summary>
    public static class PresetTrigger
    {
        public static ITriggerRule RoundTrigger { get; } = new Round();
        public static ITriggerRule DyingTrigger { get; } = new Dying();
        public static ITriggerRule AdvanceTrigger { get; } = new Advance();

        private class Round : ITriggerRule
        {
            /// <summary>
            /// Ignores the monster and hooks the shared legion's OnRound, so the action fires on
            /// every round until it is uninstalled.
            /// </summary>
            public void Install(MonsterUnit monster, Action action) => BattleSystem.MonsterLegion.OnRound += action;

            public void Uninstall(MonsterUnit monster, Action action) => BattleSystem.MonsterLegion.OnRound -= action;
        }

        private class Dying : ITriggerRule
        {
            /// <summary>
            /// The only rule that uses the monster: it hooks that monster's own OnDying.
            /// </summary>
            public void Install(MonsterUnit monster, Action action) => monster.OnDying += action;

            public void Uninstall(MonsterUnit monster, Action action) => monster.OnDying -= action;
        }

        private class Advance : ITriggerRule
        {
            public void Install(MonsterUnit monster, Action action) => BattleSystem.MonsterLegion.OnAdvance += action;

            public void Uninstall(MonsterUnit monster, Action action) => BattleSystem.MonsterLegion.OnAdvance -= action;
        }
    }
}
