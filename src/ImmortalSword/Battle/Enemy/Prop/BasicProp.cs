using ImmortalSword.Battle.Player;
using ImmortalSword.XLua.Data;

namespace ImmortalSword.Battle.Enemy.Prop
{
    /// <summary>
    /// A pooled prop effect carried by a PropUnit; PropFactory pools it under its skill's state_1.
    /// </summary>
    public abstract class BasicProp
    {
        protected PropUnit Unit { get; private set; }

        protected SkillData Data { get; private set; }

        public int PropType => Data.state_1;

        public virtual int IconIndex => 0;

        /// <summary>Whether the prop stays after its trigger, to be removed at the next round start.</summary>
        protected abstract bool DelayRemove { get; }

        public void Initial(PropUnit unit, SkillData data)
        {
            Unit = unit;
            Data = data;
            OnInitial();
        }

        /// <summary>Runs the effect and returns whether the prop survives it.</summary>
        public bool Trigger(Sword sword)
        {
            OnTrigger(sword);
            return DelayRemove;
        }

        public void Release()
        {
            OnRelease();
            Unit = null;
            Data = null;
        }

        protected abstract void OnTrigger(Sword sword);

        protected virtual void OnInitial()
        {
        }

        protected virtual void OnRelease()
        {
        }
    }
}
