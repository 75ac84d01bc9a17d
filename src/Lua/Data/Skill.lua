-- Skill rows (SkillData): monster features, props and runes share this table.
local function skill(id, state_1, value_1, extra)
    local row = {
        id = id, icon = 'skill_' .. id, name = id, dec = id, skill_effect = 0, effect_3d = 0, effect_3d_hit = 0,
        damage_delay = 0,
        target_1 = 0, trigger_time_1 = 0, round_time_1 = 0, state_1 = state_1, value_1 = value_1,
        target_2 = 0, trigger_time_2 = 0, round_time_2 = 0, state_2 = 0, value_2 = 0,
        target_3 = 0, trigger_time_3 = 0, round_time_3 = 0, state_3 = 0, value_3 = 0,
    }
    for k, v in pairs(extra or {}) do
        row[k] = v
    end
    return row
end

return {
    [2001] = skill(2001, 3, 50, { round_time_1 = 2 }),
}
