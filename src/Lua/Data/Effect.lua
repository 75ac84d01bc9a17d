-- Effect ids -> effect prefab paths.
return {
    -- A sword's hit (one of three at random) and a monster's death.
    [1004] = 'Effect/hit',
    [1005] = 'Effect/hit',
    [1006] = 'Effect/hit',
    [1008] = 'Effect/dead',
    -- A unit shown again.
    [1106] = 'Effect/smoke',
    [1303] = 'Effect/hit',
    -- The seasons' particles: spring, autumn, winter.
    [101] = 'Effect/season',
    [102] = 'Effect/season',
    [103] = 'Effect/season',
    -- Runes: chain, column and line lightning, the X light; a rune's cast, its hit on a target, web, wind, sword light.
    [1001] = 'Effect/chain',
    [1002] = 'Effect/column',
    [1003] = 'Effect/line',
    [1007] = 'Effect/xlight',
    [4100] = 'Effect/rune',
    [4101] = 'Effect/runehit',
    [4102] = 'Effect/web',
    [4103] = 'Effect/wind',
    [4104] = 'Effect/light',
    -- Hero buffs and props: coin, dark cloud, reinforce, tornado; monster buffs: shield, freeze, seal.
    [1101] = 'Effect/coin',
    [1102] = 'Effect/darkcloud',
    [1104] = 'Effect/reinforce',
    [1310] = 'Effect/tornado',
    [1105] = 'Effect/shield',
    [1304] = 'Effect/freeze',
    [1306] = 'Effect/seal',
    -- Monster features: summon, fire revive light, revive, devour, buff devour, move, suck, alpha, sec-kill, treat
    -- line, heal.
    [1201] = 'Effect/summon',
    [1202] = 'Effect/revivelight',
    [1203] = 'Effect/revive',
    [1204] = 'Effect/devour',
    [1205] = 'Effect/buffdevour',
    [1207] = 'Effect/move',
    [1208] = 'Effect/suck',
    [1209] = 'Effect/alpha',
    [1210] = 'Effect/seckill',
    [1211] = 'Effect/treatline',
    [1212] = 'Effect/heal',
}
