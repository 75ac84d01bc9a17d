/*
 * Global data store: StageInfo is filled by BattleSystem.GameInit, and the caches and system
 * config are each created once when the class is first used.
 */
using ImmortalSword.XLua.Data;


namespace ImmortalSword.Data
{
    public static class Repository
    {
        public static StageInfo StageInfo;

        public static readonly Cache<string> Sound = CacheFactory.CreateSoundCache();
        public static readonly Cache<string> Effect = CacheFactory.CreateEffectCache();
        public static readonly Cache<UnitData> Unit = CacheFactory.CreateMonsterCache();
        public static readonly Cache<SkillData> Skill = CacheFactory.CreateSkillCache();
        public static readonly SystemConfig SystemConfig = CacheFactory.CreateSystemConfig();
    }
}
