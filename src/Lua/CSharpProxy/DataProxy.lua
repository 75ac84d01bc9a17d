-- Data the C# side reads by id, over the tables in Data/.
local Monster = require 'Data.Monster'
local Skill = require 'Data.Skill'
local Sound = require 'Data.Sound'
local Effect = require 'Data.Effect'
local Stage = require 'Data.Stage'
local Player = require 'Data.Player'

local DataProxy = {}

function DataProxy.GetMonster(id)
    return Monster[id]
end

function DataProxy.GetSkill(id)
    return Skill[id]
end

function DataProxy.GetSound(id)
    return Sound[id]
end

function DataProxy.GetEffect(id)
    return Effect[id]
end

function DataProxy.GetStageInfo()
    return Stage[Player.stage]
end

function DataProxy.GetHeroModel()
    return Player.heroModel
end

function DataProxy.CountBattleSwords()
    return #Player.swords
end

function DataProxy.CountUnlockSwords()
    return Player.unlockSwords
end

-- basic model, (unused), basic sword damage
function DataProxy.GetPhaseInfo()
    return Player.basicSword, 0, Player.swordDamage
end

-- sword id, prefab path, damage of the index-th battle sword (1-based)
function DataProxy.GetBattleSword(index)
    local sword = Player.swords[index]
    return sword.id, sword.path, sword.damage
end

-- skill id, sword index, (unused)
function DataProxy.GetBattleSwordSkill()
    return Player.swordSkill, Player.swordSkillIndex, 0
end

function DataProxy.GetRealmDamage()
    return Player.realmDamage
end

return DataProxy
