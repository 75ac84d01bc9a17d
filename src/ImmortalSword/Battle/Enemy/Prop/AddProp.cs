using ImmortalSword.Battle.Player;

namespace ImmortalSword.Battle.Enemy.Prop
{
    /// <summary>
    /// Gives the hero one more sword, launched from the hitting sword's place along its path.
    /// </summary>
    public class AddProp : BasicProp
    {
        protected override bool DelayRemove => false;

        protected override void OnTrigger(Sword sword)
        {
            BattleSystem.Immortal.AddSword(sword.LocalPosition, sword.Direction);
        }
    }
}
