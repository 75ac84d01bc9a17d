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
}
