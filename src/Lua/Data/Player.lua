-- The player's battle data: stage, hero model and swords.
return {
    stage = 1,
    heroModel = 'Hero01',
    -- The basic sword's prefab (id 0): the sword of a slot past the fielded swords.
    basicSword = 'Sword01',
    swordDamage = 10,
    realmDamage = 5,
    unlockSwords = 3,
    swordSkill = 0,
    swordSkillIndex = 1,
    swords = {
        { id = 1, path = 'Sword01', damage = 10 },
        { id = 2, path = 'Sword01', damage = 12 },
        { id = 3, path = 'Sword02', damage = 15 },
    },
    -- The swords a player unlocks later, in order (a Lua screen moves one to swords and raises unlockSwords).
    lockedSwords = {
        { id = 4, path = 'Sword02', damage = 20 },
        { id = 5, path = 'Sword01', damage = 25 },
    },
}
