using ImmortalSword.Battle.Player;

namespace ImmortalSword.Battle.Enemy.Prop
{
    /// <summary>
    /// Registered for the Charm prop sort; its effect is not written yet.
    /// </summary>
    public class CharmProp : BasicProp
    {
        protected override bool DelayRemove => false;

        protected override void OnTrigger(Sword sword)
        {
        }
    }
}
