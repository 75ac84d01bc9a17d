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
    -- Monster features (state_1 = FeatureType), ids 2100 + the type.
    [2101] = skill(2101, 1, 0),                               -- Alpha: halo, see-through
    [2102] = skill(2102, 2, 0),                               -- Absorb (DefenseFeature): Iron
    [2103] = skill(2103, 3, 1, { round_time_1 = 2 }),         -- Devour: at most 1, every 2 rounds
    [2104] = skill(2104, 4, 50, { target_1 = 101 }),          -- Division: two 101s of 50% max HP
    [2105] = skill(2105, 5, 10, { round_time_1 = 1 }),        -- Recovery: 10% max HP a round
    [2106] = skill(2106, 6, 0),                               -- Rotate
    [2107] = skill(2107, 7, 20, { round_time_1 = 2 }),        -- Treat: 20% of the target's max HP
    [2108] = skill(2108, 8, 0),                               -- CriticalHit: weak spot
    [2109] = skill(2109, 9, 0),                               -- FastMove
    [2110] = skill(2110, 10, 1, { round_time_1 = 4 }),        -- Shield: 1 round (gone at the 2nd round start), every 4
    [2111] = skill(2111, 11, 101),                            -- Burst: replaced by 101
    [2112] = skill(2112, 12, 0),                              -- Cyclone: halo
    [2113] = skill(2113, 13, 10, { round_time_1 = 2 }),       -- Suck: 10% of each neighbour's HP
    [2114] = skill(2114, 14, 60),                             -- Shrink: scale 0.6
    [2115] = skill(2115, 15, 50, { target_1 = 101, value_2 = 2, round_time_1 = 2 }), -- Summon: two 101s
    [2116] = skill(2116, 16, 0, { target_1 = 317, round_time_1 = 2 }), -- Revive (the egg): hatches 317
    [2117] = skill(2117, 17, 3, { target_1 = 316 }),          -- ReviveEgg: leaves egg 316 of 3 HP
    [2118] = skill(2118, 18, 1, { round_time_1 = 1 }),        -- Immobility: holds 1 sword a round
    -- Props (state_1 = the PropFactory key), ids 2200 + the key.
    [2210] = skill(2210, 10, 100),                            -- LineHit: 100% of the sword's damage
    [2211] = skill(2211, 11, 100),                            -- ColumnHit
    [2212] = skill(2212, 12, 0),                              -- RandomReflect
    [2213] = skill(2213, 13, 60),                             -- Split: copy of 60% damage
    [2214] = skill(2214, 14, 0),                              -- Devour
    [2227] = skill(2227, 27, 0),                              -- Add: one more sword
    [2228] = skill(2228, 28, 30, { round_time_1 = 2 }),       -- Reinforce: +30% for 2 rounds
    [2230] = skill(2230, 30, 0),                              -- a kind no prop class takes
    [2231] = skill(2231, 31, 100),                            -- Lightning
    [2232] = skill(2232, 32, 15),                             -- Tornado: 15% of neighbours' max HP
    [2233] = skill(2233, 33, 5, { round_time_1 = 2 }),        -- Fire: burn 5% for 2 rounds
    [2236] = skill(2236, 36, 100),                            -- Mirror (emptied on purpose)
    [2244] = skill(2244, 44, 0, { round_time_1 = 2 }),        -- Coin
    [2245] = skill(2245, 45, 50, { round_time_1 = 2 }),       -- ReinforceNormal
    [2246] = skill(2246, 46, 50, { round_time_1 = 2 }),       -- ReinforceExtra
    [2247] = skill(2247, 47, 40, { round_time_1 = 2 }),       -- Separation: copies of 40% damage
    [2248] = skill(2248, 48, 0, { round_time_1 = 1 }),        -- Sprint
    [2249] = skill(2249, 49, 0, { round_time_1 = 2 }),        -- Charm
    [2250] = skill(2250, 50, 0, { round_time_1 = 2 }),        -- DarkCloud
    [2252] = skill(2252, 52, 50, { round_time_1 = 2 }),       -- ReinforceAll
    -- Runes (state_1 = TaskType, target_1 = TargetType or the prop id a GenerateBuff spawns), ids 4000 + the type.
    -- Main tasks run when the rune is cast; passive ones once when it is added, on every Nth hit (trigger_time_1),
    -- on every Nth kill or each round. Effects: 4100 cast, 4101 a target hit, 4102 web, 4103 wind, 4104 sword light.
    [4001] = skill(4001, 1, 30, { target_1 = 1, trigger_time_1 = 1, effect_3d = 4100, effect_3d_hit = 4101, damage_delay = 200 }), -- ConstantHit 30 on a tapped monster
    [4002] = skill(4002, 2, 50, { target_1 = 3, effect_3d = 4100, effect_3d_hit = 4101 }),                 -- PercentHit: 50% of the sword on all
    [4003] = skill(4003, 3, 0, { target_1 = 2, effect_3d = 4100, effect_3d_hit = 4101 }),                  -- FatalHit on a tapped non-boss
    [4004] = skill(4004, 4, 100, { target_1 = 4, trigger_time_1 = 3, effect_3d_hit = 4101 }),              -- ContinuePercentHit: 3 x 100% on a random one
    [4005] = skill(4005, 5, 2, { effect_3d = 4100 }),                                                      -- Retreat 2 lines
    [4006] = skill(4006, 6, 0, { trigger_time_1 = 2, round_time_1 = 1, effect_3d = 4100 }),                -- Freeze 1 round on every 2nd kill
    [4007] = skill(4007, 7, 3),                                                                            -- ExtraAimReflect: 3 reflections
    [4008] = skill(4008, 8, 50, { skill_effect = 4104 }),                                                  -- ReinforceSwords +50%
    [4009] = skill(4009, 9, 2, { target_1 = 3001, trigger_time_1 = 4 }),                                   -- GenerateBuff: prop 3001, 2 alive, 4 in all
    [4010] = skill(4010, 10, 0, { effect_3d = 4100 }),                                                     -- Reorder
    [4011] = skill(4011, 11, 0, { round_time_1 = 2, effect_3d = 4100 }),                                   -- SealFeature 2 rounds
    [4012] = skill(4012, 12, 50, { trigger_time_1 = 3 }),                                                  -- ChainHit 50% on every 3rd hit
    [4013] = skill(4013, 13, 0),                                                                           -- Penetrate
    [4015] = skill(4015, 15, 5, { trigger_time_1 = 3, round_time_1 = 2 }),                                 -- Fire: burn 5% for 2 rounds
    [4016] = skill(4016, 16, 50, { trigger_time_1 = 3 }),                                                  -- Lightning 50%
    [4017] = skill(4017, 17, 50, { trigger_time_1 = 3 }),                                                  -- XShapedLight 50%
    [4018] = skill(4018, 18, 50, { trigger_time_1 = 3, effect_3d = 4100 }),                                -- SwordRain 50% of the rune sword
    [4019] = skill(4019, 19, 50),                                                                          -- MirrorSword: copies of 50%
    [4020] = skill(4020, 20, 10, { trigger_time_1 = 3, round_time_1 = 2, effect_3d = 4103 }),              -- WindWall: 10% of hp, 2 rounds
    [4021] = skill(4021, 21, 25, { trigger_time_1 = 3, round_time_1 = 2, effect_3d = 4102 }),              -- SpiderWeb: passes on 25%
}
