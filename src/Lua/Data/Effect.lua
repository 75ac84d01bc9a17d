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
}
