-- IBattleProxy: the battle's events from the C# side. Each handler logs what it receives; SpawnMonsters also
-- spawns the stage's lines, one per monster round.
local Stage = require 'Data.Stage'
local Player = require 'Data.Player'

local BattleProxy = {}

local function handler(name)
    return function(self, ...)
        Log('BattleProxy.' .. name, ...)
    end
end

for _, name in ipairs({
    'Initial', 'Release', 'OnGameStart', 'SkipSpawnMonsters',
    'OnAlertChanged', 'OnGameOver', 'OnGameRelease', 'OnHitUnit', 'OnMonsterUpdateHp', 'OnMonsterDead',
    'OnLegionRetreat', 'OnAddSword', 'OnSplitSword', 'OnEmitStart', 'OnBuffDisable',
    'AddMaxTotalHp', 'AddTotalHp',
}) do
    BattleProxy[name] = handler(name)
end

function BattleProxy:OnBuffEnable(buff, round, position)
    Log('BattleProxy.OnBuffEnable', buff, round, position.x, position.y, position.z)
end

-- A rune the start asked for (BattleProxy.rune) is added to the first sword and cast a moment into the first
-- player round, as the rune button would.
function BattleProxy:OnPlayerRoundStart()
    Log('BattleProxy.OnPlayerRoundStart')
    local rune = self.rune
    if rune then
        self.rune = nil
        local LuaBattle = CS.ImmortalSword.LuaApi.LuaBattle
        LuaBattle.AddRune(rune, 1, 0, 0, 0, 0)
        CS.SelmeTix.Time.Timer.SetTimeout(0.2, function() LuaBattle.CastRune(rune) end)
    end
end

-- The screen shows the cast rune, then lets it go on.
function BattleProxy:OnRuneCasted(id)
    Log('BattleProxy.OnRuneCasted', id)
    CS.ImmortalSword.LuaApi.LuaBattle.ContinueRune()
end

function BattleProxy:OnGameInit()
    Log('BattleProxy.OnGameInit')
    self.line = 0
end

-- nextLn: the legion line behind the last one; tailLn: the last line; then the sizes of the units on the tail
-- line's six columns (0 empty). A tail that has fallen in front of the spawn line gets the next line right
-- behind it, sliding down from the spawn line.
function BattleProxy:SpawnMonsters(nextLn, tailLn, ...)
    Log('BattleProxy.SpawnMonsters', nextLn, tailLn, ...)
    local LuaBattle = CS.ImmortalSword.LuaApi.LuaBattle
    self.line = (self.line or 0) + 1
    local stage = Stage[Player.stage]
    local line = stage.lines[self.line]
    if line and nextLn > tailLn + 1 then
        LuaBattle.SpawnBrokenLine(nextLn - tailLn - 1, table.unpack(line))
    elseif line then
        LuaBattle.SpawnNewLine(table.unpack(line))
    end
    -- A stage may bring its boss and its three fixed props with one of its lines.
    if stage.boss and stage.boss.line == self.line then
        LuaBattle.SpawnBoss(stage.boss.id, stage.boss.hp)
    end
    if stage.fixed_props and stage.fixed_props[self.line] then
        LuaBattle.SpawnFixedProps(table.unpack(stage.fixed_props[self.line]))
    end
    LuaBattle.MonsterAdvance(1)
end

return BattleProxy
