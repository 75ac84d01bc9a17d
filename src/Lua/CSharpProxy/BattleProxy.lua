-- IBattleProxy: the battle's events from the C# side. Each handler logs what it receives.
local BattleProxy = {}

local function handler(name)
    return function(self, ...)
        Log('BattleProxy.' .. name, ...)
    end
end

for _, name in ipairs({
    'Initial', 'Release', 'OnGameInit', 'OnGameStart', 'OnPlayerRoundStart', 'SkipSpawnMonsters',
    'OnAlertChanged', 'OnGameOver', 'OnGameRelease', 'OnHitUnit', 'OnMonsterUpdateHp', 'OnMonsterDead',
    'OnLegionRetreat', 'OnAddSword', 'OnSplitSword', 'OnEmitStart', 'OnRuneCasted', 'OnBuffDisable',
    'AddMaxTotalHp', 'AddTotalHp', 'SpawnMonsters',
}) do
    BattleProxy[name] = handler(name)
end

function BattleProxy:OnBuffEnable(buff, round, position)
    Log('BattleProxy.OnBuffEnable', buff, round, position.x, position.y, position.z)
end

return BattleProxy
