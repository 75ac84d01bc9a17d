/*
 * A skill row from Lua data, marked for xLua code generation. Field names match the Lua table keys
 * so xLua can map them directly. Effect fields hold uint ids, and damage_delay is in milliseconds.
 */
using XLua;

namespace ImmortalSword.XLua.Data
{
    /// <summary>
    /// 技能
    /// </summary>
    [GCOptimize]
    [LuaCallCSharp(GenFlag.No)]
    public class SkillData
    {
        public uint id;
        public string icon;
        public int name;
        public int dec;

        /// <summary>
        /// 触发特效
        /// </summary>
        public uint skill_effect;

        /// <summary>
        /// 射击特效
        /// </summary>
        public uint effect_3d;

        /// <summary>
        /// 僵持攻击特效
        /// </summary>
        public uint effect_3d_hit;

        /// <summary>
        /// 伤害延迟时间(毫秒)
        /// </summary>
        public int damage_delay;

        /// <summary>
        /// Three parallel effect slots follow, each with the same five fields and distinguished
        /// only by the suffix _1, _2 or _3.
        /// </summary>
        public int target_1;
        public int trigger_time_1;
        public int round_time_1;
        public int state_1;
        public int value_1;

        public int target_2;
        public int trigger_time_2;
        public int round_time_2;
        public int state_2;
        public int value_2;

        public int target_3;
        public int trigger_time_3;
        public int round_time_3;
        public int state_3;
        public int value_3;
    }
}
