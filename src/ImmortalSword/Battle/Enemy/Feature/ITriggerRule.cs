namespace ImmortalSword.Battle.Enemy.Feature
{
    /// <summary>
    /// Hooks a feature's trigger action to the event that fires it.
    /// </summary>
    public interface ITriggerRule
    {
        void Install(MonsterUnit monster, System.Action action);

        void Uninstall(MonsterUnit monster, System.Action action);
    }
}
